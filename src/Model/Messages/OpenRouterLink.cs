/*
 * Carries the sub page string to open.
 */
namespace RouterGuard.Model.Messages
{
    public class OpenRouterLink
    {
        public OpenRouterLink(string subPage)
        {
            SubPage = subPage;
        }

        public string SubPage { get; set; }
    }
}
