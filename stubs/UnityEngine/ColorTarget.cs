// Stand-in helper (not a Unity type): components whose tint other stand-ins (LeanTween) may tween;
// the UI graphics and renderers implement it.
namespace UnityEngine
{
    internal interface IColorTarget
    {
        Color TargetColor { get; set; }
    }
}
