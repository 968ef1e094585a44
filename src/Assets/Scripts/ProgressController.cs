using UnityEngine;

// Unlocked portals, found collection items and completed missions of all lands, out of all there are.
public class ProgressController : MonoBehaviour
{
    /// <summary>
    /// Passed as the land to mean every land.
    /// </summary>
    private const int ALL_LANDS = -2;

    private float _totalProgress;

    public float TotalProgress
    {
        get
        {
            return _totalProgress;
        }
    }

    public void Init()
    {
        int done = Storage.getUnlockedSceneCount()
            + ItemsAndCollections.getCollectionItemsCount(true, ALL_LANDS)
            + Missions.getCompletedMissions(ALL_LANDS).Count;

        int total = Storage.setCount * Storage.sceneCount
            + ItemsAndCollections.getCollectionItemsCount(false, ALL_LANDS)
            + Missions.getLandMissions(ALL_LANDS).Count;

        // The zero guard avoids dividing by nothing. For example, 45 done out of 180 gives 0.25.
        _totalProgress = (total > 0) ? Mathf.Clamp01((float)done / total) : 0f;
    }
}
