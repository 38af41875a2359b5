// Stand-in for the PS.FritzBox.API library: TR-064 X_AVM-DE_OnTel service with the call list and phone book documents.
using System.Globalization;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace PS.FritzBox.API.FritzBox
{
    public class OnTelClient
    {
        private readonly SoapClient _soap;

        public OnTelClient(string url, int timeout, string username, string password)
        {
            _soap = new SoapClient(url, "urn:dslforum-org:service:X_AVM-DE_OnTel:1", "/upnp/control/x_contact", timeout, username, password);
        }

        public async Task<CallBarringListInfo> GetCallBarringListAsync()
        {
            var result = await _soap.InvokeAsync("GetCallBarringList").ConfigureAwait(false);
            return new CallBarringListInfo { NewPhonebookURL = SoapClient.Get(result, "NewPhonebookURL") };
        }

        public async Task<CallListInfo> GetCallListUrlAsync()
        {
            var result = await _soap.InvokeAsync("GetCallList").ConfigureAwait(false);
            return new CallListInfo { NewCallListURL = SoapClient.Get(result, "NewCallListURL") };
        }

        /// <summary>
        /// Returns the unique id the router gave the new entry.
        /// </summary>
        public async Task<string> SetCallBarringEntryAsync(string phonebookEntryData)
        {
            var result = await _soap.InvokeAsync("SetCallBarringEntry", ("NewPhonebookEntryData", phonebookEntryData)).ConfigureAwait(false);
            return SoapClient.Get(result, "NewPhonebookEntryUniqueID");
        }

        public Task DeleteCallBarringEntryByUIDAsync(string uniqueId)
        {
            return _soap.InvokeAsync("DeleteCallBarringEntryUID", ("NewPhonebookEntryUniqueID", uniqueId));
        }
    }

    public class CallBarringListInfo
    {
        public string NewPhonebookURL { get; set; }
    }

    public class CallListInfo
    {
        public string NewCallListURL { get; set; }
    }

    [XmlRoot("root")]
    public class CallList
    {
        [XmlElement("Call")]
        public Call[] Calls { get; set; }
    }

    public class Call
    {
        [XmlElement("Type")]
        public int Type { get; set; }

        [XmlElement("Caller")]
        public string Caller { get; set; }

        [XmlElement("Called")]
        public string Called { get; set; }

        [XmlElement("CalledNumber")]
        public string CalledNumber { get; set; }

        [XmlElement("CallerNumber")]
        public string CallerNumber { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Device")]
        public string Device { get; set; }

        [XmlIgnore]
        public int Port { get; set; }

        /// <summary>
        /// Text of the Port element, which is empty for some calls; such a port reads as 0.
        /// </summary>
        [XmlElement("Port")]
        public string PortText
        {
            get => Port.ToString(CultureInfo.InvariantCulture);
            set => Port = int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var port) ? port : 0;
        }

        [XmlElement("Date")]
        public string Date { get; set; }

        [XmlElement("Duration")]
        public string Duration { get; set; }

        [XmlElement("Path")]
        public string Path { get; set; }
    }

    [XmlRoot("phonebooks")]
    public class CallBarringList
    {
        [XmlElement("phonebook")]
        public PhoneBook[] PhoneBooks { get; set; }
    }

    public class PhoneBook
    {
        [XmlElement("contact")]
        public Contact[] Contacts { get; set; }
    }

    public class Contact
    {
        [XmlElement("person")]
        public Person Person { get; set; }

        [XmlElement("telephony")]
        public Telephony Telephony { get; set; }

        [XmlElement("uniqueid")]
        public int ID { get; set; }
    }

    public class Person
    {
        [XmlElement("realName")]
        public string RealName { get; set; }
    }

    public class Telephony
    {
        [XmlElement("number")]
        public PhoneNumber Number { get; set; }
    }

    public class PhoneNumber
    {
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// A new call barring entry, serialised as the &lt;contact&gt; element SetCallBarringEntry takes.
    /// </summary>
    [XmlRoot("contact")]
    public class PhonebookEntryData
    {
        [XmlElement("person")]
        public Person Person { get; set; }

        [XmlElement("telephony")]
        public Telephony Telephony { get; set; }

        public PhonebookEntryData()
        {
        }

        public PhonebookEntryData(string number, string name)
        {
            Person = new Person { RealName = name };
            Telephony = new Telephony { Number = new PhoneNumber { Value = number } };
        }
    }
}
