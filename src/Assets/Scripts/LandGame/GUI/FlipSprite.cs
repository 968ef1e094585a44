/*
 * Switches a SpriteRenderer back and forth between its starting sprite and AlternativeSprite at a
 * steady rate. Update adds deltaTime scaled by FlipSpeed and swaps once the sum reaches 1, then
 * restarts from zero. For example, FlipSpeed 2 swaps about every half second.
 */
using UnityEngine;

public class FlipSprite : MonoBehaviour
{
    public float FlipSpeed;
    public Sprite AlternativeSprite;

    private Sprite _sourceSprite;
    private SpriteRenderer _spriteRenderer;
    private bool _flipped;
    private float _flipTime;
 
 
    void Start()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _sourceSprite   = _spriteRenderer.sprite;
    }
 
    void Update()
    {
        _flipTime += Time.deltaTime * FlipSpeed;
        if (_flipTime < 1.0f)
        {
            return;
        }
        if (_flipped)
        {
            _spriteRenderer.sprite = _sourceSprite;
        }
        else
        {
            _spriteRenderer.sprite = AlternativeSprite;
        }
        _flipped = !_flipped;
        _flipTime = 0.0f;
    }
}
