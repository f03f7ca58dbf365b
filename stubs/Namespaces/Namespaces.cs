// Stands in for outside libraries the game imports but never uses, so that their `using` lines compile.
// A namespace is visible from another assembly only if it holds a type, hence one internal placeholder in each.

// DOTween (Demigiant): imported by five enemy scripts that tween with LeanTween instead.
namespace DG.Tweening { internal static class Placeholder { } }

// GameSparks online-backend SDK: imported by the X bosses' scripts, no type used.
namespace GameSparks.Core { internal static class Placeholder { } }
namespace GameSparks.RT { internal static class Placeholder { } }
