/*
 * Downloads numbered update archives and unpacks them into persistent data, then loads the map
 * scene. Start reads the stored version and sends HEAD requests for the next numbered files until
 * one reports no size; this gives the update count and the total bytes. StartDownload sets
 * _downloadNext, and Update then starts one Download coroutine at a time. Each successful unzip
 * stores the new version and sets _downloadNext again, until the index reaches the count. A
 * failure shows a retry state, and the next StartDownload re-runs Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UpdateHandler : MonoBehaviour
{
	private string updateFileName = "update_";
	private string updateFileExtension = ".zip";
	private string updateFileRandomizer = "";

	public GameObject NextButtonGO;
	public GameObject CancelButtonGO;
	public Image ProgressBar;
	public TextMeshProUGUI Text;
	public TextMeshProUGUI ProgressLabel;
	public TextMeshProUGUI NextButton;
	public CancelHandler CancelHandler;

	[Header("Don't change anything below")]
	//  ***********************
	private string gameName;
	private long bytesToDownload = 0;
	private int _updatesToDownload = 0;
	public int updateVersion = 0;
	private bool _downloading = false;
	private bool _downloadNext = false;
	private int _downloadingIndex = 0;
	private Color _textColour;
	private bool _retry = false;
	private int[] _progress=new int[1];


	void Start ()
	{
		CancelHandler.gameObject.SetActive(false);

		// The beta flag switches to '_'-prefixed archive names and adds a random query string to
		// each request; the flag is cleared after one use.
		if (PlayerPrefsX.GetBool("downloadBeta"))
		{
			updateFileName = "_" + updateFileName;
			updateFileRandomizer = "?test" + UnityEngine.Random.value;
			PlayerPrefsX.SetBool("downloadBeta", false);
		}

		_textColour = Text.color;
		gameName = getGameName();
		Init();
		// If no updates were found and data is already installed, this screen is skipped.
		if (_updatesToDownload == 0 && updateVersion != 0)
		{
			GotoMap();
			return;
		}

		gameObject.SetActive(true);
	}

	private void Init()
	{
		updateVersion = PlayerPrefs.GetInt("updateVersion", 0);
		
		// Corrupt data resets the version to 0, so probing and downloading start again at file 1.
		if (PlayerPrefsX.GetBool("corrupt_data"))
		{
			updateVersion = 0;
		}
		
		bytesToDownload = 0;
		_updatesToDownload = 0;
		_downloadingIndex = 0;
		
		bytesToDownload = totalBytesToDownload(updateVersion);
       
		// Converts bytes to decimal megabytes: 25,300,000 bytes shows as 25.3 MB.
		float size = bytesToDownload/ 1000000f;
		ProgressLabel.text =_updatesToDownload + " updates - Total size " + size.ToString("#.0") + " MB";
		ProgressBar.fillAmount = 0;
		Debug.Log(bytesToDownload);
		if (updateVersion == 0)
		{
			Text.text = Translations.translate("update_first");
			Text.color = _textColour;
		}
		else
		{
			Text.text = Translations.translate("update_next");
			Text.color = _textColour;
		}

		// Version 0 with no files found means there is nothing to install, so the button becomes
		// retry.
		if (updateVersion == 0 && _updatesToDownload==0)
		{
			NextButton.text = Translations.translate("update_button_retry");
			_retry = true;
		}
		else
		{
			NextButton.text = Translations.translate("update_button_update");
			_retry = false;
		}
	}

	public void StartDownload()
	{
		if (_retry)
		{
			_retry = false;
			Init();
			return;
		}

		if (!_downloading)
		{
			_downloading = true;
			_downloadNext = true;
			showButtons(false);
		}
	}

	public void Cancel()
	{
		if (!_downloading)
		{
			CancelHandler.Show(this);
		}
	}

	/// <summary>
	/// Probes upward from a_updateVersion+1 while each file reports a positive size. It depends on
	/// Init zeroing _updatesToDownload first. For example, from version 3 with files 4 and 5
	/// present, it probes 4, 5 and 6, leaves the count at 2 and returns the sizes of 4 and 5.
	/// </summary>
	private long totalBytesToDownload(int a_updateVersion)
	{
		long bytes = 0;
		long downloadBytes=0;
		
		do
		{
			_updatesToDownload++;
			a_updateVersion++;
			downloadBytes = fileSizeInBytes(updateFileName + a_updateVersion + updateFileExtension + updateFileRandomizer);
			bytes += downloadBytes;
		} while (downloadBytes > 0);
		_updatesToDownload--; //last is a fail
		
		return bytes;
	}

	private string getGameName()
	{
        string name=Application.identifier;
        name = name.ToLower();
        string[] names = name.Split('.');
        // Uses the sixth dot-separated part of the lowercased bundle identifier as the game's
        // folder in URLs.
        name = names[5];
        return name;
	}

	void Update()
	{
		if (_downloading)
		{
			// Download writes this same _progress array, and it is also passed to the unzip call.
			ProgressBar.fillAmount = _progress[0] / 100f;
		}

		if (_downloadNext)
		{
			if (_updatesToDownload == _downloadingIndex)
			{
				Debug.Log("ready " + _progress[0]);
				PlayerPrefsX.SetBool("corrupt_data", false);
				Translations.importSetTranslations();
				_downloadNext = false;

				GotoMap();
			}
			else
			{
				_downloadNext = false;
				_downloadingIndex++;
				// updateVersion is advanced before downloading so that Unzip can store it;
				// showError steps it back on failure.
				updateVersion++;
				StartCoroutine(Download(updateFileName + updateVersion + updateFileExtension));
			}
		}
	}

	public void GotoMap()
	{
		SceneManager.LoadScene("map");
	}

	private long fileSizeInBytes(string a_filename)
	{
		var url = GetFullURI(a_filename);
		long result = 0;
		HttpWebResponse response = null;
		var request = (HttpWebRequest)WebRequest.Create(url);
		// HEAD fetches headers only. A WebException leaves the size at 0, which ends the probe
		// loop.
		request.Method = "HEAD";
		try
		{
			response = (HttpWebResponse)request.GetResponse();
		}
		catch (WebException)
		{
		}
		finally
		{
			if (response != null)
			{
				result = response.ContentLength;
				response.Close();
			}
		}

		return result;
	}

	private IEnumerator Download(string a_fileName)
	{
		_progress[0] = 0;
		string zipFile = Application.persistentDataPath + "/" + a_fileName;
		// The randomizer is appended to the request URL but not to the local zip name.
		string URI = GetFullURI(a_fileName + updateFileRandomizer);
		WWW www = new WWW(URI);
		while (!www.isDone)
		{
			_progress[0] = (int)(www.progress * 100f);
			setDownloadProgressLabel();
			yield return null;
		}

		if (string.IsNullOrEmpty(www.error))
		{
			File.WriteAllBytes(zipFile, www.bytes);
			www.Dispose();
			_progress[0] = 100;
			setDownloadProgressLabel();
			bool success = Unzip(zipFile);

			string eventName = "update";
			var eventData = new Dictionary<string, object>();
			eventData.Add("success", success);
			eventData.Add("file", a_fileName);
			Track.Event(eventName, eventData);

			// The zip is deleted in both outcomes; only a successful unzip continues the chain.
			File.Delete(zipFile);
			if (success)
				_downloadNext = true;
			else
				showError("update_error_unzipping");
		}
		else
		{
			Debug.Log(www.error);
			string eventName = "update";
			var eventData = new Dictionary<string, object>();
			eventData.Add("success", false);
			eventData.Add("file", a_fileName);
			eventData.Add("error", www.error);
			Track.Event(eventName, eventData);
			showError("update_error_text");
			www.Dispose();
		}
	}

	private void showError(string a_errorText)
	{
		NextButton.text = Translations.translate("update_button_retry");
		ProgressLabel.text = Translations.translate("update_error_msg");
		Text.text = Translations.translate(a_errorText);
		Text.color = Color.red;
		_downloading = false;
		// Undoes the version step taken in Update, so a retry targets the same file.
		updateVersion--;
		showButtons(true);
		_retry = true;
	}

	private void showButtons(bool a_show)
	{
		NextButtonGO.SetActive(a_show);
		CancelButtonGO.SetActive(a_show);
	}

	private void setDownloadProgressLabel()
	{
		ProgressLabel.text = "Downloading update " + _downloadingIndex + "/" + _updatesToDownload + " - " + _progress[0] + "%";
	}

	private bool Unzip(string a_fileName)
	{
		int[] fileProgress = new int[1];
		// Only a result of 1 counts as success. The version is persisted only then, so an update
		// that did not finish unpacking is fetched again next time.
		int result = lzip.decompress_File(a_fileName, Application.persistentDataPath + "/", _progress, null, fileProgress, null);
		if (result == 1)
		{
			PlayerPrefs.SetInt("updateVersion", updateVersion);
			return true;
		}
		return false;
	}

	private string GetFullURI(string fileName)
	{
		return "http://cdn.gamestudio.example/uhog/" + gameName + "/" + fileName;
	}
	
}
