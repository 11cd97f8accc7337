// Stand-in for StrangeIoC namespaces that src names only in `using` lines (context, mediation);
// a namespace exists for a referencing assembly only through a type in it.
namespace strange.extensions.context.api { internal static class Namespace { } }
namespace strange.extensions.mediation.impl { internal static class Namespace { } }
