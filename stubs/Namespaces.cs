// Stand-in markers for the developer's shared-library namespaces that the game imports and uses
// nothing from.
namespace GalnevexCommon { internal static class NamespaceMarker { } }
namespace GameActionLockList { internal static class NamespaceMarker { } }
