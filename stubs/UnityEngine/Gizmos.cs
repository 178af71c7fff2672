// Stand-in for the Unity engine (UnityEngine): Gizmos, editor drawing that does nothing here. Not the real engine.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }
}
