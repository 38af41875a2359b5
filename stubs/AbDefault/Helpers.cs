// Stand-in for the AbDefault application framework: the trial screen parameter, the settings file backup and namespace placeholders.
using System;
using System.IO;
using AbLog.Commons.Interfaces;

namespace AbDefault.Model.TrialScreen
{
    public class TrialScreenParameter
    {
        private readonly int _limit;
        private int _itemsLeft;

        public TrialScreenParameter(int itemsLeft, int maxItems)
        {
            _limit = itemsLeft;
            ItemsLeft = itemsLeft;
            MaxItems = maxItems;
        }

        /// <summary>
        /// The count given at construction is the limit: setting may lower it, never raise it.
        /// </summary>
        public int ItemsLeft
        {
            get => _itemsLeft;
            set => _itemsLeft = Math.Min(value, _limit);
        }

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
