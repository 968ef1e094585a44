/*
 * Error popup that saves a corrupt_data flag when shown and quits the application when the player
 * confirms.
 */
using UnityEngine;

public class RestartHandler : MonoBehaviour
{
    public static RestartHandler Inst;

    internal void Init()
    {
        Inst = this;
    }

    public void Show()
    {

        PlayerPrefsX.SetBool("corrupt_data", true);

        gameObject.SetActive(true);
    }

    public void onRestart()
    {
        GetComponent<PopupEffect>().disable();
        Destroy(gameObject);
        Application.Quit();
    }

}
