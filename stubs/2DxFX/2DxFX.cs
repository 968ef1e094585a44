// Stand-in for 2DxFX, the sprite shader effect components: plain components holding the settings the game
// sets (the renderer's look is not rebuilt).
using UnityEngine;

// Colour change effect; _Saturation 0 is grey, 1 full colour.
public class _2dxFX_ColorChange : MonoBehaviour
{
    public float _Saturation = 1f;

    // Applies the settings to the renderer: nothing to do, no shader here.
    public void CallUpdate() { }
}

// Shine sweeping over a sprite; the game only turns it off or removes it.
public class _2dxFX_Shiny_Reflect : MonoBehaviour { }
