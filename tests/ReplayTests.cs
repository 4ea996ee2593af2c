using System.Linq;
using UnityEngine;
using Xunit;

// The replay of the last lap (VideoRecording on GUI Camera), shared from the finish screen.
public class ReplayTests
{
    [Fact]
    public void TheLastLapIsRecordedAndItsUploadPaysOnceAndCounts()
    {
        var gc = RaceScene.Load(2, p => p.SetInt("condivisioni_replay", 9));   // shared nine replays before
        var video = World.Get<VideoRecording>("GUI Camera");
        Assert.True(video.ready);
        Host.StepUntil(() => gc.start, 150);
        var me = gc.currDriveScript;
        Assert.True(RaceScene.Drive(me.gameObject, () => me.lap >= 0));
        Assert.False(Everyplay.IsRecording());
        Assert.True(RaceScene.Drive(me.gameObject, () => me.lap >= 1));        // the last lap
        Assert.True(Everyplay.IsRecording());
        Assert.True(RaceScene.Drive(me.gameObject, () => me.finished));
        Assert.False(Everyplay.IsRecording());
        Host.Step(90);
        var pref = gc.prefScript;
        int money = pref.GetInt("my_money");

        RaceScene.Click("Everyplay");
        Assert.Equal(new object[] { "cpu0", "525", "1" }, new[] { "name", "money", "position" }.Select(k => Everyplay.Metadata[k]));
        Assert.Equal(money + 200, pref.GetInt("my_money"));
        Assert.Equal(10, pref.GetInt("condivisioni_replay"));
        Assert.True(pref.GetBool("rolling_and_action"));
        RaceScene.Click("Everyplay");                                           // the button is off now
        video.VideoShow("cpu0", "525", "1");                                    // and a second upload pays nothing
        Assert.Equal(money + 200, pref.GetInt("my_money"));
        Assert.Equal(10, pref.GetInt("condivisioni_replay"));
        Assert.Empty(Host.Errors);
    }
}
