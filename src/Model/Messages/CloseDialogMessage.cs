/*
 * Names the dialog types to close. The parameterless form leaves DialogTypes null, the single form
 * wraps one type, and the list form keeps the caller's list reference.
 */
using RouterGuard.Model.Enums;
using System.Collections.Generic;

namespace RouterGuard.Model.Messages
{
    public class CloseDialogMessage
    {
        public List<DialogType> DialogTypes { get; }

        public CloseDialogMessage()
        {

        }
        public CloseDialogMessage(DialogType dialogType)
        {
            DialogTypes = new List<DialogType> {dialogType};
        }
        public CloseDialogMessage(List<DialogType> dialogType)
        {
            DialogTypes = dialogType;
        }
    }
}
