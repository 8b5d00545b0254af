namespace HIPAAEnrollmentMaster.Controller
{
    /// <summary>
    /// The namespace is imported by the printers; nothing in it is used yet.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
