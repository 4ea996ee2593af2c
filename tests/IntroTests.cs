/*
 * Runs the start scene through StartScene.Run with a per-frame callback that records the logo's
 * highest and last alpha and the first label drawn. The asserts need the logo to reach full alpha
 * and end faded out, the movie and the camera sound to have played, and the label to be one of the
 * translated tips t0 to t14.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The intro of the first scene, as the example runs it.
public class IntroTests
{
    [Fact]
    public void LogosFadeInAndOutThenTheMoviePlaysAndTheLoadingScreenAsksForTheGarage()
    {
        World.Fresh();
        StartScene.Register();
        float logoMax = 0f, logoLast = 1f;
        string tip = null;
        AudioSource cameraAudio = null;
        LanguageController lang = null;
        bool done = StartScene.Run(f =>
        {
            if (f == 0) { cameraAudio = Camera.main.audio; lang = World.Get<LanguageController>("zGameControl"); }
            // The value is 0 when no logo is drawn that frame, so a logo that has gone counts as
            // faded out.
            var logo = GUI.Controls.Where(c => c.image != null && c.image.name == "logo").Select(c => c.color.a).DefaultIfEmpty(0f).Max();
            logoMax = Mathf.Max(logoMax, logo);
            logoLast = logo;
            // ?? keeps the first label ever seen, not the latest.
            tip = tip ?? GUI.Controls.Where(c => c.kind == "Label").Select(c => c.text).FirstOrDefault();
        });

        Assert.True(done);
        Assert.True(logoMax > 0.99f);
        Assert.True(logoLast <= 0f);
        Assert.Equal(new[] { "video.mp4" }, Handheld.Movies);
        Assert.Equal("yeah", cameraAudio.Played.Single().name);
        Assert.Contains(tip, Enumerable.Range(0, 15).Select(i => lang.Translate("t" + i)));
    }
}
