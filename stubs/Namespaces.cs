// Namespaces the game imports but uses nothing from (tweening, Prime31, Boomlagoon JSON, marketplace, engine assertions); an empty namespace is not visible to another assembly, so each holds one internal marker type.
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace Prime31 { internal static class NamespaceMarker { } }
namespace Boomlagoon.JSON { internal static class NamespaceMarker { } }
namespace AppAdvisory.Marketplace { internal static class NamespaceMarker { } }
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
