// Stand-in for the AbTelemetry library: only the namespace is imported, nothing in it is used.
namespace AbTelemetry
{
    internal static class Placeholder
    {
    }
}
