/*
 * Carries the FritzBox that becomes the active one.
 */
namespace RouterGuard.Model.Messages
{
    public class SetActiveFritzBox
    {
        public FritzBox FritzBox { get; }

        public SetActiveFritzBox(FritzBox fritzBox)
        {
            this.FritzBox = fritzBox;
        }
    }
}
