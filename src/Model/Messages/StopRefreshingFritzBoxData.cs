/*
 * Asks to stop refreshing. NotInNetwork defaults to false and is set only by the caller.
 */
namespace RouterGuard.Model.Messages
{
    public class StopRefreshingFritzBoxData
    {
        public bool NotInNetwork { get; }
        public StopRefreshingFritzBoxData(bool notInNetwork = false)
        {
            NotInNetwork = notInNetwork;
        }
    }
}
