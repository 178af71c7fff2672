/*
 * Makes this object's particle renderer generate camera-only motion vectors at start.
 */
using UnityEngine;

public class NoMotionBlurParticles : MonoBehaviour {

    void Start() {
        var rend = GetComponent<ParticleSystemRenderer>();
        rend.motionVectorGenerationMode = MotionVectorGenerationMode.Camera;
    }
}
