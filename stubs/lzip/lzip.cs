// Stand-in for lzip, the native zip plugin: decompress_File extracts a zip archive into a folder with
// System.IO.Compression. Returns 1 on success, -1 when the archive can't be read, -2 when an entry can't be
// written. progress[0] goes from 0 to 100 (percent of the entries extracted), fileProgress[0] counts them.
#pragma warning disable CS8981 // the plugin's class name is lower case
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public static class lzip
{
    // buffer and password are not supported (the game passes null for both).
    public static int decompress_File(string zipArchive, string outPath, int[] progress, byte[] buffer,
        int[] fileProgress, string password)
    {
        ZipArchive archive;
        try { archive = ZipFile.OpenRead(zipArchive); }
        catch (Exception e)
        {
            Debug.Log("lzip: can't open " + zipArchive + ": " + e.Message);
            return -1;
        }

        using (archive)
        {
            string root = Path.GetFullPath(outPath);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) root += Path.DirectorySeparatorChar;
            int total = archive.Entries.Count, done = 0;
            if (progress != null) progress[0] = 0;
            if (fileProgress != null) fileProgress[0] = 0;
            try
            {
                foreach (var entry in archive.Entries)
                {
                    string path = Path.GetFullPath(Path.Combine(root, entry.FullName));
                    if (!path.StartsWith(root)) throw new IOException("entry outside the folder: " + entry.FullName);
                    if (entry.FullName.EndsWith("/")) Directory.CreateDirectory(path);
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        entry.ExtractToFile(path, true);
                    }
                    done++;
                    if (progress != null) progress[0] = done * 100 / total;
                    if (fileProgress != null) fileProgress[0] = done;
                }
            }
            catch (Exception e)
            {
                Debug.Log("lzip: can't extract " + zipArchive + ": " + e.Message);
                return -2;
            }
        }
        if (progress != null) progress[0] = 100;
        return 1;
    }
}
