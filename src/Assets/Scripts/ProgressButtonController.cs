/*
 * Initialises the ProgressController, then shows its TotalProgress as a whole percentage label and
 * a fill bar.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgressButtonController : MonoBehaviour
{
    public ProgressController ProgressController;
    public TextMeshProUGUI ProgressLabel;
    public Image ProgressImage;

    public void Init()
    {
        ProgressController.Init();
        // TotalProgress is treated as a fraction: 0.456 becomes 45.6, which "F0" rounds to "46".
        ProgressLabel.text = (ProgressController.TotalProgress * 100).ToString("F0");
        ProgressImage.fillAmount = ProgressController.TotalProgress;
    }
}
