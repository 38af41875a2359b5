/*
 * Pairs a display name with a phone number for one call-barring entry; the empty constructor lets
 * serializers create it.
 */
namespace RouterGuard.Model
{
    public class CallBarringEntry
    {
        public string Name { get; set; }

        public string Number { get; set; }

        public CallBarringEntry()
        {

        }

        public CallBarringEntry(string name, string number)
        {
            Name = name;
            Number = number;
        }
    }
}
