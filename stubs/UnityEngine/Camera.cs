// Stand-in for the Unity engine (UnityEngine): a perspective camera over Screen.width/height. Not the real engine.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
        public DepthTextureMode depthTextureMode;

        // The first live, enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.Live)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                        foreach (Camera c in go.GetComponents<Camera>())
                            if (c.enabled) return c;
                return null;
            }
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        float TanHalf => MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        float Aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1;

        // Camera-space direction (z = 1) through a screen point.
        Vector3 Local(float sx, float sy) => new Vector3(
            (2 * sx / pixelWidth - 1) * TanHalf * Aspect, (2 * sy / pixelHeight - 1) * TanHalf, 1);

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 d = transform.rotation * Local(position.x, position.y);
            return new Ray(transform.position + d * nearClipPlane, d);
        }
        public Ray ViewportPointToRay(Vector3 position) => ScreenPointToRay(new Vector3(position.x * pixelWidth, position.y * pixelHeight, 0));

        // Screen pixels; z is the distance along the camera's forward. Inverse of ScreenPointToRay.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = l.x / l.z / (TanHalf * Aspect), y = l.y / l.z / TanHalf;
            return new Vector3((x + 1) / 2 * pixelWidth, (y + 1) / 2 * pixelHeight, l.z);
        }
    }
}
