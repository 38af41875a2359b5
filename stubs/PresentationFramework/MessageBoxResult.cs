// Stand-in for WPF's PresentationFramework, for the tests only: the answer type the program's dialog messages carry.
namespace System.Windows
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }
}
