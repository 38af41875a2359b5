/*
 * Reports which data type was refreshed. DataCallType defaults to Unknown and, unlike DataType,
 * can be changed after construction.
 */
using RouterGuard.Model.Enums;

namespace RouterGuard.Model.Messages
{
    public class DataRefreshed
    {
        public DataType DataType { get; }
        public DataCallType DataCallType { get; set; }


        public DataRefreshed(DataType dataType, DataCallType dataCallType = DataCallType.Unknown)
        {
            DataType = dataType;
            DataCallType = dataCallType;
        }
    }
}
