/*
 * Data for one category button: its item types and description key.
 */
using UnityEngine;

public class ShopButtonController : MonoBehaviour {
	public string Description_id;
	public ItemType[] itemTypes;

	void Start(){
	}
}
