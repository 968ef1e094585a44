/*
 * A confirmation popup for leaving the update screen. Its text depends on whether any update is
 * installed, and skipping to the map is offered only when updateVersion is not 0.
 */
using TMPro;
using UnityEngine;

public class CancelHandler : MonoBehaviour
{

    public TextMeshProUGUI Text;
    public GameObject SkìpButton;

    private UpdateHandler _UpdateHandler;

    public void Show(UpdateHandler a_UpdateHandler)
    {
        _UpdateHandler = a_UpdateHandler;
        gameObject.SetActive(true);

        if (_UpdateHandler.updateVersion == 0)
        {
            Text.text = Translations.translate("update_first_cancel");
            SkìpButton.SetActive(false);
        }
        else
        {
            Text.text = Translations.translate("update_next_cancel");
            SkìpButton.SetActive(true);
        }
    }

    public void SkipUpdate()
    {
        _UpdateHandler.GotoMap();
    }

    public void Close()
    {
        // Closing is left to a PopupEffect component; without one, nothing happens.
        PopupEffect pe=GetComponent<PopupEffect>();
        if(pe!=null)
            pe.disable();
    }
}
