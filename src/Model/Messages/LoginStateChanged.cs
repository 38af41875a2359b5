/*
 * Carries whether a login is now in progress.
 */
namespace RouterGuard.Model.Messages
{
    public class LoginStateChanged
    {
        public bool IsLoggingIn { get; set; }

        public LoginStateChanged(bool isloggingIn)
        {
            IsLoggingIn = isloggingIn;
        }
    }
}
