/*
 * Base for messages that carry a DataCallType, which subclasses supply through the protected
 * constructor.
 */
using RouterGuard.Model.Enums;

namespace RouterGuard.Model.Messages
{
    public abstract class BaseDataCall
    {
        public DataCallType Type { get; set; }

        protected BaseDataCall(DataCallType type)
        {
            Type = type;
        }
    }
}
