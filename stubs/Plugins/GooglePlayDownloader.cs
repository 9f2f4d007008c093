// Stand-in for the Google Play expansion-file (OBB) downloader plug-in: the expansion folder is a local folder
// (a setting, by default under the data folder) and the store's download places a blank expansion file there a few frames later.
using System;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    public const string MainFileName = "main.1.com.gamestudio.house.obb";
    private const int DownloadChecks = 10;
    private static int _checksLeft;

    // null: <Host.DataFolder>/expansion
    public static string ExpansionFolder;

    // the expansion folder, or null when that storage can't be used
    public static string GetExpansionFilePath()
    {
        try
        {
            string folder = ExpansionFolder ?? Path.Combine(Host.DataFolder, "expansion");
            Directory.CreateDirectory(folder);
            return folder;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Expansion storage unavailable: " + e.Message);
            return null;
        }
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null)
        {
            return null;
        }
        string path = Path.Combine(expansionFilePath, MainFileName);
        // Unlike the plug-in, which only checks for the file, the tenth call after FetchOBB writes
        // it empty.
        if (_checksLeft > 0 && --_checksLeft == 0)
        {
            File.WriteAllBytes(path, new byte[0]);
            Debug.Log("Downloaded expansion file " + path);
        }
        return File.Exists(path) ? path : null;
    }

    // the store's download: the file is placed after a few checks (the loading screen checks once a frame)
    public static void FetchOBB()
    {
        string folder = GetExpansionFilePath();
        if (folder == null)
        {
            return;
        }
        Debug.Log("Downloading expansion file into " + folder);
        _checksLeft = DownloadChecks;
    }
}
