// Stand-in for Unity's Standard Assets cinematic effects (UnityStandardAssets.CinematicEffects): depth of field settings. Not the real library.
using System;
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
    public class DepthOfField : MonoBehaviour
    {
        [Serializable]
        public class FocusSettings
        {
            public Transform transform;
            public float focusPlane = 2, range = 1, nearBlurRadius;
        }

        public FocusSettings focus = new FocusSettings();
    }
}
