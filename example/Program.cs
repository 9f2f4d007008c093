// The start: does the host's part (settings, scenes, frame loop) and reads typed commands from standard input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Sets up the host, loads the first scene, then runs one command per input line until quit or
    /// the end of input.
    /// </summary>
    public static void Main(string[] args)
    {
        // en-US keeps currency and number formats the same whatever the machine's own culture is.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
        string data = Environment.GetEnvironmentVariable("HOUSEGAME_DATA");
        // Uses HOUSEGAME_DATA if it is set, else ".housegame" in the user's home folder.
        Host.DataFolder = string.IsNullOrEmpty(data) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".housegame") : data;
        string expansion = Environment.GetEnvironmentVariable("HOUSEGAME_EXPANSION");
        if (!string.IsNullOrEmpty(expansion)) GooglePlayDownloader.ExpansionFolder = expansion;
        // The centre of a 1280 x 720 screen, the size the scene canvases use.
        Host.MousePosition = new Vector3(640, 360, 0);
        Commands.Out = Console.Out;

        Scenes.Register();
        Host.LoadScene(args.Length > 0 ? args[0] : LoadingManager.LevelLoading);
        // One frame runs so that start-up output appears before any input is read.
        Commands.Run("frames 1");
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // "quit" ends the loop without running a frame. Blank lines and lines starting with #
            // are skipped, and every other line is echoed after "> ".
            if (line.Trim() == "quit") break;
            if (line.Trim() == "" || line.TrimStart().StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            Commands.Run(line);
        }
    }
}
