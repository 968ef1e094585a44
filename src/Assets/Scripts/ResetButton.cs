/*
 * Clears all storage, reinitialises GameController as a first run, and reloads the map scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ResetButton : MonoBehaviour 
{

	public void onClick()
	{
        Storage.ClearAll();
        GameController.firstRun = true;
        GameController.Init();
        SceneManager.LoadScene("map");
    }	
	
}
