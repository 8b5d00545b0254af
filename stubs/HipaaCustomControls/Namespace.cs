// Stand-in for the outside HipaaCustomControls namespace: the program imports it but uses nothing from it.
namespace HipaaCustomControls
{
    internal static class NamespaceMarker
    {
    }
}
