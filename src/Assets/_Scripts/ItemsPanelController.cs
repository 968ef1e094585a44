/*
 * Shows the items the player is currently looking for, as images, black silhouettes or words
 * depending on the search mode, up to MaxImages or MaxWords at a time. Init must run first: it
 * picks the panel and limit, destroys the unused panel, and fills the slots from the scene's
 * search list. When the game reports a find, RemoveItem animates the slot away and marks the item
 * found. After the animation it refills that same slot with the next unfound item, and once
 * nothing is left to show it calls LevelDone on the game.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemsPanelController : MonoBehaviour {

    public GameObject ImagePanel;
    public GameObject ImagePrefab;
    public int MaxImages;
    public GameObject WordPanel;
    public GameObject WordPrefab;
    public int MaxWords;
    public Scene Scene;
    SearchMode _searchMode;
    int _maxItems;
    GameObject _panel;


    /// <summary>
    /// Keyed by item id. Each entry matches a child of the active panel named with that id, which
    /// RemoveItem and substitution look up by name.
    /// </summary>
    public Dictionary<string, Item> currentSearchItems = new Dictionary<string, Item>();



    public void Init(SearchMode a_searchMode) {
        _searchMode = a_searchMode;

        SetupInitValues();
        DestroyRedundantGameObjects();
        AddItems();
    }
    private void AddItems(string a_justDeletedId = "") {


        // An empty id means the first fill. Otherwise the found item leaves the dictionary, and an
        // empty dictionary means the last shown item was found, because each earlier refill
        // already filled every free slot from the unfound items.
        if (a_justDeletedId != string.Empty) {
            currentSearchItems.Remove(a_justDeletedId);
            if (currentSearchItems.Count == 0) {
                Debug.Log("Level done");
                HiddenObjectGame.Inst.LevelDone();
            }
        }


        int itemsToAdd = Mathf.Min(_maxItems, Scene.searchItems.Count);

        // The first fill staggers entries from 1 second in 0.1-second steps (1.0, 1.1, 1.2...); a
        // refill starts at once.
        float delay = 1;
        if (a_justDeletedId != string.Empty) {
            delay = 0;
        }
        foreach (Item itm in Scene.searchItems) {
            if (currentSearchItems.Count < _maxItems && !itm.isFound && !currentSearchItems.ContainsKey(itm.id)) {
                addOrSubstituteItem(itm, delay, a_justDeletedId);
                // Only the first added item reuses the freed slot; clearing the id makes any
                // further item create a new slot.
                a_justDeletedId = string.Empty;
                delay += 0.1f;
            }
        }
    }

    void addOrSubstituteItem(Item a_item, float a_delay, string a_idToSubstitute = "") {

        Image image;
        GameObject searchItem;
        if (a_idToSubstitute == string.Empty) {
            switch (_searchMode) {
                case SearchMode.images:
                case SearchMode.shadows:
                    searchItem = Instantiate(ImagePrefab, ImagePanel.transform);
                    break;
                case SearchMode.words:
                    searchItem = Instantiate(WordPrefab, WordPanel.transform);
                    Vector3 size = searchItem.GetComponent<TextMeshProUGUI>().margin;
                    // Font size follows screen width: 1080 pixels gives 43.2.
                    searchItem.GetComponent<TextMeshProUGUI>().fontSize = Screen.width / 25f;
                    break;
                default:
                    searchItem = new GameObject();
                    break;
            }
        } else {
            searchItem = _panel.transform.Find(a_idToSubstitute).gameObject;
        }
        searchItem.name = a_item.id;
        currentSearchItems.Add(a_item.id, a_item);

        if (_searchMode == SearchMode.images || _searchMode == SearchMode.shadows) {
            image = searchItem.GetComponent<Image>();
            image.sprite = a_item.rawSprite(true);
            searchItem.transform.localScale = new Vector3(1, 1, 1);

            if (a_idToSubstitute == string.Empty) {
                // Shadow mode drops the outline and tints the sprite black so only a silhouette
                // shows.
                if (_searchMode == SearchMode.shadows) {
                    Destroy(searchItem.GetComponent<Outline>());
                    image.color = Color.black;
                }
                if (_searchMode == SearchMode.images) {
                }
            } else {
                // A reused slot was faded by RemoveItem's tweens, so its alpha is brought back to
                // 1.
                DOTween.ToAlpha(() => image.color, x => image.color = x, 1, 0.5f);
            }

            // The slot grows from zero back to its set scale with an elastic bounce after the
            // given delay.
            float targetScaleX = searchItem.transform.localScale.x;
            searchItem.transform.localScale = new Vector3(0, 0, 0);
            searchItem.transform.DOScale(targetScaleX, 1).SetEase<Tweener>(Ease.OutElastic).SetDelay(a_delay);
        }

        if (_searchMode == SearchMode.words) {
            TextMeshProUGUI textMesh = searchItem.GetComponent<TextMeshProUGUI>();
            textMesh.text = a_item.id;
            if (a_idToSubstitute != string.Empty) {
                DOTween.ToAlpha(() => textMesh.color, x => textMesh.color = x, 1, 0.5f);
            }
        }
    }

    private void SetupInitValues() {
        switch (_searchMode) {
            case SearchMode.images:
            case SearchMode.shadows:
                _maxItems = MaxImages;
                _panel = ImagePanel;
                break;
            case SearchMode.words:
                _maxItems = MaxWords;
                _panel = WordPanel;
                break;
        }
    }

    internal void RemoveItem(string a_id) {

        GameObject searchItem = _panel.transform.Find(a_id).gameObject;
        Debug.Log("trying to remove: " + a_id);
        Debug.Log(searchItem.name);
        // Kills any running grow tween so it cannot fight the shrink.
        DOTween.Kill(searchItem.transform);
        if (_searchMode == SearchMode.images || _searchMode == SearchMode.shadows) {
            searchItem.GetComponent<Image>().transform.DOScale(0, 0.5f).SetEase<Tweener>(Ease.InElastic);
        }
        if (_searchMode == SearchMode.words) {
            DOTween.ToAlpha(() => searchItem.GetComponent<TextMeshProUGUI>().color, x => searchItem.GetComponent<TextMeshProUGUI>().color = x, 0, 0.5f);
        }

        currentSearchItems[a_id].isFound = true;
        // The refill waits 0.6 seconds so the 0.5-second shrink or fade finishes before the slot
        // is reused.
        DOVirtual.DelayedCall(0.6f, delegate () {
            AddItems(a_id);
        });

    }

    internal Item GetRandomPanelItem() {

        Item[] panelItems = new Item[currentSearchItems.Count];
        currentSearchItems.Values.CopyTo(panelItems, 0);
        // Random.Range with ints excludes the upper bound, so each shown item is equally likely.
        return (panelItems[Random.Range(0, panelItems.Length)]);
    }

    private void DestroyRedundantGameObjects() {
        if (_searchMode == SearchMode.images || _searchMode == SearchMode.shadows) {
            Destroy(WordPanel);
        }
        if (_searchMode == SearchMode.words) {
            Destroy(ImagePanel);
        }
    }
}
