/*
 * Plays firework sounds by watching two particle systems each frame. When a system's live particle
 * count rises above the previous frame's, its sound plays at a pitch randomized between 0.9 and
 * 1.1.
 */
using UnityEngine;

public class Fireworks : MonoBehaviour {

    public ParticleSystem FireworksTrail;
    public ParticleSystem FireworksColour;

    int _numberOfTrailParticles;
    int _numberOfColourParticles;

    void Start () {
        FireworksTrail.Play();
    }
	
	void Update () {
        // Counts are compared before being stored for the next frame. Only new particles trigger a
        // sound; dying ones do not.
        if (FireworksTrail.particleCount > _numberOfTrailParticles)
        {
            SoundController.playSound("fireworks_wiii", 1, -1, 0, 0, Random.Range(0.9f, 1.1f));
        }

        if (FireworksColour.particleCount > _numberOfColourParticles)
        {
            SoundController.playSound("fireworks_boom", 1, -1, 0, 0, Random.Range(0.9f, 1.1f));
        }

        _numberOfTrailParticles = FireworksTrail.particleCount;
        _numberOfColourParticles = FireworksColour.particleCount;
    }
}
