using System.Linq;
using UnityEngine;
using Xunit;

// Job 21: the single-player race (gameController, the car scripts, the HUD on GUI Camera).
public class RaceTests
{
    static GameObject Player(gameController gc) { return gc.currDriveScript.gameObject; }

    [Fact]
    public void ARaceRunsFromTheTrafficLightsRoundTheWaypoints()
    {
        var gc = RaceScene.Load();
        var player = Player(gc);
        var lights = GameObject.Find("TrafficLights");
        Vector3 grid = gc.positions[0].transform.position;
        Host.Step(45);                                   // 1.5 s: lights on, cars held on the grid
        Assert.True(lights.renderer.enabled);
        Assert.Equal(new Vector2(.5f, .5f), lights.renderer.material.GetTextureOffset("_MainTex"));
        Assert.Equal(grid, gc.positions[0].transform.position);
        Assert.Null(GameObject.Find("PauseGUI"));
        Assert.True(Host.StepUntil(() => gc.start, 120));
        Assert.False(lights.activeSelf);
        Assert.NotNull(GameObject.Find("PauseGUI"));
        var cam = Camera.main.transform;
        Assert.Equal(player.transform.position + new Vector3(-4, 6, -4), cam.position);   // the camera has moved back to its play place

        float fastest = 0;
        Assert.True(RaceScene.Drive(player, () =>
        {
            fastest = Mathf.Max(fastest, player.rigidbody.velocity.magnitude);
            return gc.currDriveScript.lap >= 1;
        }));
        Assert.Equal(25, gc.monetePG);                    // the coin on the grid
        Assert.True(fastest > gc.currCarControl.topSpeed / 3.44f + 3);   // the sprint pad pushed past top speed
        Assert.True(gc.currDriveScript.lapTime[0] > 10);
        Assert.Equal(gc.currDriveScript.lapTime[0], gc.currDriveScript.bestLap);
        Assert.Equal(player.transform.position + new Vector3(-4, 6, -4), cam.position);

        Assert.True(Host.StepUntil(() => gc.positions.All(p => p.lap >= 1), 1500, 1f / 15));   // the computer cars lap too
        Assert.All(gc.positions, p => Assert.True(p.bestLap > 10));
        Host.Step(8, 1f / 15);
        for (int i = 0; i < 5; i++) Assert.Equal(i + 1, gc.positions[i].position);
        for (int i = 1; i < 5; i++) Assert.True(gc.positions[i - 1].lap >= gc.positions[i].lap);
        Assert.Empty(Host.Errors);
    }
}
