/*
 * Carries the FaqType whose entry should be scrolled into view.
 */
using RouterGuard.Model.Enums;

namespace RouterGuard.Model.Messages
{
    public class ScrollToFaqEntry
    {
        public FaqType FaqType { get; }

        public ScrollToFaqEntry(FaqType faqType)
        {
            FaqType = faqType;
        }
    }
}
