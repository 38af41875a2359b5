// Stand-in for the AbDefault application framework: the base of the program-settings page, which saves the settings and collects system information for support.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.Interfaces;
using AbCommons.Models;
using AbCommons.ViewModels;
using AbLanguage;
using AbLog.Commons.Interfaces;

namespace AbDefault.Model
{
    internal static class SettingsPlaceholder
    {
    }
}

namespace AbDefault.ViewModel.ViewModels.Settings
{
    public class SettingsViewModelBase : BaseViewModel
    {
        protected Language _language;
        private readonly ISettings _settings;
        private readonly string _userEmail;

        public IAbLog Logger { get; }

        public AppInformation AppInformation { get; }

        /// <summary>
        /// Files added to the next system information archive besides the program's logs.
        /// </summary>
        public List<string> AdditionalLogFiles { get; } = new List<string>();

        public ICommand CollectSystemInformationCommand { get; }

        public SettingsViewModelBase(AppInformation appInformation, ISettings settings, IAbLog log, Language language, string userEmail, object options)
        {
            AppInformation = appInformation;
            _settings = settings;
            Logger = log;
            _language = language;
            _userEmail = userEmail;

            CollectSystemInformationCommand = new RelayCommand(x => CollectSystemInformation());
        }

        public void SaveSettings()
        {
            _settings.Save();
        }

        /// <summary>
        /// Writes the program's logs, the additional files and a short system description into a
        /// zip in the user's documents folder, or the temp folder if there is none.
        /// </summary>
        private void CollectSystemInformation()
        {
            try
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                folder = string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? Path.GetTempPath() : folder;
                var path = Path.Combine(folder, $"{AppInformation.AppName}-SystemInformation-{DateTime.Now:yyyyMMdd-HHmmss}.zip");
                var logFiles = Directory.GetFiles(ApplicationPathHelper.GetApplicationLocalAppDataPath(AppInformation), "*.log");

                using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
                {
                    using (var writer = new StreamWriter(archive.CreateEntry("SystemInformation.txt").Open()))
                    {
                        writer.Write(GetSystemInformation());
                    }

                    foreach (var file in logFiles.Concat(AdditionalLogFiles).Where(File.Exists).Distinct())
                    {
                        // Logs may be open for writing, so they are read with sharing allowed.
                        using var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        using var target = archive.CreateEntry(Path.GetFileName(file)).Open();
                        source.CopyTo(target);
                    }
                }

                Logger?.Info($"System information written to '{path}'");
            }
            catch (Exception e)
            {
                Logger?.Error("Error while collecting system information", e);
            }
        }

        private string GetSystemInformation()
        {
            var builder = new StringBuilder();
            builder.AppendLine($"Application: {AppInformation.AppName} {AppInformation.VersionString}");
            builder.AppendLine($"User: {_userEmail}");
            builder.AppendLine($"Date (UTC): {DateTime.UtcNow:O}");
            builder.AppendLine($"OS: {RuntimeInformation.OSDescription} ({RuntimeInformation.OSArchitecture})");
            builder.AppendLine($"Runtime: {RuntimeInformation.FrameworkDescription}");
            builder.AppendLine($"Culture: {CultureInfo.CurrentCulture.Name} / {CultureInfo.CurrentUICulture.Name}");
            return builder.ToString();
        }
    }
}
