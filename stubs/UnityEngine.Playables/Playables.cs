// Stand-in for the Unity engine (UnityEngine.Playables): only the namespace, which the scripts import. Not the real engine.
namespace UnityEngine.Playables
{
    /// <summary>Holds the namespace in the compiled stand-in; the scripts use nothing from it.</summary>
    public enum PlayState { Paused, Playing }
}
