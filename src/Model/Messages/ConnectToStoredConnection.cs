/*
 * Carries a FritzBoxConnection to reconnect with; it is read-only once built.
 */
namespace RouterGuard.Model.Messages
{
    public class ConnectToStoredConnection
    {
        public FritzBoxConnection Connection { get; }

        public ConnectToStoredConnection(FritzBoxConnection connection)
        {
            Connection = connection;
        }
    }
}
