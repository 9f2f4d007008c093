using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: its own data folder, the engine and the game's statics reset, the example's scenes registered.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A fresh folder per test, so saves, signups and icons from one test are never seen by
    /// another.
    /// </summary>
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "housegame-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Tests run one at a time (assembly attribute above), since they share the engine and the
    /// game's statics.
    /// </summary>
    protected GameTest()
    {
        // Fixed culture so money reads as "$20,000" and C0 formatting matches the asserted text.
        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
        Host.Reset();
        Host.DataFolder = Data;
        Scenes.Register();
        GooglePlayDownloader.ExpansionFolder = null;
        // Every private static of LoadingManager goes back to its default (0, false or null), so
        // no loading state carries over.
        foreach (FieldInfo f in typeof(LoadingManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
        {
            f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        }
        typeof(Furniture).GetField("_selected", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Furniture.configuringFurniture = false;
        Menu.StartHalfway = false;
        Menu.Profit = 0;
        HouseConfiguration.SetMyFirstHomeMode = false;
        HouseConfiguration.SetStaticChallengeConfiguration = false;
        HouseConfiguration.StaticChallengeConfiguration = null;
        CharacterLibrary.CurrentEvent = null;
        DataManager.RefreshAllData();
    }

    // typed commands, as the player gives them; returns all they printed
    protected static string Run(params string[] lines)
    {
        StringBuilder output = new StringBuilder();
        foreach (string line in lines)
        {
            output.Append(Commands.Run(line));
        }
        // Any command that prints "Error:" fails the test.
        Assert.DoesNotContain("Error:", output.ToString());
        return output.ToString();
    }

    // loads a scene as the engine does and lets it settle (the first half second counts clicks as double clicks)
    protected static void Open(string scene)
    {
        Host.LoadScene(scene);
        Run("frames 20");
    }

    // runs frames until the level is loaded (the expansion download takes a few frames)
    protected static void WaitForLevel(string level)
    {
        for (int i = 0; i < 100 && Application.loadedLevelName != level; i++)
        {
            Run("frames 1");
        }
        Assert.Equal(level, Application.loadedLevelName);
    }

    public void Dispose()
    {
        try
        {
            // IOException covers a folder already gone or a file still held open; neither should
            // fail the test.
            Directory.Delete(Data, true);
        }
        catch (IOException)
        {
        }
    }
}
