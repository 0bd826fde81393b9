// Framework namespaces that src only imports. `using X;` needs at least one type in X.
namespace Dorromex.Web { internal static class NamespaceMarker {} }
namespace Dorromex.Base { internal static class NamespaceMarker {} }
namespace Dorromex.Generics { internal static class NamespaceMarker {} }
namespace Dorromex.Maths { internal static class NamespaceMarker {} }
namespace Dorromex.Modal { internal static class NamespaceMarker {} }
namespace Dorromex.FormInput { internal static class NamespaceMarker {} }
namespace Dorromex.Util { internal static class NamespaceMarker {} }
namespace Dorromex.Transitions { internal static class NamespaceMarker {} }
namespace Dorromex.Controllers { internal static class NamespaceMarker {} }
