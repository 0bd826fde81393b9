// Stand-in for namespaces that src only imports (strange.extensions.events.impl, cakeslice, UnitsNetMini, Audio):
// one empty type each, so the using lines resolve.
namespace strange.extensions.events.impl {
  static class NamespaceAnchor { }
}

namespace cakeslice {
  static class NamespaceAnchor { }
}

namespace UnitsNetMini {
  static class NamespaceAnchor { }
}

namespace Audio {
  static class NamespaceAnchor { }
}
