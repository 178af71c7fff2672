// Stand-in for the Unity post-processing stack v1 (UnityEngine.PostProcessing): a profile of effect switches. Not the real library.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable] public class PostProcessingModel { public bool enabled; }
    [Serializable] public class MotionBlurModel : PostProcessingModel { }
    [Serializable] public class AntialiasingModel : PostProcessingModel { }
    [Serializable] public class ChromaticAberrationModel : PostProcessingModel { }

    public class PostProcessingProfile : ScriptableObject
    {
        public MotionBlurModel motionBlur = new MotionBlurModel();
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
    }
}
