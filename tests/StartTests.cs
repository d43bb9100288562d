/*
 * Checks game startup with two facts: a default boot must write a save in the galaxy folder, leave
 * Continue off, use en-gb and open the curtain animator; a continuable save in a fresh folder must
 * turn Continue on and resume its scene and money.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void J01_FirstStartWritesAFreshSaveAndLeavesContinueDisabled()
    {
        Game.Boot();
        Assert.True(File.Exists(Path.Combine(Game.SaveDir, "galaxy", "savedata.sav")));
        Assert.False(Game.ContinueAtBoot);
        Assert.NotNull(UISystem.instance);
        Assert.Equal("en-gb", Game.LanguageAtBoot);
        var curtain = (Animator)SceneTransitioner.Instance.Get("lCurtain");
        // Polls until the curtain's Open flag turns true, failing once the limit of 10 passed to
        // RunUntil runs out.
        Assert.True(Host.RunUntil(() => curtain.GetBool("Open"), 10));
    }

    [Fact]
    public void J01_AContinuableSaveEnablesContinue()
    {
        // A GUID-named folder keeps each run's save apart from every other run.
        var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "galaxy"));
        var save = new SaveData
        {
            CanContinue = true, fame = new float[8], money = 500, sceneName = "Act1.1",
            historicalPaintings = new SerializedHistoricalPainting[0], scenePaintings = new SerializedPainting[0],
            easelPainting = new SerializedEaselPainting(), Hints = new SingleFireNotification[0],
        };
        using (var f = File.Create(Path.Combine(dir, "galaxy", "savedata.sav"))) new BinaryFormatter().Serialize(f, save);
        var output = Game.RunExample(dir);
        Assert.Contains("Save in Galaxy storage: found", output);
        Assert.Contains("Continue enabled: True", output);
        // Carriage returns are stripped so the expected lines match whichever line endings the
        // output uses.
        Assert.Contains("Pressing: Continue\nScene: Act1.1\nMoney: 500\n", output.Replace("\r", ""));
        // The balance is derived, not fixed: if the act's expenses summed to 200, the text must
        // read 300.
        Assert.Contains("Money after the 21:00 bills: " + (500 - GameScenes.ActExpenses().Sum(e => e.amount)), output);
        Assert.DoesNotContain("NullReferenceException", output); // authoring validates components once their fields are set
    }
}
