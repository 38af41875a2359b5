/*
 * Carries the MessageBoxResult chosen when the system information dialog closed.
 */
using System.Windows;

namespace RouterGuard.Model.Messages
{
    public class SystemInformationDialogClosed
    {
        public MessageBoxResult Result { get; }
        public SystemInformationDialogClosed(MessageBoxResult result)
        {
            Result = result;
        }
    }
}
