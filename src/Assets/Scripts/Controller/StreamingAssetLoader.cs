/*
 * Loads game data files synchronously from disk: XML as text, PNG and JPEG as textures or sprites,
 * and MP3 as placeholder clips that carry only the file's name. Every loader passes a file name
 * with its extension to getFilePath, which looks in the persistent data folder and then in the
 * streaming assets folder. When no file is found, XML comes back empty and the other loaders
 * return null. A missing file asked for by a loader is logged and, when a RestartHandler instance
 * exists, brings up its popup. One lazily created instance is shared through Inst.
 */
using System.IO;
using UnityEngine;

// Files downloaded by updates come before the shipped ones; a_fromStreamingAssets reads the shipped ones only.
public class StreamingAssetLoader
{
    private static StreamingAssetLoader _inst;

    /// <summary>
    /// Created on the first call; the instance has no fields, so every caller gets the same
    /// lookups.
    /// </summary>
    public static StreamingAssetLoader Inst()
    {
        if (_inst == null)
        {
            _inst = new StreamingAssetLoader();
        }
        return _inst;
    }

    /// <summary>
    /// Returns string.Empty rather than null when no file is found, so a parser gets empty text;
    /// for example, "Items" reads "Items.xml".
    /// </summary>
    public string LoadXML_Sync(string a_path, bool a_fromStreamingAssets = false)
    {
        string file = getFilePath(a_path + ".xml", a_fromStreamingAssets, true);
        if (file == null)
        {
            return string.Empty;
        }
        return File.ReadAllText(file);
    }

    public Texture2D LoadPNG_Sync(string a_path, bool a_mipmap = false, bool a_fromStreamingAssets = false)
    {
        return loadTexture(a_path, ".png", a_mipmap, a_fromStreamingAssets);
    }

    public Texture2D LoadJpeg_Sync(string a_path, bool a_mipmap = false, bool a_fromStreamingAssets = false)
    {
        return loadTexture(a_path, ".jpg", a_mipmap, a_fromStreamingAssets);
    }

    /// <summary>
    /// The sprite covers the whole texture and takes its name, the file name without folder or
    /// extension: "items/gold" gives "gold".
    /// </summary>
    public Sprite LoadSprite_Sync(string a_path, Vector2 a_pivot, bool a_mipmap = false, bool a_fromStreamingAssets = false)
    {
        Texture2D texture = LoadPNG_Sync(a_path, a_mipmap, a_fromStreamingAssets);
        if (texture == null)
        {
            return null;
        }
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), a_pivot);
        sprite.name = texture.name;
        return sprite;
    }

    public AudioClip LoadAudio_Sync(string a_path, bool a_fromStreamingAssets = false)
    {
        string file = getFilePath(a_path + ".mp3", a_fromStreamingAssets, true);
        if (file == null)
        {
            return null;
        }
        // No audio is decoded here: the clip stands for the file by its name.
        return AudioClip.Create(Path.GetFileName(a_path), 1, 1, 44100, true);
    }

    /// <summary>
    /// Unlike the loaders, a_fileName must include its extension, and a missing file is neither
    /// logged nor brings up the restart popup.
    /// </summary>
    public bool doesFileExist(string a_fileName)
    {
        return getFilePath(a_fileName, false, false) != null;
    }

    private Texture2D loadTexture(string a_path, string a_extension, bool a_mipmap, bool a_fromStreamingAssets)
    {
        string file = getFilePath(a_path + a_extension, a_fromStreamingAssets, true);
        if (file == null)
        {
            return null;
        }
        // The 2x2 size is only a starting point: LoadImage replaces the texture's size and pixels
        // with the decoded image.
        Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, a_mipmap);
        texture.LoadImage(File.ReadAllBytes(file));
        texture.name = Path.GetFileName(a_path);
        return texture;
    }

    // The full path of the file to read, or null when there is none.
    private string getFilePath(string a_fileName, bool a_fromStreamingAssets, bool a_logMissing)
    {
        if (!a_fromStreamingAssets)
        {
            string downloaded = Path.Combine(Application.persistentDataPath, a_fileName);
            if (File.Exists(downloaded))
            {
                return downloaded;
            }
        }

        string shipped = Path.Combine(Application.streamingAssetsPath, a_fileName);
        if (File.Exists(shipped))
        {
            return shipped;
        }

        if (a_logMissing)
        {
            Debug.LogWarning("Missing file: " + a_fileName);
            // Data the game needs is gone: the restart popup has the next start download the updates again.
            if (RestartHandler.Inst != null)
            {
                RestartHandler.Inst.Show();
            }
        }
        return null;
    }
}
