/*
 * Carries call-barring entries to block. The list constructor marks them ProvidedByService, and
 * the name and number constructor wraps one CallBarringEntry.
 */
using System.Collections.Generic;

namespace RouterGuard.Model.Messages
{
    public class BlockNumbers
    {
        public bool ProvidedByService { get; }
        /// <summary>
        /// Can contain names or phone numbers
        /// </summary>
        public List<CallBarringEntry> Entries { get; }

        public BlockNumbers(List<CallBarringEntry> entries)
        {
            Entries = entries;
            ProvidedByService = true;
        }

        /// <summary>
        /// This form leaves ProvidedByService false.
        /// </summary>
        public BlockNumbers(string name, string number)
        {
            Entries = new List<CallBarringEntry>
            {
                new CallBarringEntry(name, number)
            };
        }
    }
}
