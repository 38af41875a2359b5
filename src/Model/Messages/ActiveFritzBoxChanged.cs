/*
 * Carries no data; the message type alone signals the change.
 */
namespace RouterGuard.Model.Messages
{
    public class ActiveFritzBoxChanged
    {
        public ActiveFritzBoxChanged()
        {
        }
    }
}
