// Namespaces the game only imports with `using` (Facebook SDK, Firebase Remote Config, Stores, Unity's
// networking and serialization attributes): it uses none of their types. A namespace exists for a referencing
// assembly only if a type is declared in it, so each holds an internal, unused anchor type.
namespace Facebook.Unity { internal static class NamespaceAnchor { } }

namespace Firebase.RemoteConfig { internal static class NamespaceAnchor { } }

namespace Stores { internal static class NamespaceAnchor { } }

namespace UnityEngine.Networking { internal static class NamespaceAnchor { } }

namespace UnityEngine.Serialization { internal static class NamespaceAnchor { } }
