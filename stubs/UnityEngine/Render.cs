// Stand-in for the Unity engine (UnityEngine): renderers, materials, textures and lights. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;

        public Material sharedMaterial { get => shared; set => shared = value; }

        // The first read gives this renderer its own copy of the shared material, as Unity does.
        public Material material
        {
            get
            {
                if (shared != null && shared.owner != this)
                    shared = new Material(shared) { name = shared.name + " (Instance)", owner = this };
                return shared;
            }
            set => shared = value;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public enum MotionVectorGenerationMode { Camera, Object }

    public class ParticleSystemRenderer : Renderer
    {
        public MotionVectorGenerationMode motionVectorGenerationMode = MotionVectorGenerationMode.Object;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get => points.Length;
            set => System.Array.Resize(ref points, value < 0 ? 0 : value);
        }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Shader : Object { }

    public class Material : Object
    {
        internal Renderer owner;
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "";
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            // Only the name and the colors are copied in this stub, while Unity's copy constructor
            // also copies the shader and every other property.
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string property, Color value) => colors[property] = value;
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.clear;
        // No script reads a float back.
        public void SetFloat(string property, float value) { }
    }

    public class Mesh : Object { }
    public class Texture2D : Object
    {
        /// <summary>
        /// The width and height are ignored in this stub, unlike Unity, where they give the new
        /// texture its size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object { }
}
