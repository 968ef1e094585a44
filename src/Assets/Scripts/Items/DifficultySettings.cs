/*
 * Derives a round's difficulty, play mode, search mode and number of items from how often the
 * scene was played and which land it belongs to. Daily quests get a fixed preset and skip the play
 * count.
 */
using UnityEngine;

public class DifficultySettings {

	public int playedTimes;

	public float difficulty;

	public PlayMode playMode;
	public SearchMode searchMode;
	public int ItemsToSearch;

	public DifficultySettings (int a_scene, int a_land, bool a_isDailyQuest) {
	    if(a_isDailyQuest)
        {
            difficulty = 0.5f;
            playMode = PlayMode.normal;
            searchMode = SearchMode.images;
            ItemsToSearch = 10;
            return;
        }

		playedTimes = Storage.getScenePlays(a_scene);

		// difficalty : land 0 will be very easy, each land gets a little bit more difficult to a maximum of hard
		difficulty = Mathf.Min(1, playedTimes * 0.1f);
		float baseDif = Mathf.Min(0.5f, a_land * 0.1f);
		if (difficulty < baseDif) {
			difficulty = baseDif;
		}

		//playMode
		playMode = PlayMode.normal;
		// From five plays on, about half of the rounds are mirrored.
		if (playedTimes >= 5 && Random.value < 0.5) {
			playMode = PlayMode.mirror;
		}

		searchMode = getSearchModeForPlays(playedTimes);

		// This uses integer division, so 7 plays give 10 + 2 = 12. The cap of 15 is reached at 15
		// plays.
		ItemsToSearch = Mathf.Min(10 + playedTimes/3, 15);
	}

	SearchMode getSearchModeForPlays(int a_playedTimes){
		SearchMode result = SearchMode.images;
		// Below three plays the mode is always images. After that, even counts give shadows and
		// odd counts give images, so 4 gives shadows and 5 gives images.
		if (a_playedTimes % 2 == 0) {
			result = SearchMode.shadows;
		}
		if (a_playedTimes < 3) {
			result = SearchMode.images;
		}
		return result;
	}

}
