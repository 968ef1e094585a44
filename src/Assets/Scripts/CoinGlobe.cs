/*
 * Drives the coin globe panel. While enabled, it polls the stored coin count every 5 seconds,
 * raises the coin image in proportion to fullness, updates the counter, and spawns falling coin
 * prefabs at random 1–3 s intervals until the globe is full. Collecting hands the stored coins to
 * the top bar and restarts the coin timer. Disabling cancels all invokes and refreshes the globe
 * button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CoinGlobe : MonoBehaviour {
    public Button CollectButton;
    public GameObject CoinGlobeCoinPrefab;
    public TextMeshProUGUI CoinCounter;
    public Image CoinImage;    
    [Range(0, 1)]
    public float amount;
    public float minPos;
    public float maxPos;
    
    private RectTransform _rtCoinImage;
    private bool _coinAnim;
    private int _maxCoins;

    private void Awake()
    {
        _rtCoinImage = CoinImage.GetComponent<RectTransform>();
    }

    void OnEnable ()
    {
        GlobalUICanvas.Inst.PanelIsOpen("coinglobe");
        // Mirrors the coin image horizontally on about half of openings.
        if(Random.value > 0.5f) {
            Vector2 s = _rtCoinImage.localScale;
            s.x *= -1;
            _rtCoinImage.localScale = s;
        }
        CollectButton.gameObject.SetActive(false);
        _coinAnim = true;
        _maxCoins = Storage.MaxGlobeCoins;
        InvokeRepeating("updateCoinAmount", 5f, 5f);
        updateCoinAmount();
        dropCoin();
    }

    private void updateCoinAmount()
    {
        int c = Storage.CoinsInGlobe;
        // Example: 30 of 60 coins gives 0.5, which places the image midway between minPos and
        // maxPos.
        float a = (float) c / (float) _maxCoins;
        positionCoins(a);
        CoinCounter.text = "" + c + " / " + _maxCoins;
        // Once the globe is full, dropCoin stops rescheduling itself, which ends the falling-coin
        // effect.
        if(c == _maxCoins) {
            _coinAnim = false;
        }
        if(c > 0) {
            CollectButton.gameObject.SetActive(true);
        }
    }

    private void dropCoin()
    {
        if(!_coinAnim) {
            return;
        }
        Transform p = CoinImage.transform.parent;
        GameObject o = Instantiate(CoinGlobeCoinPrefab, p);
        // Making the coin the first sibling draws it behind the coin image and the other children.
        o.transform.SetAsFirstSibling();
        Invoke("dropCoin", Random.Range(1f, 3f));
    }

    private void positionCoins(float amount)
    {
        Vector2 a = _rtCoinImage.anchoredPosition;
        a.y = Mathf.Lerp(minPos, maxPos, amount);
        _rtCoinImage.anchoredPosition = a;
    }

    public void OnCollect()
    {
        int c = Storage.CoinsInGlobe;
        Storage.StartCoinTime();
        TopBar.Inst.addCoins(c);

        Track.Event("coinglobe_emptied", new Dictionary<string, object>{
            {"coins", "" + c},
        });
    }

    void OnDisable()
    {
        CoinGlobeButton.Inst.updateState();
        GlobalUICanvas.Inst.PanelIsClosed("coinglobe");
        CancelInvoke();
        _coinAnim = false;
    }
}
