// Stand-in for namespaces the game imports but takes nothing from (Steamworks, ALINE Drawing, SRDebugger, PathCreation, Lean.Pool, HighlightPlus, EPOOutline, MasterAudio, BitBenderGames). A namespace exists for a referencing project only if it holds a type, hence one internal placeholder each.
namespace Steamworks { internal static class Placeholder { } }
namespace Drawing { internal static class Placeholder { } }
namespace SRDebugger.Services { internal static class Placeholder { } }
namespace PathCreation { internal static class Placeholder { } }
namespace Lean.Pool { internal static class Placeholder { } }
namespace HighlightPlus { internal static class Placeholder { } }
namespace EPOOutline { internal static class Placeholder { } }
namespace DarkTonic.MasterAudio { internal static class Placeholder { } }
namespace BitBenderGames { internal static class Placeholder { } }
