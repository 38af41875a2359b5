/*
 * Carries the identifiers to unblock as the given enumerable, which is stored without being
 * enumerated.
 */
using System.Collections.Generic;

namespace RouterGuard.Model.Messages
{
    public class UnblockNumbers
    {
        public IEnumerable<string> IDs { get; } //Can contain names or phone numbers in the combination of what the Fritz!Box provides.

        public UnblockNumbers(IEnumerable<string> ids)
        {
            IDs = ids;
        }
    }
}
