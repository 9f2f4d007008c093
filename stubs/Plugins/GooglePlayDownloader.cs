// Stand-in for the Google Play expansion-file (OBB) downloader plug-in: the expansion folder is a local folder
// (a setting, by default under the data folder) and the store's download places a blank expansion file there.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public static class GooglePlayDownloader
{
    public const string MainFileName = "main.1.com.gamestudio.house.obb";
    private const int DownloadMilliseconds = 300;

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
        return File.Exists(path) ? path : null;
    }

    // the store downloads in the background: the file is there a moment later
    public static void FetchOBB()
    {
        string folder = GetExpansionFilePath();
        if (folder == null)
        {
            return;
        }
        string path = Path.Combine(folder, MainFileName);
        Debug.Log("Downloading expansion file " + path);
        Task.Run(() =>
        {
            Thread.Sleep(DownloadMilliseconds);
            File.WriteAllBytes(path, new byte[0]);
        });
    }
}
