/*
 * Types a string into a TextMeshPro label over time: setting text clears the label and restarts
 * the count, and each Update reveals more characters until the whole string shows.
 */
using TMPro;
using UnityEngine;

public class TextReveal : MonoBehaviour
{
    public TextMeshProUGUI label;
    public float charactersPerSecond = 60f;

    private string _text = string.Empty;
    private float _shown;

    public string text
    {
        get
        {
            return _text;
        }
        set
        {
            _text = value ?? string.Empty;
            _shown = 0;
            label.text = string.Empty;
        }
    }

    void Update()
    {
        if (_shown >= _text.Length)
        {
            return;
        }

        _shown += charactersPerSecond * Time.deltaTime;
        // At 60 per second and 0.02 s frames, _shown goes 1.2, 2.4, 3.6, so 1, 2, 3 characters
        // show; Min keeps the last step inside the string.
        label.text = _text.Substring(0, Mathf.Min(_text.Length, (int)_shown));
    }
}
