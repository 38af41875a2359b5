/*
 * Contract for saving, restoring and deleting a user name, password and optional comment stored
 * under a context name.
 */
namespace RouterGuard.Interfaces
{
    public interface ICredentialStorageService
    {
        bool RestoreCredentials(string contextName, out string userName, out string password);

        bool RestoreCredentials(string contextName, out string userName, out string password, out string comment);

        void StoreCredentials(string contextName, string userName, string password, string comment = null);

        void DeleteCredentials(string contextName);
    }
}
