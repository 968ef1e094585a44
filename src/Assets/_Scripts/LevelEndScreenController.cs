/*
 * Shows the coins won at the end of a round. When its button is pressed it closes, plays an
 * interstitial if storage allows one, records whether one played, and then runs the callback the
 * game passed in.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static AdHandler;
public class LevelEndScreenController : MonoBehaviour
{
    public static LevelEndScreenController Inst;

	public static int CoinsWon = 0;
    public PopupEffect popupEffect;
    public Button next;
    public TextMeshProUGUI coins;
    public GameObject coinsWonLine;
    public static bool DidShowAdLastGame = false;
    System.Action _callback;

    internal void Init() {
        Inst = this;
    }

	void Awake()
	{
		next.onClick.AddListener(close);
	}

	internal void show(int a_coinsWon, System.Action a_callback = null) {
        _callback = a_callback;
		CoinsWon = a_coinsWon;
		gameObject.SetActive(true);
		coins.text = "" + a_coinsWon;
		// The coins line is hidden when nothing was won.
		coinsWonLine.SetActive(a_coinsWon != 0);
	}

	void close()
	{
        SoundController.playSound("click");
        popupEffect.disable();

		DidShowAdLastGame = Storage.canPlayInterstitial;
 		if (DidShowAdLastGame) {
            AdHandler.ShowInterstitialAd("ho_game");
        }

        _callback?.Invoke();
    }
}
