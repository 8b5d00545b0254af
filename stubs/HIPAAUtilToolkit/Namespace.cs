// Stand-in for the outside HIPAAUtilToolkit namespace: the program imports it but uses nothing from it.
namespace HIPAAUtilToolkit
{
    internal static class NamespaceMarker
    {
    }
}
