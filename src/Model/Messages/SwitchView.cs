/*
 * Carries a view name and the ViewContainer to switch in. The container defaults to MainWindow
 * when not given.
 */
using RouterGuard.Model.Enums;

namespace RouterGuard.Model.Messages
{
    public class SwitchView
    {
        public string View { get; }
        public ViewContainer ViewContainer { get; }

        public SwitchView(string view, ViewContainer viewContainer = ViewContainer.MainWindow)
        {
            this.View = view;
            ViewContainer = viewContainer;
        }
    }
}
