/*
 * Tells whether an internal model number is in the fixed list for which the new FritzBox icon is
 * shown.
 */
using System.Linq;

namespace RouterGuard.Helper
{
    internal static class FritzBoxIconHelper
    {
        internal static bool ShowNewFritzBoxIcon(int internalModelNumber)
        {
            return _newDesignDevices.Contains(internalModelNumber);
        }

        private static int[] _newDesignDevices = { 154, 162, 164, 252, 256, 257, 259, 262 };
    }
}
