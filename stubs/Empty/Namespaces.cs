// Stand-in for plug-in namespaces that src/ only names in a using directive: each holds one empty marker.
namespace ZenvaRex { internal class Marker { } }
namespace SelbeRen { internal class Marker { } }
namespace MiriTo.Client.Common.Scripts.Extensions { internal class Marker { } }
namespace SimpleJSON { internal class Marker { } }
namespace UnityEngine.UI.Extensions { internal class Marker { } }
