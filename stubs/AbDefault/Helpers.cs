// Stand-in for the AbDefault application framework: the trial screen parameter, the settings file backup and namespace placeholders.
using System;
using System.IO;
using AbLog.Commons.Interfaces;

namespace AbDefault.Model.TrialScreen
{
    public class TrialScreenParameter
    {
        public TrialScreenParameter(int itemsLeft, int maxItems)
        {
            ItemsLeft = itemsLeft;
            MaxItems = maxItems;
        }

        public int ItemsLeft { get; set; }

        public int MaxItems { get; }
    }
}

namespace AbDefault.Helper
{
    public static class SettingsFileBackupHelper
    {
        /// <summary>
        /// Moves the unreadable file aside (name.yyyyMMddHHmmss.bak), so the program starts with fresh settings.
        /// </summary>
        public static void BackupInvalidSettingsFile(IAbLog log, string settingsFilePath)
        {
            var backupPath = $"{settingsFilePath}.{DateTime.Now:yyyyMMddHHmmss}.bak";
            File.Move(settingsFilePath, backupPath, true);
            log?.Info($"Invalid settings file moved to {backupPath}");
        }
    }
}

namespace AbDefault.Interface
{
    internal interface IPlaceholder
    {
    }
}
