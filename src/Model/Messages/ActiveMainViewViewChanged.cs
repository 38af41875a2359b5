/*
 * Carries the name of the view now active in the main view.
 */
namespace RouterGuard.Model.Messages
{
    public class ActiveMainViewViewChanged
    {
        public string ActiveViewName { get; set; }

        public ActiveMainViewViewChanged(string activeViewName)
        {
            ActiveViewName = activeViewName;
        }
    }
}
