// Stand-in for the outside Hipaautilities.ExportStrategies namespace: the program imports it but uses nothing from it.
namespace Hipaautilities.ExportStrategies
{
    internal static class NamespaceMarker
    {
    }
}
