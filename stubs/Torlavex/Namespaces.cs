// Stands in for the maker's framework (Torlavex): namespaces that the app's files import but from
// which they call nothing. A namespace exists in an assembly only through a type, so each holds
// one empty internal marker.
namespace Torlavex { internal static class NamespaceMarker { } }
namespace Torlavex.AppBase.Core.Credentials { internal static class NamespaceMarker { } }
namespace Torlavex.Common.Communication { internal static class NamespaceMarker { } }
namespace Torlavex.UI.Controls { internal static class NamespaceMarker { } }
namespace Torlavex.Models.Statistic { internal static class NamespaceMarker { } }
namespace Torlavex.UI.Common { internal static class NamespaceMarker { } }
namespace Torlavex.UI.Mvvm { internal static class NamespaceMarker { } }
namespace Torlavex.UI.ReachFramework.Utils { internal static class NamespaceMarker { } }
namespace Torlavex.AppBase.Tools { internal static class NamespaceMarker { } }
namespace Torlavex.AppBase.AppManagers.ThirdControls { internal static class NamespaceMarker { } }
namespace Torlavex.AppBase.AITool.Models { internal static class NamespaceMarker { } }
namespace Torlavex.AppBase.Ex.Common.Convert { internal static class NamespaceMarker { } }
namespace Torlavex.Common.Tools { internal static class NamespaceMarker { } }
namespace Torlavex.Common.Share { internal static class NamespaceMarker { } }
namespace Torlavex.Features.Payment { internal static class NamespaceMarker { } }
namespace Torlavex.Models { internal static class NamespaceMarker { } }
namespace Torlavex.Models.UserAPI { internal static class NamespaceMarker { } }
namespace Torlavex.Models.Response.ToolJson { internal static class NamespaceMarker { } }
namespace Torlavex.Models.Applications.Limiting { internal static class NamespaceMarker { } }
