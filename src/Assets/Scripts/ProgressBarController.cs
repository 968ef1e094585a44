/*
 * Draws a segmented progress bar showing how many times a portal scene has been played, with star
 * markers placed on chosen segments. Init clones the Segment template segmentCount times across
 * Bar and tints each clone by play count and by Storage.StarPoints. It moves the matching Stars
 * onto those segments, then sets each of the first three Stars on or off from the portal's star
 * count. Calling Init again destroys the previous clones first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ProgressBarController : MonoBehaviour
{
    public GameObject Segment;
    public RectTransform Bar;
    public float SpaceBetweenSegments;

    public RectTransform[] Stars;
    public Texture TextureStarOn;
    public Texture TextureStarOff;

    /// <summary>
    /// Clones made by the last Init call; they are destroyed and rebuilt on every call.
    /// </summary>
    private List<RectTransform> _segments;

    public int segmentCount = 30;
    public float Padding = 5.0f;

    public void Init(int a_portalID, int a_land = -1)
    {
        // The template is activated so its clones start active, and it is hidden again at the end.
        Segment.SetActive(true);

        int scenePlays = Storage.getScenePlays(a_portalID, a_land);

        if (_segments != null)
        {
            foreach (RectTransform t in _segments)
            {
                Object.Destroy(t.gameObject);
            }

            _segments.Clear();
        }
        else
        {
            _segments = new List<RectTransform>();
        }

        // Worked example: width 310, Padding 5, 30 segments and SpaceBetweenSegments 2 give
        // spacing 300/30 = 10, width 8 and startX -155+5+4 = -146, so segment i sits at x = -146 +
        // 10i.
        float barWidth = Bar.sizeDelta.x;

        float segmentsWithoutPadding = barWidth - (Padding * 2);
        float segmentSpacing = segmentsWithoutPadding / segmentCount;
        float segmentWidth = segmentSpacing - SpaceBetweenSegments;

        float startX = (barWidth / -2f) + Padding + (segmentWidth * 0.5f);

        Vector2 segmentSize = new Vector2(segmentWidth, Segment.GetComponent<RectTransform>().sizeDelta.y);

        for (int i = 0; i < segmentCount; i++)
        {
            GameObject newSegment = GameObject.Instantiate(Segment, Bar.transform);
            // Puts the clone before Bar's other children so it draws behind them.
            newSegment.transform.SetAsFirstSibling();

            RectTransform rectTransform = newSegment.GetComponent<RectTransform>();
            rectTransform.sizeDelta = segmentSize;
            rectTransform.anchoredPosition = new Vector2(startX + (i * segmentSpacing), 0);

            _segments.Add(rectTransform);

            // The segment for the latest play is fully opaque, later ones fade to 0.2 alpha, and
            // earlier ones keep the template colour; for example, scenePlays 3 lights segment 2
            // and dims segments 3 onward.
            if (i == scenePlays - 1)
            {
                newSegment.GetComponent<RawImage>().color = new Color(1f, 1f, 1f, 1.0f);
            }

            if (i > scenePlays - 1)
            {
                newSegment.GetComponent<RawImage>().color = new Color(1f, 1f, 1f, 0.2f);
            }

                int starIndex = -1;

                // StarPoints are 1-based play counts, so a point of 10 marks segment 9. The yellow
                // tint overrides the play tint, and Stars needs an entry for each StarPoints
                // index.
                for (int x = 0; x < Storage.StarPoints.Length; x++)
                {
                    if (Storage.StarPoints[x] - 1 == i)
                    {
                        starIndex = x;
                        newSegment.GetComponent<RawImage>().color = new Color(1f, 1f, 0f, 0.4f);
                    }
                }

                if (starIndex != -1)
                {
                    Stars[starIndex].anchoredPosition = rectTransform.anchoredPosition;
                }
            
        }

        int stars = Storage.getStarsForPortal(a_portalID, a_land);

        // Exactly three Stars are read here, filled in order up to the earned count.
        for (int jj = 0; jj < 3; jj++)
        {
            if (stars > jj)
            {
                Stars[jj].GetComponent<RawImage>().texture = TextureStarOn;
            }
            else
            {
                Stars[jj].GetComponent<RawImage>().texture = TextureStarOff;
            }
        }

        Segment.SetActive(false);
    }
}
