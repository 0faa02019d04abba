using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine is one global state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static void Load(string scene)
    {
        Scenes.Register();
        // Resets the statics that persist from earlier tests: the clock goes back to the 100 s
        // every timing assertion counts from, and fromBack to false, so a test that expects it
        // true sees only its own setting.
        LevelController.currentPlayTime = 100f;
        GameStatus.fromBack = false;
        // With frames as long as fixed steps, the tests expect one of each Updater callback per
        // frame, which is five of each in 0.1 s.
        Host.FrameTime = Host.FixedTime;
        Host.Load(scene);
    }

    static LevelController Level(string scene)
    {
        Load(scene);
        // Runs 0.2 s so the scene is past its first frames before the test acts; tests timed from
        // load add this in, as in the Trozo test, where 0.2 + 4.7 = 4.9 s.
        Host.Run(0.2f);
        return LevelController.Instance;
    }

    static GameObject Find(string name) => Host.Find(name);
    static T Get<T>(string name) => Find(name).GetComponent<T>();
    static SoundsManager Sounds => Get<SoundsManager>("Sounds");
    static void Enter(string spot) => Find("Player").SendMessage("OnTriggerEnter", Get<Collider>(spot));
    static void Hit(string name) => Find("Player").SendMessage("OnCollisionEnter", new Collision { gameObject = Find(name) });
    /// <summary>
    /// The y Euler angle in degrees: 0 faces +z and 90 faces +x.
    /// </summary>
    static float Heading(string name) => Find(name).transform.eulerAngles.y;

    [Fact]
    public void Boot_PreloadLoadsTheSplashScene()
    {
        Load("Preload");
        // One frame after Preload is enough for it to hand over to SplashScene.
        Host.Frame();
        Assert.Equal("SplashScene", Host.Scene);
    }

    [Fact]
    public void Updater_RelaysEveryFrame()
    {
        Load("Preload");
        Host.Frame();
        int updates = 0, fixedUpdates = 0, lateUpdates = 0;
        Updater.OnUpdate onUpdate = () => updates++;
        Updater.OnFixedUpdate onFixedUpdate = () => fixedUpdates++;
        Updater.OnLateUpdate onLateUpdate = () => lateUpdates++;
        Updater.onUpdate += onUpdate;
        Updater.onFixedUpdate += onFixedUpdate;
        Updater.onLateUpdate += onLateUpdate;
        Host.Run(0.1f);
        Assert.NotNull(Updater.Instance);
        // The handlers are removed before asserting, because the events are static and would keep
        // counting in later tests if an assertion threw first.
        Updater.onUpdate -= onUpdate;
        Updater.onFixedUpdate -= onFixedUpdate;
        Updater.onLateUpdate -= onLateUpdate;
        Assert.Equal((5, 5, 5), (updates, fixedUpdates, lateUpdates));
    }

    [Fact]
    public void Car_ThrottleCoastBrakeAndPedalSwitch()
    {
        Level("Car");
        var car = Get<CarMovement>("Player");
        Host.Press(KeyCode.W);
        // Ten seconds of W reach the top speed of about 20 and carry the car more than 50 units
        // along z.
        Host.Run(10);
        Assert.InRange(car.MovSpeed, 20f, 20.2f);
        Assert.True(car.transform.position.z > 50);
        Host.Release(KeyCode.W);
        Host.Run(10);
        Assert.Equal(0f, car.MovSpeed);
        // S brakes through zero into reverse, which tops out near -5.
        Host.Press(KeyCode.S);
        Host.Run(5);
        Assert.InRange(car.MovSpeed, -5.1f, -5f);
        Host.Release(KeyCode.S);
        Host.Run(5);
        Assert.Equal(0f, car.MovSpeed);

        // In brake mode the on-screen pedal shows brakeSprite, and Throttle(true) drives in
        // reverse, down to the same -5.
        car.SwitchBrake();
        Assert.Equal(car.brakeSprite, car.switcher.sprite);
        car.Throttle(true);
        Host.Run(5);
        Assert.InRange(car.MovSpeed, -5.1f, -5f);

        // A second at 120 frames a second speeds up as much as at 50.
        Level("Car");
        Host.FrameTime = 1 / 120f;
        Host.Press(KeyCode.W);
        Host.Run(1);
        Assert.InRange(Get<CarMovement>("Player").MovSpeed, 1.05f, 1.15f);
    }

    [Fact]
    public void Car_SteersAndStopsOnlyAtWalls()
    {
        Level("Car");
        var car = Get<CarMovement>("Player");
        car.Throttle(true);
        car.Rotate(true);
        Host.Run(1);
        Assert.InRange(Heading("Player"), 30f, 120f);
        Assert.Equal(35f, Heading("WheelFR"), 1);
        Assert.Equal(0f, Heading("WheelRR"), 1);
        // Only a wall stops the car; hitting the floor leaves its speed as it was.
        Hit("Floor");
        Assert.NotEqual(0f, car.MovSpeed);
        Hit("Wall");
        Assert.Equal(0f, car.MovSpeed);
        Host.Run(1);
        // While a boost is running, a wall hit no longer stops the car.
        car.Boost();
        Host.Run(0.5f);
        Hit("Wall");
        Assert.NotEqual(0f, car.MovSpeed);
    }

    [Fact]
    public void Car_IgnoresInputWhileNotPlaying()
    {
        var level = Level("Car");
        var car = Get<CarMovement>("Player");
        car.Throttle(true);
        Host.Run(1);
        // After a loss the car stays put: neither the key nor the on-screen throttle changes its
        // speed or position.
        level.Lose();
        Host.Frame();
        var at = car.transform.position;
        Host.Press(KeyCode.W);
        car.Throttle(true);
        Host.Run(1);
        Assert.Equal(0f, car.MovSpeed);
        Assert.Equal(at, car.transform.position);
    }

    [Fact]
    public void Car_HornMotorCamerasAndBoost()
    {
        Level("Car");
        var car = Get<CarMovement>("Player");
        // The start clip plays as a one-shot on load, and the motor loop is running two seconds
        // later.
        Assert.Equal("arranque", Sounds.effectsSource.lastPlayedOnce.name);
        Host.Run(2);
        Assert.True(Sounds.motorSource.isPlaying);
        Assert.Equal("motor", Sounds.motorSource.clip.name);
        car.Bocina();
        Assert.Equal("bocina", Sounds.effectsSource.lastPlayedOnce.name);

        // Each switch moves to the next camera: 1, 2, 3 and back to 1.
        car.SwitchCamera();
        Assert.Equal((false, true), (Find("Camera1").activeSelf, Find("Camera2").activeSelf));
        car.SwitchCamera();
        car.SwitchCamera();
        Assert.Equal((true, false), (Find("Camera1").activeSelf, Find("Camera3").activeSelf));

        // During a boost the camera switch is ignored, so Camera1 stays active.
        car.Boost();
        car.SwitchCamera();
        Assert.True(Find("Camera1").activeSelf);
        // Boost timing: faster than MaxSpeed at 2 s; particle off and button disabled by 4.1 s;
        // button usable again by 12.1 s.
        Host.Run(2);
        Assert.True(car.MovSpeed > car.MaxSpeed);
        Assert.True(car.boostParticle.activeSelf);
        Host.Run(2.1f);
        Assert.False(car.boostParticle.activeSelf);
        Assert.False(car.boostButton.interactable);
        Host.Run(8);
        Assert.True(car.boostButton.interactable);
    }

    [Fact]
    public void Dino_DrivesTurnsJumpsAndAnimates()
    {
        Level("Dino");
        var dino = Get<DinoMovement>("Player");
        var animator = Get<Animator>("Player");
        // The dino gets up to the car's pace, about 20 after ten seconds, but unlike the car it
        // stops on the first frame after release instead of coasting.
        Host.Press(KeyCode.W);
        Host.Run(10);
        Assert.InRange(dino.MovSpeed, 20f, 20.2f);
        Host.Release(KeyCode.W);
        Host.Frame();
        Assert.Equal(0f, dino.MovSpeed);
        Host.Press(KeyCode.D);
        Host.Run(1);
        Assert.InRange(Heading("Player"), 30f, 120f);

        float z = dino.transform.position.z;
        // Jump only sets the trigger; ContJump lifts the body, which the stub Rigidbody brings
        // back to y = 0 within two seconds, while z changes.
        dino.Jump();
        Assert.Equal("Jump", animator.trigger);
        dino.ContJump();
        Host.Run(0.1f);
        Assert.True(dino.transform.position.y > 0);
        Host.Run(2);
        Assert.Equal(0f, dino.transform.position.y);
        Assert.NotEqual(z, dino.transform.position.z);

        dino.Bocina();
        // Each action sets its own trigger and one-shot clip: Rugido with bocina and Ataque with
        // boost, and Step plays pisadas.
        Assert.Equal(("Rugido", "bocina"), (animator.trigger, Sounds.effectsSource.lastPlayedOnce.name));
        dino.Ataque();
        Assert.Equal(("Ataque", "boost"), (animator.trigger, Sounds.effectsSource.lastPlayedOnce.name));
        dino.Step();
        Assert.Equal("pisadas", Sounds.effectsSource.lastPlayedOnce.name);

        // A second at 120 frames a second speeds up as much as at 50.
        Host.FrameTime = 1 / 120f;
        Host.Press(KeyCode.W);
        Host.Run(1);
        Assert.InRange(dino.MovSpeed, 1.05f, 1.15f);
    }

    [Fact]
    public void Dino_SavedSkinPicksItsMaterial()
    {
        // The saved value 1 selects Skin1; it is set back to 0 right after loading, so later tests
        // do not load with it.
        PlayerPrefs.SetInt("balloon", 1);
        Level("Dino");
        PlayerPrefs.SetInt("balloon", 0);
        Assert.Equal("Skin1", Get<SkinnedMeshRenderer>("Player").material.name);
    }

    [Fact]
    public void Targets_ActionAtEachSpotInTurnCompletesTheLevel()
    {
        var level = Level("Dino");
        var dino = Get<DinoMovement>("Player");
        // Entering a spot that is not the current target, or leaving the target spot, leaves the
        // action button disabled.
        Enter("Spot2");
        Host.Frame();
        Assert.False(dino.actionButton.interactable);
        Enter("Spot1");
        Find("Player").SendMessage("OnTriggerExit", Get<Collider>("Spot1"));
        Host.Frame();
        Assert.False(dino.actionButton.interactable);

        var actions = new[] { "Eat", "Wash", "Sleep" };
        for (int i = 0; i < 3; i++)
        {
            // From the second spot on, the player watches through Camera2 and is back in it after
            // each action.
            if (i == 1) dino.SwitchCamera();
            Enter("Spot" + (i + 1));
            Host.Frame();
            Assert.True(dino.actionButton.interactable);
            // During every action Camera2 is shown and the level is not yet complete; after the
            // first action the view is back on Camera1 within 2.1 s.
            dino.PlayAction();
            Assert.Equal(actions[i], Get<Animator>("Player").trigger);
            Assert.Equal((false, true), (Find("Camera1").activeSelf, Find("Camera2").activeSelf));
            Assert.False(Find("CompleteImage").activeSelf);
            Host.Run(2.1f);
            Assert.Equal((i == 0, i != 0), (Find("Camera1").activeSelf, Find("Camera2").activeSelf));
            if (i == 0)
            {
                // Finishing Spot1 moves the target to Spot2, and the arrow turns toward it: atan(8
                // / 24) ≈ 18.43°.
                Assert.Equal((false, true), (level.Triggerers[0].isTarget, level.Triggerers[1].isTarget));
                // Spot2 stands at (8, 0, 24) from the arrow at the origin.
                Assert.Equal(18.43f, Heading("Arrow"), 1);
            }
        }
        // After the third action the level is won: the complete image is up, fromBack is set and
        // play stops.
        Assert.True(Find("CompleteImage").activeSelf);
        Assert.True(GameStatus.fromBack);
        Assert.False(level.playing);
    }

    [Fact]
    public void Timer_ShrinksTheBarThenStopsPlay()
    {
        var level = Level("Car");
        // At 50 s since load, half of the 100 s, the bar is 232 to 233 wide and the motor still
        // runs; at 100.1 s time is out, the continue panel shows and the motor stops.
        Host.Run(49.8f);
        Assert.InRange(level.playTimeBar.rectTransform.sizeDelta.x, 232f, 233f);
        Assert.True(Sounds.motorSource.isPlaying);
        Host.Run(50.1f);
        Assert.True(level.continuePanel.activeSelf);
        Assert.False(level.playing);
        Assert.False(Sounds.motorSource.isPlaying);
    }

    [Fact]
    public void RewardedVideo_ContinuesWithTheFullTime()
    {
        var level = Level("Dino");
        // Leaves a hundredth of a second, so the next frame runs the clock out.
        LevelController.currentPlayTime = 0.01f;
        Host.Frame();
        Assert.False(level.playing);
        // Watching the video resumes play with the clock refilled to 100 s.
        level.ShowVideo();
        Assert.True(level.playing);
        Assert.False(level.continuePanel.activeSelf);
        Assert.Equal(100f, LevelController.currentPlayTime);
    }

    [Fact]
    public void RewardedVideo_WithoutAdUnitIdWritesTheFailureAndStaysStopped()
    {
        Load("Dino");
        // Cleared before the first frame runs; the failure text is expected on the console from
        // that frame.
        Get<AdsManager>("Ads").rewardedAdUnitId = "";
        var output = Console.Out;
        var log = new StringWriter();
        // Console output is captured for this frame only and restored in finally, so a throwing
        // frame does not leave later tests writing into this log.
        Console.SetOut(log);
        try { Host.Frame(); }
        finally { Console.SetOut(output); }
        Assert.Contains("failed to load: No ad unit id", log.ToString());
        LevelController.Instance.Lose();
        // With no ad loaded, asking for the video after a loss does not resume play.
        LevelController.Instance.ShowVideo();
        Assert.False(LevelController.Instance.playing);
    }

    [Fact]
    public void Leaving_LoadsTheSplashScene()
    {
        Level("Dino");
        // Escape leaves for SplashScene and sets fromBack; Load resets it for the next test.
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.Equal("SplashScene", Host.Scene);
        Assert.True(GameStatus.fromBack);
        // After a loss, the next level and the menu start again with the full time.
        var level = Level("Dino");
        LevelController.currentPlayTime = 0.01f;
        Host.Frame();
        // Each exit is checked only after one more frame has run.
        level.NextLevel();
        Host.Frame();
        Assert.Equal(("SplashScene", 100f), (Host.Scene, LevelController.currentPlayTime));
        level = Level("Car");
        LevelController.currentPlayTime = 0.01f;
        Host.Frame();
        level.Return();
        Host.Frame();
        Assert.Equal(("SplashScene", 100f), (Host.Scene, LevelController.currentPlayTime));
    }

    [Fact]
    public void Obstacles_WreckedEnemiesMoveTheCounterAndCompleteTheLevel()
    {
        var level = Level("Dino");
        // The tank takes two hits: the first leaves the counter at 0/2; the second hides both
        // renderers, shows the wreck and plays bricks.
        var tank = Get<Character>("Tank");
        Assert.Equal("0/2", level.counterText.text);
        tank.Damage();
        Assert.Equal("0/2", level.counterText.text);
        tank.Damage();
        Assert.Equal("1/2", level.counterText.text);
        Assert.False(tank.renderer[0].enabled || tank.renderer[1].enabled);
        Assert.True(Find("Wreck").activeSelf);
        Assert.Equal("bricks", Sounds.effectsSource.lastPlayedOnce.name);
        // The clip is cleared so that a third hit, which must neither count nor play a sound, can
        // be detected.
        Sounds.effectsSource.lastPlayedOnce = null;
        tank.Damage();
        Assert.Equal("1/2", level.counterText.text);
        Assert.Null(Sounds.effectsSource.lastPlayedOnce);
        Assert.False(level.completeImg.gameObject.activeSelf);
        // The soldier also takes two hits, and its second completes the level at 2/2.
        Get<Character>("Soldier").Damage();
        Get<Character>("Soldier").Damage();
        Assert.Equal("2/2", level.counterText.text);
        Assert.True(level.completeImg.gameObject.activeSelf);
        // A win stops the clock: no continue panel follows.
        Host.Run(101);
        Assert.False(level.continuePanel.activeSelf);
    }

    [Theory]
    [InlineData(0, 50)]
    [InlineData(1, 60)]
    [InlineData(2, 70)]
    public void Obstacles_AreCappedPerLevel(int levelIndex, int cap)
    {
        var level = Level("Dino");
        level.Level = levelIndex;
        // Worked for cap 50: the total is expected to clamp to 50 however much is added; 1 - 50
        // then leaves one obstacle and the level stays open, and -1 leaves none, which completes
        // it.
        level.AddObstacles(1000);
        level.AddObstacles(1 - cap);
        Assert.False(level.completeImg.gameObject.activeSelf);
        level.AddObstacles(-1);
        Assert.True(level.completeImg.gameObject.activeSelf);
    }

    [Fact]
    public void Obstacles_OTakes84OffAndScoreAdds()
    {
        var level = Level("Dino");
        level.Level = 3;
        // The level starts at 0/2, so adding 82 makes 84, and O takes all 84 off, which completes
        // it.
        level.AddObstacles(82);
        Host.Press(KeyCode.O);
        Host.Frame();
        Assert.True(level.completeImg.gameObject.activeSelf);
        // Scores add up as floats and 2.5 + 2.5 shows as 5.
        level.AddScore(2.5f);
        level.AddScore(2.5f);
        Assert.Equal("5", level.scoreText.text);
    }

    [Fact]
    public void Tank_PatrolsItsWaypointsAndPausesNearTheDino()
    {
        Level("Dino");
        var tank = Find("Tank").transform;
        // After 2 s and after 4 s of patrol the tank is around x = 35 to 39, facing 270°, toward
        // -x.
        Host.Run(2);
        Assert.InRange(tank.position.x, 35f, 37f);
        Host.Run(2);
        Assert.InRange(tank.position.x, 35f, 39f);
        Assert.Equal(270f, tank.eulerAngles.y, 1);
        // With the dino moved to (30, 0, 40), the tank holds still for a whole second.
        Find("Player").transform.position = new Vector3(30, 0, 40);
        var at = tank.position;
        Host.Run(1);
        Assert.Equal(at, tank.position);
    }

    [Fact]
    public void Soldier_ApproachesShootsEveryThreeSecondsAndBacksOff()
    {
        Level("Dino");
        var soldier = Find("Soldier").transform;
        var player = Find("Player").transform;
        var shot = Get<ParticleSystem>("Shot");
        float far = Vector3.Distance(soldier.position, player.position);
        // Out of range, the soldier closes in by about 1 unit in 0.5 s.
        Host.Run(0.5f);
        Assert.InRange(far - Vector3.Distance(soldier.position, player.position), 0.8f, 1.2f);

        // With the player 11 units ahead along +z, the soldier turns to 0° and fires between 2.2
        // and 2.4 s, by which time it has backed off past 12 units; the next shot falls 2.7 to 3.1
        // s later.
        player.position = soldier.position + new Vector3(0, 0, 11);
        Host.Run(2.2f);
        Assert.False(shot.isPlaying);
        Assert.Equal(0f, soldier.eulerAngles.y, 1);
        Host.Run(0.2f);
        Assert.True(shot.isPlaying);
        Assert.True(Vector3.Distance(soldier.position, player.position) > 12);
        // The flag is cleared by hand because the stub ParticleSystem never stops on its own, so
        // the next Play can be seen.
        shot.isPlaying = false;
        Host.Run(2.7f);
        Assert.False(shot.isPlaying);
        Host.Run(0.4f);
        Assert.True(shot.isPlaying);

        // At 8 units the soldier backs off to more than 8.5 within half a second.
        player.position = soldier.position + new Vector3(0, 0, 8);
        Host.Run(0.5f);
        Assert.True(Vector3.Distance(soldier.position, player.position) > 8.5f);
    }

    [Fact]
    public void Trozo_IsGoneAfterFiveSeconds()
    {
        Level("Dino");
        // Adding the 0.2 s from Level, Trozo still exists at 4.9 s and is gone by 5.1 s.
        Host.Run(4.7f);
        Assert.NotNull(Find("Trozo"));
        Host.Run(0.2f);
        Assert.Null(Find("Trozo"));
    }

    [Fact]
    public void Gallery_TurnsOneDegreeAFrame()
    {
        Level("SplashScene");
        // 0.4 s after load the gallery reads 20°, one degree for each of the 20 frames.
        Host.Run(0.2f);
        Assert.Equal(20f, Heading("Gallery"), 1);
    }
}
