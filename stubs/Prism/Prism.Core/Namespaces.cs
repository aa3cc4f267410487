// Stand-in for the Prism namespaces the project imports without using a type from them: each holds
// only an internal anchor so that the using directives resolve (Prism.Logging must stay free of an
// ILogger, which the importing file takes from Microsoft.Extensions.Logging).
namespace Prism.Logging { internal static class Anchor { } }

namespace Prism.Common { internal static class Anchor { } }
