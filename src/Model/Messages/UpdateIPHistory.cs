/*
 * Carries the old and new IP address lists with the DateTime of the change. Both lists are kept as
 * the given references.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace RouterGuard.Model.Messages
{
    public class UpdateIPHistory
    {
        public List<IPAddress> Old { get; }
        public List<IPAddress> New { get; }
        public DateTime DateTime { get; }

        public UpdateIPHistory(List<IPAddress> old, List<IPAddress> @new, DateTime dateTime)
        {
            this.Old = old;
            this.New = @new;
            this.DateTime = dateTime;
        }
    }
}
