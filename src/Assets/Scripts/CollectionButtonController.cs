/*
 * Toggles a rune alert icon and pulses it between its start scale and 0.2 larger while active.
 * Start must run before Init so the start scale is known.
 */
using UnityEngine;
using DG.Tweening;

public class CollectionButtonController : MonoBehaviour
{
    public GameObject RuneAlert;

    private float _startScale;

    void Start()
    {
        _startScale = RuneAlert.transform.localScale.x;
    }

    public void Init(bool a_active)
    {
        // Kills any running pulse so repeated Init calls don't stack loops.
        RuneAlert.transform.DOKill();
        if (a_active)
        {
            RuneAlert.SetActive(true);
            RuneAlert.transform.localScale = new Vector3(_startScale, _startScale, _startScale);
            RuneAlert.transform.DOScale(_startScale + 0.2f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        }
        else
        {
            RuneAlert.SetActive(false);
        }
    }
}
