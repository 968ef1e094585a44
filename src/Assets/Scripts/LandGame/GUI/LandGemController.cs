/*
 * Spins and bobs the current land's gem and shows a hint when it is tapped. In Start it hides the
 * gem's parent if the current land is already below UnlockedLands; otherwise it sets the gem
 * texture as the emission map.
 */
using UnityEngine;

public class LandGemController : MonoBehaviour {

	public float rotYSpeed;
	public float rotZSpeed;

	public Transform ParticleSystem;
	private Vector3 psPos;
	private Vector3 thisPos;

	public float aSpeed;
	public float dSize;

	private float _a;
	private float _startY;

	string _landGem;

	public static LandGemController Inst;

	// Use this for initialization
	void Start () 
	{
		Inst = this;

		psPos = ParticleSystem.localPosition;
		thisPos = transform.localPosition;

		_startY = thisPos.y;

		_landGem = "gem_" + Storage.CurrentLand;
		if(Storage.CurrentLand < Storage.UnlockedLands)
		{
			RemoveGem();
		}
		else
		{
			MeshRenderer meshrenderer = GetComponent<MeshRenderer>();

			meshrenderer.material.SetTexture("_EmissionMap", ItemsInAtlas.Inst.GetTexture(_landGem));
		}
	}

	public void RemoveGem()
	{
		transform.parent.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 rot = transform.localEulerAngles;
		rot.z += Time.deltaTime * rotZSpeed;
		rot.y += Time.deltaTime * rotYSpeed;
		transform.localEulerAngles = rot;

		// The phase is wrapped into 0 to 2π to keep the float small. y then moves between _startY
		// - dSize and _startY + dSize, completing a cycle every 2π/aSpeed seconds.
		_a += Time.deltaTime * aSpeed;
		if(_a > 2.0f * Mathf.PI)
		{
			_a -= 2.0f * Mathf.PI;
		}

		float newY = _startY + Mathf.Cos(_a) * dSize;
		psPos.y = newY;
		thisPos.y = newY;

		transform.localPosition = thisPos;
	}

	void OnMouseDown()
	{
		//show gem info
		TutorialPopupSmall.Inst.show(Translations.translate("land_gem_tap"), 3.0f, false, true);
	}
}
