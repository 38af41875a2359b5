/*
 * Carries an already built UserControl together with the DialogType it belongs to, so both travel
 * as one read-only pair.
 */
using RouterGuard.Model.Enums;
using System.Windows.Controls;

namespace RouterGuard.Model.Messages
{
    public class ShowDialogMessage
    {
        public ShowDialogMessage(DialogType dialogType, UserControl dialog)
        {
            DialogType = dialogType;
            Dialog = dialog;
        }

        public DialogType DialogType { get; }
        public UserControl Dialog { get; }
    }
}
