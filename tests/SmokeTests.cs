using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void SampleSessionBuysAndSaves()
    {
        Host.LoadScene(LoadingManager.LevelLoading);
        WaitForLevel(LoadingManager.LevelMenu);
        string output = Run("frames 2", "click Start", "frames 20", "click Property Market", "click Go", "frames 20", "click Shop", "click Bedroom", "click Modern Bed", "click Accept");
        Assert.Contains("$19,200", output);
    }
}
