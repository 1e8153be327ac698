// Stand-ins for plug-ins whose namespaces src/ only imports (MaterialUI, Spine, UUTS, AssetBundles, TextTyper,
// TouchScript): each namespace needs one type to exist. TouchScript's Gesture and Pointer appear only in the
// signature of src's unused TouchScript.IGestureDelegate.
namespace MaterialUI { internal static class Placeholder { } }
namespace Spine.Unity { internal static class Placeholder { } }
namespace UUTS { internal static class Placeholder { } }
namespace AssetBundles { internal static class Placeholder { } }
namespace RedBlueGames.Tools.TextTyper { internal static class Placeholder { } }
namespace TouchScript.Hit { internal static class Placeholder { } }
namespace TouchScript.Gestures { public class Gesture { } }
namespace TouchScript.Pointers { public class Pointer { } }
