/*
 * The root DeviceLog element maps here, and each repeated Event element becomes one item of Logs.
 */
using RouterGuard.Model.HTTP;
using System.Xml.Serialization;

namespace RouterGuard.Model.FirmwareStrategy_8_00
{
    [XmlRoot("DeviceLog")]
    public class LogResponse_8_00
    {
        [XmlElement("Event")]
        public LogEntryModel_8_00[] Logs { get; set; }
    }
}
