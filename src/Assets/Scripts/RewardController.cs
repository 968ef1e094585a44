/*
 * Shows one reward string as an icon and label, with optional click-for-details, a pulsing
 * highlight and fades. Init resolves the label and sprite through the scene's RewardParser. It
 * must run before the position setters are used, because they need the RectTransform it caches.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class RewardController : MonoBehaviour {
    public Image itemImage;
    public TextMeshProUGUI label;
    public GameObject completeBanner;

    public Button button;

    private RewardParser _rewardParser;

    /// <summary>
    /// The cached position is written whole to the RectTransform. It starts at zero and is never
    /// read back from the RectTransform, so setting only X also writes the cached Y and Z.
    /// </summary>
    private Vector3 _anchoredPosition = new Vector3();

    private RectTransform _rectTransform;

    private CollectionScreen _collectionScreen;
    private bool _canClickForDetails = false;

    private string _id;

    private bool _highlighting = false;

    private System.Action<string> _callback;

     internal GameObject GetImageObject(){
        return itemImage.gameObject;
    }

    internal void Init(string a_reward, CollectionScreen a_collectionScreen = null, bool a_isMini = false, System.Action<string> a_callback = null)
    {
        _collectionScreen = a_collectionScreen;
        _callback = a_callback;

        if (_rewardParser == null) {
            // Found by object name once, then kept for later calls.
            _rewardParser = GameObject.Find("RewardParser").GetComponent<RewardParser>();
        }
        
        label.text = _rewardParser.GetLabelForReward (a_reward);
        itemImage.sprite = _rewardParser.GetSpriteForReward (a_reward, a_isMini);

        itemImage.gameObject.SetActive (true);

        _rectTransform = GetComponent<RectTransform>();

        _id = RewardParser.getIdForReward(a_reward);

        // Clicks are enabled only when there is a collection screen or a callback and the id is
        // non-empty, which happens only for item rewards whose item exists.
        if (_collectionScreen != null || _callback != null) {
            if (_id != string.Empty) {
                _canClickForDetails = true;
            } 
        }

        if (_canClickForDetails) {
            button.onClick.AddListener(OnClick);
        } else if (button != null) {
            // A reward that can't be clicked has its button disabled so it doesn't react.
            button.enabled = false;
        }
    }

    internal void SetComplete(bool a_complete){
        completeBanner.SetActive (a_complete);
    }
 
    public float AnchoredPositionX
    {
        get { return _anchoredPosition.x; }
        set 
        { 
            _anchoredPosition.x = value;
            _rectTransform.anchoredPosition = _anchoredPosition;
        }
    }

    public float AnchoredPositionY
    {
        get { return _anchoredPosition.y; }
        set 
        { 
            _anchoredPosition.y = value;
            _rectTransform.anchoredPosition = _anchoredPosition;
        }
    }

    public Vector3 AnchoredPosition
    {
        get { return _anchoredPosition; }
        set 
        { 
            _anchoredPosition = value;
            _rectTransform.anchoredPosition = _anchoredPosition;
        }
    }

    internal Color LabelColor{
        get
        {
            return label.color;
        }

        set{
            label.color = value;
        }
    }

    internal void showLabel(){
        label.gameObject.SetActive (true);
    }

    internal void hideLabel(){
        label.gameObject.SetActive (false);
    }

    internal void fadeAway () {
        // The third argument ignores time scale, so fades still run while the game is paused.
        itemImage.CrossFadeAlpha (0.0f, 0.5f, true);
    }


    /// <summary>
    /// Both targets are notified when both were given.
    /// </summary>
    private void OnClick(){

        if (_collectionScreen != null) {
            _collectionScreen.showItemDetail (_id, false);
        }

        if (_callback != null) {
            _callback(_id);
        }
    }

    internal void fadeIn(){
        itemImage.CrossFadeAlpha (1.0f, 0.5f, true);
    }

    internal bool Highlight{
        get { return _highlighting; }
        set
        {
            // Skipping a repeated value stops a second looping tween from stacking on the first.
            if (_highlighting == value) {
                return;
            }

            _highlighting = value;

            if (!value) {
                // Kills the tween without completing it, then restores scale 1.
                itemImage.transform.DOKill (false);
                itemImage.transform.localScale = new Vector3(1,1,1);
            } else {
                itemImage.transform.localScale = new Vector3(1,1,1);
                // Loops forever between scale 1 and 1.2, half a second each way.
                itemImage.transform.DOScale (1.2f, 0.5f).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.InOutQuad);
            }

        }
    }
}
