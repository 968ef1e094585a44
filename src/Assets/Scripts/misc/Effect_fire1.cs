using UnityEngine;

public class Effect_fire1 : MonoBehaviour
{
    public Transform ParticleSystem;
    
    void OnEnable()
    {
        var p = MissionCharacterController.Inst.currentEffectParams;
        Vector3 pos=new Vector3(float.Parse(p[1]),float.Parse(p[2]),0);
        ParticleSystem.localPosition = pos;
    }
}
