/*
 * When enabled, moves the particle system to an x and y parsed culture-independently from entries
 * 1 and 2 of the current effect parameters.
 */
using UnityEngine;

public class Effect_fire1 : MonoBehaviour
{
    public Transform ParticleSystem;
    
    void OnEnable()
    {
        var p = MissionCharacterController.Inst.currentEffectParams;
        Vector3 pos=new Vector3(float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture),float.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture),0);
        ParticleSystem.localPosition = pos;
    }
}
