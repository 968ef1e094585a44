/*
 * A plain record for one mission step, filled by Missions.Init or the daily mission builder.
 */
using UnityEngine;
public class MissionStep {
    public int index;
	public bool isEmpty;
	public string character;
	public string text;
	public string item_id;
	public string reward;
	public string effect;
}
