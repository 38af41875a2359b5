/*
 * Stores and restores login credentials through the Windows credential store, keyed as
 * "<PromoTag>:<context>". A blank user name is stored as a fixed placeholder, and restoring maps
 * that placeholder, or any blank name, to the default user name. When a Disconnect message arrives
 * on the message hub, the credentials stored under its UDN are deleted.
 */
using System;

using AbCommons.Models;

using AbLog.Commons.Interfaces;

using Easy.MessageHub;

using Meziantou.Framework.Win32;

using RouterGuard.Interfaces;
using RouterGuard.Model.Messages;

namespace RouterGuard.Services
{
    public class PasswordVaultService : ICredentialStorageService
    {
        /// <summary>
        /// Written in place of a blank user name; RestoreCredentials maps it back to
        /// _defaultUserName.
        /// </summary>
        private static readonly string _emptyUserName = "73AA428A-6115-46A2-BA15-9622FF539A31";
        private static readonly string _defaultUserName = "dslf-config";

        private readonly IAbLog _log;
        private readonly IMessageHub _messageHub;
        private readonly string _appNamePrefix;

        public PasswordVaultService(IAbLog log, IMessageHub messageHub, AppInformation appInformation)
        {
            _log = log;
            _messageHub = messageHub;
            _appNamePrefix = appInformation.PromoTag;

            // Subscribing here means each instance starts listening for Disconnect messages as
            // soon as it is built.
            SubscribeToMessages();
        }

        public bool RestoreCredentials(string contextName, out string userName, out string password)
        {
            // Overload that discards the comment.
            return RestoreCredentials(contextName, out userName, out password, out var comment);
        }

        public bool RestoreCredentials(string contextName, out string userName, out string password, out string comment)
        {
            var application = GetCredentialApplicationName(contextName);

            _log?.Debug($"Seeking stored credentials for context '{application}'...");
            var credentials = CredentialManager.ReadCredential(application);
            if (credentials != null)
            {
                userName = credentials.UserName;

                // A stored name that is blank or equal to the placeholder comes back as
                // "dslf-config"; any other stored name is returned unchanged.
                if (string.IsNullOrWhiteSpace(userName) || _emptyUserName.Equals(userName))
                {
                    userName = _defaultUserName;
                }

                password = credentials.Password;
                comment = credentials.Comment;

                _log?.Debug($"Restored credentials for user '{userName}' (Comment: '{comment}')");
                return true;
            }

            _log?.Warn($"Failed to restore credentials for context '{application}'.");
            // On failure the out values are null despite their non-nullable types, so callers must
            // check the return value first.
            userName = null!;
            password = null!;
            comment = null!;

            return false;
        }

        public void StoreCredentials(string contextName, string userName, string password, string? comment = null)
        {
            // A blank context is skipped with only a debug log, whereas a blank user name is
            // replaced by the placeholder.
            if (string.IsNullOrWhiteSpace(contextName))
            {
                _log?.Debug("Empty context detected. Skipping credential storage");
                return;
            }

            var application = GetCredentialApplicationName(contextName);

            userName = string.IsNullOrWhiteSpace(userName) ? _emptyUserName : userName;

            _log?.Debug($"Storing credentials for user '{userName}' in context '{application}'...");
            // LocalMachine persistence keeps the entry for later logon sessions on this computer.
            CredentialManager.WriteCredential(application, userName, password, comment, CredentialPersistence.LocalMachine);

            _log?.Debug("Successfully stored credentials.");
        }

        public void DeleteCredentials(string contextName)
        {
            // The context is prefixed the same way as in StoreCredentials, so this removes the
            // entry stored under the same context name.
            CredentialManager.DeleteCredential(GetCredentialApplicationName(contextName));
        }

        private void SubscribeToMessages()
        {
            _messageHub.Subscribe<Disconnect>(Disconnect);
        }

        private void Disconnect(Disconnect obj)
        {
            // The UDN carried by the message serves as the context name.
            DeleteCredentials(obj.UDN);
        }

        private string GetCredentialApplicationName(string contextName)
        {
            // For example, prefix "P" and context "abc" give "P:abc".
            return $"{_appNamePrefix}:{contextName}";
        }
    }
}
