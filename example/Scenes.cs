// The host's part: builds the game's scenes as the editor holds them (objects, components,
// inspector values, blank placeholder art) and registers them in build order.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each scene is a delegate that Host.Load runs while loading, so the objects made here are woken
/// only once the whole scene exists.
/// </summary>
public static class Scenes
{
    static bool registered;

    public static void Register()
    {
        // A second call returns at once, so the four scenes are not added again at later build
        // indexes.
        if (registered) return;
        registered = true;
        Host.AddScene("Preload", () => Add<PreloadGame>("Preload"));
        Host.AddScene("SplashScene", () => Add<RotateGallery>("Gallery"));
        Host.AddScene("Dino", () => Level(false));
        Host.AddScene("Car", () => Level(true));
    }

    /// <summary>
    /// Objects sit at height 0; one made inactive gets no Awake until it is activated.
    /// </summary>
    static GameObject Make(string name, float x = 0, float z = 0, bool active = true)
    {
        var o = new GameObject(name);
        o.transform.position = new Vector3(x, 0, z);
        o.SetActive(active);
        return o;
    }

    static T Add<T>(string name, float x = 0, float z = 0, bool active = true) where T : Component, new()
    {
        return Make(name, x, z, active).AddComponent<T>();
    }

    /// <summary>
    /// Dino and Car share this layout; only the Player's movement component and the fields set on
    /// it differ.
    /// </summary>
    static void Level(bool car)
    {
        var player = Make("Player");
        player.AddComponent<Rigidbody>();
        player.AddComponent<Collider>();
        var cameras = new[] { Make("Camera1"), Make("Camera2", active: false) };
        // dynamic lets the shared speed fields below be set on either movement type; a wrong field
        // name fails only at run time.
        dynamic movement;
        if (car)
        {
            var wheels = new[] { Make("WheelFL", -1, 1.5f), Make("WheelFR", 1, 1.5f), Make("WheelRL", -1, -1.5f), Make("WheelRR", 1, -1.5f) };
            var m = player.AddComponent<CarMovement>();
            // Wheels holds the two wheels at z 1.5, while AllWheels holds all four.
            m.Wheels = wheels.Take(2).ToArray();
            m.AllWheels = wheels;
            // Camera1 starts active; Camera2 and Camera3 start inactive.
            m.Cameras = cameras.Append(Make("Camera3", active: false)).ToArray();
            m.throttleSprite = new Sprite { name = "Throttle" };
            m.brakeSprite = new Sprite { name = "Brake" };
            m.switcher = Add<Image>("Switcher");
            m.switcher.sprite = m.throttleSprite;
            m.boostButton = Add<Button>("BoostButton");
            m.boostParticle = Make("BoostParticle", active: false);
            movement = m;
        }
        else
        {
            var m = player.AddComponent<DinoMovement>();
            player.AddComponent<Animator>();
            m.renderer = player.AddComponent<SkinnedMeshRenderer>();
            m.Mats = new[] { new Material { name = "Skin0" }, new Material { name = "Skin1" } };
            m.Cameras = cameras;
            m.actionButton = Add<Button>("ActionButton");
            m.jumpForce = 5f;
            m.jumpStep = 2f;
            movement = m;
        }
        movement.MaxSpeed = 20f;
        movement.MinSpeed = -5f;
        movement.rotSpeed = 90f;
        movement.MaxRotSpeed = 90f;

        var sounds = Make("Sounds");
        var s = sounds.AddComponent<SoundsManager>();
        // Clips follow the enum's declaration order, so Clips[(int)sound] is the clip named after
        // that sound.
        s.Clips = Enum.GetNames<SoundsManager.sounds>().Select(n => new AudioClip { name = n }).ToArray();
        s.effectsSource = sounds.AddComponent<AudioSource>();
        s.motorSource = sounds.AddComponent<AudioSource>();
        // All three AudioSources sit on Sounds, so GetComponent<AudioSource> there gives only
        // effectsSource.
        s.marchaSource = sounds.AddComponent<AudioSource>();
        // A non-empty ad unit id is what lets the stub's rewarded video load.
        Add<AdsManager>("Ads").rewardedAdUnitId = "level-rewarded-video";

        var level = Add<LevelController>("Level");
        // Three target spots, each with a collider, at z 12, 24 and 36.
        level.Triggerers = new[] { Spot("Spot1", DinoMovement.Actions.Eat, -6, 12), Spot("Spot2", DinoMovement.Actions.Wash, 8, 24), Spot("Spot3", DinoMovement.Actions.Sleep, -4, 36) };
        level.PointingArrow = Make("Arrow");
        level.Dino = player;
        level.scoreText = Add<Text>("ScoreText");
        level.counterText = Add<Text>("CounterText");
        level.destroyImg = Add<Image>("DestroyImage");
        level.completeImg = Add<Image>("CompleteImage", active: false);
        level.FadeImage = Add<Image>("FadeImage");
        level.playTimeBar = Add<Image>("TimeBar");
        level.playTimeBar.preferredHeight = 40;
        level.continuePanel = Make("ContinuePanel", active: false);

        var tank = Enemy("Tank", "Wreck", 30, 60);
        tank.speed = 3;
        // The first waypoint is at the tank's start and the second 10 units along x.
        tank.waypoints = new[] { Make("Waypoint1", 30, 60).transform, Make("Waypoint2", 40, 60).transform };
        var soldier = Enemy("Soldier", "SoldierWreck", -20, -15);
        soldier.isPerson = true;
        soldier.speed = 2;
        // The soldier gets an empty waypoint array rather than null, and its own transform as
        // shootPos.
        soldier.waypoints = new Transform[0];
        soldier.shootPartciles = Add<ParticleSystem>("Shot", -20, -15);
        soldier.shootPos = soldier.transform;

        // The two dust objects start inactive at the Trozo's position.
        Add<Trozo>("Trozo", 5, 5).particles = new[] { Make("Dust1", 5, 5, false), Make("Dust2", 5, 5, false) };
        // Only Floor carries a tag; Wall keeps Untagged.
        Add<Collider>("Floor").gameObject.tag = "Floor";
        Add<Collider>("Wall", 0, 50);
    }

    static ActionTriggerer Spot(string name, DinoMovement.Actions action, float x, float z)
    {
        var spot = Add<ActionTriggerer>(name, x, z);
        spot.action = action;
        spot.gameObject.AddComponent<Collider>();
        return spot;
    }

    static Character Enemy(string name, string wreck, float x, float z)
    {
        var o = Make(name, x, z);
        var c = o.AddComponent<Character>();
        // Two MeshRenderers on the same object fill the renderer array.
        c.renderer = new[] { o.AddComponent<MeshRenderer>(), o.AddComponent<MeshRenderer>() };
        // The wreck waits inactive at the enemy's position.
        c.DestroyedTank = Make(wreck, x, z, false);
        return c;
    }
}
