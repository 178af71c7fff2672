// Stand-in for the Unity engine (UnityEngine.Rendering): the ambient lighting modes. Not the real engine.
namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Flat = 3 }
}
