// Stand-in for the Unity Standard Assets image effects (UnityStandardAssets.ImageEffects): plain camera
// components holding the settings the game sets (no image is processed).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity;
    }

    // Film noise and scratches; the game only turns it on and off.
    public class NoiseAndScratches : MonoBehaviour { }
}
