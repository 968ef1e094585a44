/*
 * Starts a ring's effect when the player uses one. Each known ring id logs a tracking event tagged
 * with the land and scene, then starts its effect: a tornado instance, rocks, fire or water. While
 * the static occupied flag is set, every call returns false and nothing happens. Otherwise the
 * call returns true, even for an unknown id. Awake sets Inst, so it points to the last controller
 * that awoke.
 */
using System.Collections.Generic;
using UnityEngine;

public class RingController : MonoBehaviour
{
	public GameObject Rocks;
	public GameObject Tornado;
    public GameObject ringFireLow;
    public GameObject ringWaterMedium;

    public static bool occupied = false;
    public static RingController Inst;

    void Awake() {
        Inst = this;
    }

    public bool ClickRing(string a_id)
    {

        if (occupied) {
            return false;
        }

		switch (a_id)
        {
            case "ring_wind":
                Track.Event("ring", new Dictionary<string, object>{
                    {"portal", ("" + Storage.CurrentLand + "-" + HiddenObjectGame.scene_id)},
                    {"type", "tornado"}
                });
                Instantiate(Tornado);
                break;
            case "ring_earth":
                Track.Event("ring", new Dictionary<string, object>{
                    {"portal", ("" + Storage.CurrentLand + "-" + HiddenObjectGame.scene_id)},
                    {"type", "earthquake"}
                });
                Rocks.GetComponent<Rocks>().Init();
                break;
            case "ring_fire":
                Track.Event("ring", new Dictionary<string, object>{
                    {"portal", ("" + Storage.CurrentLand + "-" + HiddenObjectGame.scene_id)},
                    {"type", "fire"}
                });
                ringFireLow.GetComponent<RingFireLow>().Init();
                break;
            case "ring_water":
                Track.Event("ring", new Dictionary<string, object>{
                    {"portal", ("" + Storage.CurrentLand + "-" + HiddenObjectGame.scene_id)},
                    {"type", "water"}
                });
                ringWaterMedium.GetComponent<RingWaterMedium>().Init();
                break;
		}
        return true;
    }
}
