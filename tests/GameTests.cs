/*
 * Drives the Game from Game.cs through the stub engine and checks what a player or Program would
 * see. Most tests build one level with Start, step frames with Play, set temperatures directly and
 * read back volumes, labels and colours. One test loads levels.json and plays the whole run. Test
 * parallelization is turned off because Engine keeps the scene in static state that every new Game
 * wipes with Engine.Begin, so two tests running at once would destroy each other's objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using ThermoPuzzle;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    // One level: the air's temperature, then each water's current and goal; the first water stands by the fire.
    private static Game Start(float air, params float[] waters)
    {
        // The values after the air come in pairs, e.g. Start(20, 30, 25) makes one water at 30
        // aiming for 25. Each pair's x is i * 5 + 1, so waters sit at x = 1, 11 and so on.
        var level = new GameManager.Level { AirTemperature = air, Objectives = new List<GameManager.LevelObjective>() };
        for (var i = 0; i < waters.Length; i += 2)
        {
            level.Objectives.Add(new GameManager.LevelObjective { Current = waters[i], Target = waters[i + 1], Position = new Vector3(i * 5 + 1, 0, 0) });
        }
        var game = new Game(new List<GameManager.Level> { level });
        // One frame ends the engine's loading mode, so every component has woken and started
        // before the test looks.
        game.Play(Game.FrameTime);
        return game;
    }

    [Fact]
    public void LevelsLoadCompleteAndAdvanceUntilTheLast()
    {
        var errors = new StringWriter();
        // Engine.Send and Engine.Run write caught exceptions to standard error, so the empty-text
        // check at the end shows no component threw.
        Console.SetError(errors);
        var game = new Game(Game.Load(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "levels.json"))));
        game.Play(Game.FrameTime);
        var waters = game.Waters;
        Assert.Equal(new Vector3(1, 0, 1), waters[0].transform.position);
        Assert.Equal((20f, 35f, 20f), (waters[0].Temperature, waters[0].TargetTemperature, game.Manager.Air.Temperature));
        Assert.Single(waters[0].Contacts);
        game.ToggleFire();
        game.Manager.Ice.SetActive(true);
        // Setting the first water straight to its goal of 35 completes the level within one frame:
        // a banner appears and fire and ice are switched off.
        waters[0].Temperature = 35;
        game.Play(Game.FrameTime);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SelfDestruct>());
        Assert.False(game.Manager.Fire.activeSelf || game.Manager.Ice.activeSelf);
        // After 3.5 s the finished level's waters are gone, and three more seconds bring the
        // second level, with air near 10.
        game.Play(3.5f);
        Assert.Empty(game.Waters);
        game.Play(3);
        waters = game.Waters;
        Assert.Equal(1, game.Manager.CurrentLevel);
        Assert.Equal(10, game.Manager.Air.Temperature, 1);
        Assert.Contains(waters[1].Contacts, contact => contact.Volumes.Contains(waters[0]));
        // Meeting every goal of the last level keeps CurrentLevel at 1 and leaves no waters
        // behind.
        foreach (var water in waters) water.Temperature = water.TargetTemperature;
        game.Play(7);
        Assert.Equal(1, game.Manager.CurrentLevel);
        Assert.Empty(game.Waters);
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void VolumesTradeHeatWhileTheGameRuns()
    {
        var game = Start(20, 30, 25);
        var water = game.Waters[0];
        // After one frame the 30 °C water in 20 °C air has cooled only a little.
        Assert.InRange(water.Temperature, 29, 29.99f);
        game.Play(8);
        var final = water.Temperature;
        // Another second changes nothing, so the exchange has come to a standstill within 8 s.
        game.Play(1);
        Assert.Equal(final, water.Temperature);

        var a = new GameObject("a").AddComponent<Volume>();
        var b = new GameObject("b").AddComponent<Volume>();
        (a.Temperature, a.Amount, a.Conductivity, b.Temperature, b.Amount) = (10, 2, 0.5f, 30, 4);
        a.TransferHeat(b, 2, 1);
        Assert.Equal((20f, 25f), (a.Temperature, b.Temperature));
        a.TransferHeat(b, 2, 1, Volume.TransferDirection.To);
        Assert.Equal((20f, 23.75f), (a.Temperature, b.Temperature));
        a.TransferHeat(b, 2, 1, Volume.TransferDirection.Back);
        Assert.Equal((21.875f, 23.75f), (a.Temperature, b.Temperature));
    }

    [Fact]
    public void SearchAirLinksToTheAirOnlyWhileItExistsAndDestroyedVolumesAreUnlinked()
    {
        var game = Start(20, 20, 25, 20, 25);
        var contact = Assert.Single(game.Waters[0].Contacts);
        // The water's only contact joins it to the air, with area 0.1.
        Assert.Equal((game.Manager.Air, 0.1f), (contact.Volumes[1], contact.Area));
        // Destroy waits for the end of the next frame. After it, the air keeps a single contact,
        // and that contact belongs to the remaining water.
        UnityEngine.Object.Destroy(game.Waters[0].gameObject);
        game.Play(Game.FrameTime);
        Assert.Equal(game.Waters[0], Assert.Single(game.Manager.Air.Contacts).Volumes[0]);

        game = new Game(new List<GameManager.Level> { new GameManager.Level { Objectives = new List<GameManager.LevelObjective> { new GameManager.LevelObjective() } } });
        // The rename comes before the first frame wakes anything, and the water then gets no
        // contact at all.
        game.Manager.Air.name = "Sky";
        game.Play(Game.FrameTime);
        Assert.Empty(game.Waters[0].Contacts);
    }

    [Fact]
    public void IceLinksOnceToTheWaterItFallsIn()
    {
        var game = Start(20, 20, 25, 20, 25);
        var waters = game.Waters;
        // Dropping twice still gives one contact, listing the cube first and the water second, and
        // the water holds the same contact.
        game.DropIce(1);
        game.DropIce(1);
        var contact = Assert.Single(game.Cube.Contacts);
        Assert.Equal(new[] { game.Cube, waters[0] }, contact.Volumes);
        Assert.Contains(contact, waters[0].Contacts);
        // A water hitting another water adds nothing. Once the second water does collide, the cube
        // still keeps its single contact when it touches it.
        waters[1].gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = waters[0].gameObject });
        Assert.Single(waters[1].Contacts);
        waters[1].Collides = true;
        game.Cube.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = waters[1].gameObject });
        Assert.Single(game.Cube.Contacts);
    }

    [Fact]
    public void EffectsShowOnlyWithinTheirRange()
    {
        // 90 °C lies in the steam range of 80 to 1000, so steam shows after the first frame, and
        // at 20 °C it hides.
        var game = Start(20, 90, 50);
        var steam = game.Waters[0].Effects[0].GameObject;
        Assert.True(steam.activeSelf);
        game.Waters[0].Temperature = 20;
        game.Play(Game.FrameTime);
        Assert.False(steam.activeSelf);
    }

    [Fact]
    public void FireHeatsScoringVolumesWithinItsDistanceOnTheGround()
    {
        var game = Start(20, 20, 50, 20, 50);
        var waters = game.Waters;
        // Lifted to y = 40, the first water still warms. The second, at x = 11, stays at 20, and
        // the active cube keeps -40.
        waters[0].transform.position = new Vector3(1, 40, 2);
        game.Manager.Ice.SetActive(true);
        game.ToggleFire();
        game.Play(1);
        Assert.InRange(waters[0].Temperature, 25, 30);
        Assert.InRange(waters[1].Temperature, 20, 20.01f);
        Assert.Equal(-40, game.Cube.Temperature);
    }

    [Fact]
    public void PointsScoreClosenessAndRefreshTheLabelEverySecond()
    {
        // The goals are 25 and 20.25. Setting the first water to 24.5 gives 13 points and
        // completion at once, yet the label keeps its old text until the next once-a-second
        // refresh.
        var game = Start(20, 20, 25, 20, 20.25f);
        var points = game.Manager.Points;
        var label = points.GetComponent<TextMeshProUGUI>();
        Assert.Equal((0, false, null), (points.CurrentPoints, points.Completed, label.text));
        game.Play(1);
        Assert.Equal("0<alpha=#cc><size=-20> Points", label.text);
        game.Waters[0].Temperature = 24.5f;
        Assert.Equal((13, true), (points.CurrentPoints, points.Completed));
        game.Play(Game.FrameTime);
        Assert.Equal("0<alpha=#cc><size=-20> Points", label.text);
        game.Play(1);
        Assert.NotEqual("0<alpha=#cc><size=-20> Points", label.text);
    }

    [Fact]
    public void IceMeltsShrinksAndIsGoneAtTheVanishTemperature()
    {
        var game = Start(20, 20, 25);
        game.Manager.Ice.SetActive(true);
        game.Play(Game.FrameTime);
        // At -160 the cube's Amount becomes 8 and its scale 2 on each axis, and at 0 the cube is
        // destroyed.
        game.Cube.Temperature = -160;
        game.Play(Game.FrameTime);
        Assert.Equal(8, game.Cube.Amount);
        Assert.True(game.Cube.transform.localScale == new Vector3(2, 2, 2));
        game.Cube.Temperature = 0;
        game.Play(Game.FrameTime);
        Assert.True(game.Cube == null);
    }

    [Fact]
    public void TemperatureLabelsShowValuesAndEaseTheGoalColour()
    {
        // Water at 30 with a goal of 20: the goal label eases toward the wrong colour (red 0.9).
        // Once the goal becomes 30, it eases toward the right one (red 0.2), both colours set in
        // Game.Label.
        var game = Start(30, 30, 20);
        var labels = game.Waters[0].GetComponentsInChildren<TextMeshProUGUI>();
        Assert.Equal("<b>30</b><size=-10><alpha=#bb>°C", labels[0].text);
        Assert.Equal("<size=-15>Goal: </size><b>20</b><size=-10><alpha=#bb>°C", labels[1].text);
        game.Play(1);
        Assert.Equal(0.9f, labels[1].colorGradientPreset.topLeft.r, 2);
        game.Waters[0].TargetTemperature = 30;
        game.Play(1);
        Assert.Equal(0.2f, labels[1].colorGradientPreset.bottomRight.r, 2);
    }

    [Fact]
    public void MaterialColourIsSetOnTheRenderersOwnCopy()
    {
        var game = Start(20, 50, 60);
        var water = game.Waters[0];
        // Remap puts the temperature onto 0 to 1 over the -20 to 100 range. The template's shared
        // material stays unset, which shows the colour went to the copy's own material.
        var expected = Game.Colors().Evaluate(water.Temperature.Remap(new Vector2(-20, 100), new Vector2(0, 1)));
        Assert.Equal(expected, water.GetComponent<MeshRenderer>().sharedMaterial.GetColor("_TopColor"));
        Assert.Equal(default, game.Manager.WaterPrefab.GetComponent<MeshRenderer>().sharedMaterial.GetColor("_TopColor"));
    }

    [Fact]
    public void SkyTweensToTheAirsColourWhenItMoves()
    {
        var game = Start(20, 20, 25);
        game.Play(1.1f);
        // After 1.1 s the sky shows the air's 20 °C, position 1/3 on the gradient.
        Assert.Equal(Game.Colors().Evaluate(1 / 3f), game.Camera.backgroundColor);
        // At 80 °C the target position is (80 + 20) / 120 = 100 / 120. The gradient's red runs
        // from 0 to 1, so red passes through the middle while the tween runs and ends at 0.833.
        game.Manager.Air.Temperature = 80;
        game.Play(1.5f);
        Assert.InRange(game.Camera.backgroundColor.r, 0.34f, 0.8f);
        game.Play(1);
        Assert.Equal(100 / 120f, game.Camera.backgroundColor.r, 3);
    }

    [Fact]
    public void BannerDestroysItselfAfterItsSeconds()
    {
        var game = Start(20, 20, 25);
        game.Waters[0].Temperature = 25;
        game.Play(Game.FrameTime);
        var banner = Assert.Single(UnityEngine.Object.FindObjectsOfType<SelfDestruct>());
        // The banner still exists 2.9 s after it appeared and is gone by 3.1 s.
        game.Play(2.9f);
        Assert.True(banner);
        game.Play(0.2f);
        Assert.False(banner);
    }

    [Fact]
    public void RemapIsLinearAndIsWithinIsInclusive()
    {
        // 30 is halfway through 20 to 40, so it maps to 15, halfway through 10 to 20. 50 lies one
        // and a half ranges in and maps to 25, unclamped.
        Assert.Equal(15f, 30f.Remap(20, 40, 10, 20));
        Assert.Equal(25f, 50f.Remap(new Vector2(20, 40), new Vector2(10, 20)));
        var range = new Vector2(80, 100);
        Assert.True(range.IsWithin(80) && range.IsWithin(100));
        Assert.False(range.IsWithin(79.9f) || range.IsWithin(100.1f));
    }

    [Fact]
    public void SpiralMovesTransformsAndRigidbodies()
    {
        // A bare engine without a Game, where the first Step ends loading mode.
        Engine.Begin();
        var transform = new GameObject("Spiral").transform;
        transform.DOSpiral(1, null, SpiralMode.ExpandThenContract, 0, depth: 2);
        Engine.Step(0.5f);
        Assert.NotEqual(0, new Vector2(transform.localPosition.x, transform.localPosition.y).magnitude);
        Engine.Step(0.6f);
        // After 1.1 s the 1-second tween has clamped to its end. There ExpandThenContract brings
        // the radius back to zero, leaving only the depth of 2.
        Assert.True(transform.localPosition == new Vector3(0, 0, 2));

        var body = new GameObject("Body").AddComponent<Rigidbody>();
        body.DOSpiral(1, new Vector3(0, 1, 0), depth: 3);
        Engine.Step(0.5f);
        Engine.Step(0.6f);
        // With an upward axis the spiral's circle lies across y, so y comes only from the depth
        // and ends at 3.
        Assert.Equal(3, body.transform.position.y, 3);
    }
}
