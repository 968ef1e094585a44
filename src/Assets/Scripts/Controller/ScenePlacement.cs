/*
 * Fits the 12 by 16.48 unit scene into the band between two marker objects and covers the leftover
 * space with two sliced mask sprites. Init converts the markers to world y and stores their screen
 * y in the static limits Scene uses to reject taps. It then destroys the markers, scales and
 * positions this transform, and builds the two masks as its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScenePlacement : MonoBehaviour
{
    [SerializeField] GameObject UpperSceneLimit;
    [SerializeField] GameObject LowerSceneLimit;
    [SerializeField] Texture2D maskTexture2D;

    [System.NonSerialized]
    public static float UpperSceneLimitY;

    [System.NonSerialized]
    public static float LowerSceneLimitY;

    MaskPlacement _maskPlacement;

    enum MaskPlacement
    {
        horizontal,
        vertical
    }

    public static float sceneBackgroundWidth = 1200;
    public static float sceneBackgroundHeight = 1648;

    internal void Init()
	{
        // The markers' transform positions are treated as screen points and converted to world y
        // to get the band height.
        float limitY1 = Camera.main.ScreenToWorldPoint(LowerSceneLimit.transform.position).y;
        float limitY2 = Camera.main.ScreenToWorldPoint(UpperSceneLimit.transform.position).y;
        float targetHeight = limitY2 - limitY1;

        // An orthographic size of 8 on a 1080 by 1920 screen gives 16 units high and 16 / 1920 ×
        // 1080 = 9 wide.
        float screenWorldHeight = Camera.main.orthographicSize * 2;
        float screenWorldWidth = screenWorldHeight / Screen.height * Screen.width;

        UpperSceneLimitY = UpperSceneLimit.transform.position.y;
        LowerSceneLimitY = LowerSceneLimit.transform.position.y;

        Destroy(UpperSceneLimit);
        Destroy(LowerSceneLimit);

        // These are the 1200 by 1648 pixel background at 100 pixels per unit, a ratio of about
        // 0.728.
        float sceneNetWidth = 12f;
        float sceneNetHeight = 16.48f;
        float sceneRatio = (sceneNetWidth / sceneNetHeight);

        float frameTargetHeight = targetHeight;
        float frameTargetWidth = frameTargetHeight * sceneRatio;

        // If the band is too wide for the screen, the width is capped and the height recomputed. A
        // band 14 high wants 10.19 wide; on a 9-unit screen it becomes 9 wide and 9 / 0.728 ≈
        // 12.36 high.
        if (frameTargetWidth >= screenWorldWidth)
        {
            frameTargetWidth = screenWorldWidth;
            frameTargetHeight = frameTargetWidth / sceneRatio;
        }

        // A frame narrower than the screen leaves gaps at the sides, so masks go left and right. A
        // capped frame fills the width, so masks go above and below.
        if (frameTargetWidth < screenWorldWidth)
        {
            _maskPlacement = MaskPlacement.horizontal;
        }
        else
        {
            _maskPlacement = MaskPlacement.vertical;
        }

        // A frame 12.36 high gives s = 12.36 / 16.48 = 0.75.
        float s = frameTargetHeight / sceneNetHeight;
        Vector3 scale = new Vector3(s, s, s);
        transform.localScale = scale;

        // The scene's origin is its bottom-left corner, so x = -6 × s centres it horizontally.
        // posy centres the frame in the band; a band of 14 with a frame of 12.36 sits 0.82 above
        // limitY1.
        float posx = -sceneNetWidth / 2 * s;
        float posy = (targetHeight - frameTargetHeight) * 0.5f + limitY1;

        Vector3 pos = new Vector3(posx, posy, 1);
        transform.localPosition = pos;

        GameObject go = new GameObject("mask1");
        go.transform.SetParent(transform.parent);
        var sr = go.AddComponent<SpriteRenderer>();

        Vector2 pivot = new Vector2(0.5f, 0.5f);

        sr.sprite = Sprite.Create(maskTexture2D, new Rect(0, 0, maskTexture2D.width, maskTexture2D.height), pivot);
        sr.drawMode = SpriteDrawMode.Sliced;
        sr.sortingLayerName = "Foreground";

        sr.size = new Vector2(frameTargetWidth, frameTargetHeight);

        GameObject other = Instantiate(go, go.transform.parent);
        other.name = "mask2";

        if (_maskPlacement == MaskPlacement.vertical )
        {
            // The masks are centred on their pivots and are one frame high. Centres at y + 1.5h
            // and y - 0.5h cover y + h to y + 2h above the scene and y - h to y below it.
            go.transform.localPosition = new Vector3(0f,  transform.position.y + frameTargetHeight * 1.5f, -4);
            other.transform.localPosition = new Vector3(0f, transform.position.y - frameTargetHeight * 0.5f, -4);
        }

        if (_maskPlacement == MaskPlacement.horizontal)
        {
            // The scene spans -w/2 to w/2, so masks centred at ±w cover -1.5w to -0.5w and 0.5w to
            // 1.5w. The 1.5 y scale stretches them past the frame's height.
            go.transform.localPosition = new Vector3(-frameTargetWidth, transform.position.y + frameTargetHeight * 0.5f, -4);
            other.transform.localPosition = new Vector3(frameTargetWidth, transform.position.y + frameTargetHeight * 0.5f, -4);

            go.transform.localScale = new Vector3(1f, 1.5f, 1f);
            other.transform.localScale = new Vector3(1f, 1.5f, 1f);
        }

        // Reparenting keeps the masks' world placement, so they stay put as children of the scaled
        // scene.
        go.transform.SetParent(transform);
        other.transform.SetParent(transform);
    }
}
