// Stand-in for the commercial Windows Forms UI suite: the Infragistics.Shared namespace, which the callers import
// but whose types none of them use.
namespace Infragistics.Shared { internal static class NamespaceMarker { } }
