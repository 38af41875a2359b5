/*
 * Carries a FaqType and the ViewContainer to show it in. The container defaults to MainWindow when
 * omitted.
 */
using RouterGuard.Model.Enums;

namespace RouterGuard.Model.Messages
{
    public class ShowFaqEntry
    {
        public FaqType FaqType { get; }
        public ViewContainer ViewContainer { get; }

        public ShowFaqEntry(FaqType faqType, ViewContainer viewContainer = ViewContainer.MainWindow)
        {
            FaqType = faqType;
            ViewContainer = viewContainer;
        }
    }
}
