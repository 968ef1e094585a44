/*
 * A bonus bar drains over time while running, and each found item tops it up. Crossing fill
 * thresholds reveals one of the prize objects with a tween, records its coin value and plays a
 * pitched sound. At Start each prize is labelled from the coin table and hidden. Only the highest
 * reached prize stays shown, while the previous one shrinks away.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class Bonus : MonoBehaviour {

	public Image bar;
	public TextMeshProUGUI label;
	public GameObject[] prizes;

	int _lastPos = -1;
	int[] _coins = new int[]{5, 10, 15, 20};
	int _winIndex = -1;
	bool _running = true;

	Vector3 _labelPos;
	RectTransform _labelRectTransform;
	float _barWidth;
	[HideInInspector]public int multiplier = 1;
	int _coinsWon;

	public int CoinsWon{
		get{ return _coinsWon; }
	}

	public bool Running {
		get {
			return _running;
		}
		set {
			_running = value;
		}
	}

	void Start () {
		RectTransform thisRT = transform.gameObject.transform.GetComponent<RectTransform>();
		_barWidth = thisRT.rect.width;
		for (int i=0; i<prizes.Length; ++i) {
			prizes[i].transform.Find("coinlabel").GetComponent<TextMeshProUGUI>().text = "" + _coins[i];
			prizes[i].SetActive(false);
		}
	}

	void Update () {
		if (_running) {
			// At 0.05 per second, a full bar drains to empty in 20 seconds. Image keeps fillAmount
			// within 0..1.
			bar.fillAmount -= (Time.deltaTime * 0.05f);
		}
	}

	public void itemFound() {
		bar.fillAmount += 0.2f;
		// Each find adds 0.2, so from empty the second find reaches 0.4 and shows prize 0. The
		// checks run in ascending order, so the prize always advances one tier at a time.
		if (bar.fillAmount >= 0.4f) {
			collectBonus(0);
		}
		if (bar.fillAmount >= 0.6f) {
			collectBonus(1);
		}
		if (bar.fillAmount >= 0.8f) {
			collectBonus(2);
		}
		if (bar.fillAmount >= 1f) {
			collectBonus(3);
		}
	}

	void collectBonus(int a_bonusIndex) {
		// Only a higher index than the current win has any effect, so later calls at an already
		// reached threshold do nothing. Because tiers advance one at a time, the prize to hide is
		// always the one at index minus one.
		if (prizes[a_bonusIndex] != null && a_bonusIndex > _winIndex) {
			if (_winIndex != -1) {
				GameObject oldPrize = prizes[a_bonusIndex - 1];
				oldPrize.transform.DOScale(0.0f, 0.3f).SetEase(Ease.InQuad).OnComplete(() => { oldPrize.SetActive(false); });
			}
			_winIndex = a_bonusIndex;
			prizes[a_bonusIndex].transform.DOScale(0.0f, 0.0f);
			prizes[a_bonusIndex].SetActive(true);
			prizes[a_bonusIndex].transform.DOScale(1f, 0.8f).SetEase(Ease.OutElastic);

			// The value is replaced, not summed, so it holds the coins of the highest tier
			// reached.
			_coinsWon = _coins[a_bonusIndex];
			// The pitch rises per tier: index 0 gives 0.9 and index 3 gives 1.05.
			float freqFactor = 0.9f + a_bonusIndex*0.05f;
			SoundController.playSound("money", 1, -1, 0, 0, freqFactor);
		}
	}
}
