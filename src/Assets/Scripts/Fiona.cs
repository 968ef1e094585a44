/*
 * Animates a floating sprite. Each frame it bobs around its starting height, wiggles its rotation,
 * and faces left or right depending on which side of x = 0 it is on. Meanwhile a tween repeatedly
 * carries it to the mirrored x position after a random pause. Clicking it opens a popup unless
 * another UI panel is open.
 */
using UnityEngine;
using DG.Tweening;

public class Fiona : MonoBehaviour {
        public float a_speed;
        public float distance;
        public float a_wiggleSpeed;
        public float wiggleDistance;

        private float _bobAngle;
        private float _wiggleAngle;
        private float _offsetFromCenter;
        private float _baseY;
        private Vector3 _pos;
        private Vector3 _rot = new Vector3();
        private float _lookLeftScale;
        private float _lookRightScale;
        private Vector3 _scale;
        private SpriteRenderer _spriteRenderer;

        void Start () {
            _offsetFromCenter = Mathf.Abs(transform.position.x);
            _baseY = transform.position.y;
            _scale = transform.localScale;
            _lookLeftScale = transform.localScale.x;
            // The mirrored scale is used while the sprite is left of centre.
            _lookRightScale = -transform.localScale.x;
            moveToOtherSide();
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        void moveToOtherSide()
        {
            float p = _offsetFromCenter;
            if(transform.position.x > 0) {
                p *= -1;
            }
            // Each crossing waits 7–20 s, takes 4–6 s, and on completion schedules the next,
            // looping indefinitely. Example: starting at x 3 it moves to -3, then back to 3.
            transform.DOMoveX(p, Random.Range(4f, 6f)).SetDelay(Random.Range(7f, 20f)).SetEase(Ease.InOutSine).OnComplete(moveToOtherSide);
        }

        void Update()
        {
            _bobAngle += a_speed * Time.deltaTime;
            _wiggleAngle += a_wiggleSpeed * Time.deltaTime;
            _pos = transform.position;
            _pos.y = _baseY + Mathf.Cos(_bobAngle) * distance;
            transform.position = _pos;

            _rot.z = Mathf.Cos(_wiggleAngle) * wiggleDistance;
            transform.eulerAngles = _rot;

            _scale.x = _pos.x < 0 ? _lookRightScale : _lookLeftScale;
            transform.localScale = _scale;
        }

        void OnMouseDown ()
        {
            if(GlobalUICanvas.Inst.AnyPanelsOpen) {
                return;
            }
            FionaPopup.Inst.show();
        }
}
