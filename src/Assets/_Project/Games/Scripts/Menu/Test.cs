using UnityEngine;

public class Test : MonoBehaviour {

	Sprite _sprite;
	void Start () {
		// Needs a SpriteRenderer on the same object; without one, GetComponent returns null and
		// reading sprite throws.
		_sprite = GetComponent<SpriteRenderer>().sprite;
	}

	// Update is called once per frame
	void Update () {
	}
}
