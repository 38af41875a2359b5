using RouterGuard.Helper;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using System.Linq;
using Xunit;

namespace RouterGuard.Tests
{
    [Collection("Router")]
    public class LoginAndLogJobTests
    {
        [Fact]
        public void LoginStartsMonitoringAndWrongPasswordIsReported()
        {
            using var harness = new RouterHarness("7.57");
            var states = harness.Hub.Record<DataServiceStateChanged>();
            var refreshed = harness.Hub.Record<LogRefreshed>();

            Assert.Equal(SessionIdResult.SessionIdStatus.Success, harness.LogIn().Status);
            RouterHarness.WaitUntil(() => refreshed.Count > 0);
            Assert.True(harness.Active.IsConnected);
            Assert.Equal(ServiceState.Started, harness.Data.ServiceState);

            harness.Hub.Publish(new StopRefreshingFritzBoxData(false));
            var notifications = harness.Hub.Record<ShowNotification>();
            var dialogs = harness.Hub.Record<CreateDialogMessage>();
            Assert.Equal(SessionIdResult.SessionIdStatus.Failed, harness.LogIn("wrong").Status);
            Assert.False(harness.Active.IsConnected);

            harness.Credentials.StoreCredentials(harness.Device.UDN, "admin", "wrong");
            harness.Hub.Publish(new UpdateSessionId("0123456789abcdef"));
            RouterHarness.WaitUntil(() => dialogs.Any(x => x.DialogType == DialogType.CredentialError));
            Assert.Contains(notifications, x => x.NotificationType == NotificationType.CredentialError);
        }

        [Theory]
        [InlineData("7.29")]
        [InlineData("7.57")]
        [InlineData("8.02")]
        public void EventLogOfEachFirmwareFamily(string firmware)
        {
            using var harness = new RouterHarness(firmware);
            harness.LogInAndPoll();

            var entries = harness.Data.LogEntries;
            Assert.Equal(harness.Router.Data.Log.Count, entries.Count);
            Assert.Contains(entries, x => LogTypeHelper.IsFailedLogin(x.LogType) && x.IPAddress == "203.0.113.77");
            Assert.Contains(entries, x => LogTypeHelper.IsSuccessfulLogin(x.LogType));
            Assert.Contains(entries, x => LogTypeHelper.IsNewWifiDeviceDetectedEvent(x.LogType) && x.MacAddress != LogHelper.EmptyValue);
        }
    }
}
