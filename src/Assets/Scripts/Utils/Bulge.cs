/*
 * Pulses the object's scale to TargetScale and back forever, with each half of the cycle taking
 * TimePerBulge seconds and quad easing.
 */
using DG.Tweening;
using UnityEngine;

public class Bulge : MonoBehaviour
{
    public float TargetScale;
    public float TimePerBulge;

	void Start()
	{
        transform.DOScale(TargetScale, TimePerBulge).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
	}
}
