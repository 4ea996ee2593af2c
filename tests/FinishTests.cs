/*
 * Loads a race through RaceScene with optional pref setup, drives the player's car to the end and
 * checks the finish screen. Its TextMesh objects live under GUI Camera/SecondGUI/FinishBK. The
 * tests read places, stars, winnings, achievement flags and the results of the finish screen's
 * buttons from both that text and the prefs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The finish screen (finishGUI) after the player's last lap.
public class FinishTests
{
    /// <summary>
    /// The path is relative to FinishBK.
    /// </summary>
    static TextMesh Text(string path) { return GameObject.Find("GUI Camera/SecondGUI/FinishBK/" + path).GetComponent<TextMesh>(); }

    static gameController Finish(System.Action<PrefController> prefs = null)
    {
        var gc = RaceScene.Load(2, prefs);
        // Waits up to 150 frames for the race start before driving.
        Host.StepUntil(() => gc.start, 150);
        Assert.True(RaceScene.Drive(gc.currDriveScript.gameObject, () => gc.currDriveScript.finished));
        // One more frame lets the finish screen come up after the last lap.
        Host.Step();
        return gc;
    }

    [Fact]
    public void TheFinishScreenShowsThePlacesStarsAndWinnings()
    {
        var gc = Finish(p => p.SetInt("condivisioni_fb", 9));  // shared nine results before
        var rows = Enumerable.Range(1, 5).Select(i => Text("WindowLeft/" + i + "/name")).ToArray();
        var times = Enumerable.Range(1, 5).Select(i => Text("WindowLeft/" + i + "/time").text).ToArray();
        Assert.Equal("guest", rows[0].text);
        Assert.Equal(Color.yellow, rows[0].color);
        Assert.Equal(new[] { "cpu1", "cpu2", "cpu3", "cpu4" }, rows.Skip(1).Select(r => r.text).OrderBy(n => n));
        // Ordering by length and then by text treats shorter times as smaller, so 9 comes before
        // 10, and times of equal length compare character by character.
        Assert.Equal(times.OrderBy(t => t.Length).ThenBy(t => t), times);
        Assert.Equal("+525", Text("MoneyGain/GainText").text);   // first prize 500 and the coin

        // Time for the stars and the money count to finish.
        Host.Step(90);
        Assert.All(new[] { 1, 2, 3 }, i => Assert.Same(GameObject.Find("GUI Camera").GetComponent<finishGUI>().stellaPiena,
            GameObject.Find("GUI Camera/SecondGUI/FinishBK/Stelle/Stella" + i).GetComponent<SpriteRenderer>().sprite));
        // The player started with 1000 coins, plus the 525 won.
        Assert.Equal("1525", Text("TotMonete/TextMoney").text);
        var cam = GameObject.Find("Main Camera");                // the camera has moved to the finish view in front of the car
        var car = gc.currDriveScript.transform;
        // The camera sits 1.25 in front of the car and 0.5 above it.
        Assert.True(Vector3.Distance(car.position + car.forward * 1.25f + car.up * 0.5f, cam.transform.position) < 0.01f);
        Assert.Equal(0.01f, cam.camera.nearClipPlane);
        var pref = gc.prefScript;
        Assert.Equal(1525, pref.GetInt("my_money"));
        Assert.Equal(525, pref.GetInt("monete_guadagnate"));     // the race's earnings count for the money achievements
        Assert.Equal("30", pref.GetString("Coppe"));
        Assert.Equal(gc.currDriveScript.totalTime, pref.GetFloat("0000_race_Career_Record"));   // the track's first time is its record
        Assert.True(pref.GetBool("peace_and_love"));             // won without firing a shot
        Assert.Equal("Peace and Love", GameObject.Find("AchievementBox/AchievementText").guiText.text);

        RaceScene.Click("Facebook");
        Assert.Equal(1, GameObject.Find("GUI Camera").GetComponent<FacebookKA>().PostsShared);
        // The counter set up at 9 goes to 10 after one share.
        Assert.Equal(10, pref.GetInt("condivisioni_fb"));
        Assert.True(pref.GetBool("you_know_what"));
        RaceScene.Click("Facebook");                              // shared once only
        Assert.Equal(1, GameObject.Find("GUI Camera").GetComponent<FacebookKA>().PostsShared);
        RaceScene.Click("Everyplay");                             // the last lap's replay is shared: 200 coins
        // 1525 plus the 200 coins for the replay.
        Assert.Equal("1725", Text("TotMonete/TextMoney").text);
        Assert.Equal(1725, pref.GetInt("my_money"));

        RaceScene.Click("Next");                                  // the next track wants 5 stars
        // Three stars were earned and five are needed, hence two more.
        Assert.Equal("You need 2 more star(s) to unlock the next track!", GameObject.Find("GUI Camera/SecondGUI/WarningBK/WarningText").GetComponent<TextMesh>().text);
        RaceScene.Click("Ok");
        Assert.Null(GameObject.Find("GUI Camera/SecondGUI/WarningBK"));
        RaceScene.Click("Back");
        Host.Step(10);
        Assert.Equal("chooseTrack", Host.LoadRequests.Last());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DoubleWinningsPayTwiceAndABoughtTrackLoadsWithoutTheStars()
    {
        Finish(p => { p.SetBool("doublewinnings", true); p.SetString("Piste_Sbloccate", "11"); });
        // The gain text marks the doubling.
        Assert.Equal("+525 x2", Text("MoneyGain/GainText").text);
        Host.Step(60);
        // 1000 plus twice 525 gives 2050.
        Assert.Equal(2050, GameObject.Find("zGameControl").GetComponent<PrefController>().GetInt("my_money"));
        RaceScene.Click("Next");
        Host.Step(10);
        Assert.Equal("0001_race", Host.LoadRequests.Last());
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "0001_race", 400));
        var cpus = World.Get<gameController>("zGameControl").positions.Where(p => !p.mine);
        Assert.Equal(new[] { 30f, 30f, 30f, 30f }, cpus.Select(p => p.GetComponent<CarControl>().topSpeed));   // 35, less track 1's handicap of 5
    }
}
