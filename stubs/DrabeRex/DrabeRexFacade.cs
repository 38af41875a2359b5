// Stand-in for the DrabeRex telemetry library: nothing is kept or sent.
namespace DrabeRex
{
    public static class DrabeRexFacade
    {
        public static void AddLocalEventTelemetry(string category, string action, string label, double value, object data, bool nonInteractive)
        {
        }
    }
}
