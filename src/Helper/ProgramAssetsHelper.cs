/*
 * Fetches a remote JSON config in the background and applies one boolean flag from it to the app
 * settings. LoadConfig returns at once, and the download, parse and update run later on a
 * thread-pool task.
 */
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model;
using RouterGuard.Model.Messages;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace RouterGuard.Helper
{
    public static class ProgramAssetsHelper
    {
        public static void LoadConfig(IAbLog log, IMessageHub messageHub, AppInformation appInformation, AppSettings settings)
        {
            _ = Task.Run(async () =>
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    try
                    {
                        // The app version is sent as a query parameter so the server can answer
                        // per version.
                        string url = $"https://program-assets.routerguard.example/routerguard/config.json?appVersion={appInformation.VersionString}";
                        string response = await httpClient.GetStringAsync(url);
                        bool? readValue = JsonHelper.GetValueFromJson<bool>(response, "advertisements.bible");

                        // Settings are changed and AppSettingsChanged is published only when a
                        // value was read; otherwise the settings stay as they were.
                        if (readValue != null)
                        {
                            settings.ShowBibleAdvertisement = readValue == true;
                            messageHub.Publish(new AppSettingsChanged());
                        }
                        else
                        {
                            log?.Error("Error while reading config file");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every failure inside the task is caught and logged here. The log?. calls
                        // tolerate a null log.
                        log?.Error("Error while retrieving config file", ex);
                    }
                }
            });
        }
    }
}
