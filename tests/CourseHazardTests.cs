/*
 * Plays course 1-1 with extra hazards added to its scene, then drives it through the harness's
 * Run, RunUntil, Drag and Tap and checks the game state, components and physics results. Each test
 * builds its objects inside the LoadCourse callback, so they exist when the scene loads. The
 * static helpers assemble the game objects from a body with a circle collider plus the components
 * each piece needs. Tests that hook EventManager.GlobalEvents remove their handler in a finally
 * block, so a failing assert does not leave it attached for later tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SVGImporter;
using UnityEngine;
using Xunit;

/// <summary>
/// The course pieces beyond launch and gravity, each added to course 1-1 as its scene would hold it.
/// </summary>
public class CourseHazardTests : GameTest
{
    /// <summary>
    /// Drag offsets for Drag; the strong one is longer than the weak one (160 against 60 in y).
    /// </summary>
    static readonly Vector2 WeakShot = new Vector2(0, -60);
    static readonly Vector2 StrongShot = new Vector2(0, -160);

    /// <summary>
    /// A dynamic ball: Rigidbody2D plus a CircleCollider2D, whose default radius is 0.5, plus any
    /// extra component types asked for.
    /// </summary>
    static GameObject Body(string name, Vector3 position, params System.Type[] more) =>
        Scenes.MakeAt(name, position, new[] { typeof(Rigidbody2D), typeof(CircleCollider2D) }.Concat(more).ToArray());

    /// <summary>
    /// The physics mass of 2 and the AffectedByGravity Mass of 1 are set separately. The eye's
    /// radius of 0.2 is the distance the first test expects the eye to move toward the aim.
    /// </summary>
    static SlingshotAI Rocky(Vector3 position)
    {
        var rocky = Body("Rocky", position, typeof(AffectedByGravity));
        rocky.tag = "AI";
        rocky.GetComponent<Rigidbody2D>().mass = 2;
        rocky.GetComponent<AffectedByGravity>().Mass = 1;
        Scenes.Make("Bubble", rocky.transform);
        Scenes.Make("Body", rocky.transform);
        Scenes.Make("Launch", rocky.transform, typeof(ParticleSystem));
        Scenes.Make("Eye", rocky.transform, typeof(LookAtAI)).GetComponent<LookAtAI>().Radius = 0.2f;
        var ai = rocky.AddComponent<SlingshotAI>();
        ai.ScanDistance = 10;
        ai.LaunchForce = 20;
        ai.ScanAccuracy = 90;
        ai.MaxObstacleDistance = 20;
        ai.ObstacleScore = 1;
        ai.DistanceScore = 1;
        ai.RouteScore = 1;
        ai.BubbleCurve = AnimationCurve.Linear(0, 0, 1, 1);
        return ai;
    }

    /// <summary>
    /// A pickup that can hang off the comet by its Joint2D. The AudioSource records its one-shot
    /// clips, so a test can check that the Thud HardHit clip was played.
    /// </summary>
    static GameObject Carried(string name, Vector3 position)
    {
        var carried = Body(name, position, typeof(AudioSource), typeof(Joint2D), typeof(AffectedByGravity));
        carried.GetComponent<AffectedByGravity>().Mass = 1;
        carried.AddComponent<PlaySoundOnCollision>().HardHit = new[] { new AudioClip { name = "Thud" } };
        return carried;
    }

    static Astronaut Astronaut(Vector3 position)
    {
        var astronaut = Carried("Astronaut", position);
        astronaut.AddComponent<ParticleSystem>();
        Scenes.Make("Radio", astronaut.transform, typeof(ParticleSystem));
        var component = astronaut.AddComponent<Astronaut>();
        component.GrabEffect = Scenes.Prefab("Grab Effect");
        component.Talk = new[] { new AudioClip() };
        return component;
    }

    [Fact]
    public void TheAiRacesTurnByTurnAndFinishingHandsTheTurnOn()
    {
        SlingshotAI ai = null;
        // A rock of radius 2 here lies between Rocky and the course goal, so the scan has to aim
        // around it.
        var rockAt = new Vector3(5, 10.75f);
        LoadCourse("Scene-Course-9-1", "1-1.json", () =>
        {
            Scenes.Planet(new Vector3(10, 0), 3);
            ai = Rocky(new Vector3(10, 3.5f));
            Scenes.MakeAt("Rock", rockAt, typeof(CircleCollider2D)).GetComponent<CircleCollider2D>().radius = 2;
        });
        var rocky = ai.GetComponent<Rigidbody2D>();
        var eye = ai.transform.Find("Eye");
        var launches = new List<Team>();
        // Records whose turn it was at each launch. The handler is removed in finally.
        System.Action<Vector3, float> onLaunch = (direction, force) => launches.Add(State.CurrentTeam);
        EventManager.GlobalEvents.OnLaunch += onLaunch;
        try
        {
            Assert.Equal(Team.AI, State.CurrentTeam);
            Assert.True(RunUntil(() => ai.IsAiming, 10));
            // The rock stands between Rocky and the goal: the aim passes it.
            var heading = (ai.LookingAt - ai.transform.position).normalized;
            var toRock = rockAt - ai.transform.position;
            // The component of toRock across the heading is the rock centre's distance from the
            // aim line. If it is above 2, the rock's radius, the line misses the rock.
            Assert.True((toRock - heading * Vector3.Dot(toRock, heading)).magnitude > 2);
            Run(0.1f);
            // At 0.2 units along the aim, matching LookAtAI.Radius, and compared to one decimal
            // place.
            var aim = (ai.LookingAt - ai.transform.position).normalized * 0.2f;
            Assert.Equal(aim.x, eye.localPosition.x, 1);
            Assert.Equal(aim.y, eye.localPosition.y, 1);
            Assert.True(RunUntil(() => State.CurrentTeam == Team.Player, 60));
            // Both recorded launches happened on the AI's turn, before play passed to the player.
            Assert.Equal(new[] { Team.AI, Team.AI }, launches);

            Assert.True(RunUntil(() => Player.GetComponent<AffectedByGravity>().IsStationary, 5));
            Drag(WeakShot);
            Assert.True(RunUntil(() => State.CurrentTeam == Team.AI, 10));

            // With simulated off, Physics2D neither moves the body nor pairs it for contacts, so
            // the jump to the finish makes no collisions along the way. Velocity is zeroed before
            // the body is turned back on.
            rocky.simulated = false;
            rocky.position = GameObject.FindGameObjectWithTag("Finish").transform.position;
            rocky.velocity = Vector2.zero;
            rocky.simulated = true;
            Run(0.1f);
            Assert.True(State.RockyFinished);
            Assert.False(ai.enabled);
            Assert.True(RunUntil(() => State.CurrentTeam == Team.Player, 3));
            Assert.Equal(Team.Player, State.NextTeam());

            var comet = Player.GetComponent<Rigidbody2D>();
            comet.simulated = false;
            // The comet is dropped 0.3 units from Rocky at the finish, so it reaches the finish
            // too.
            comet.position = rocky.position + new Vector2(0.3f, 0);
            comet.velocity = Vector2.zero;
            comet.simulated = true;
            Assert.True(RunUntil(() => !Player.GetComponent<Slingshot>().enabled, 3));
            Assert.True(RunUntil(() => Find<CourseClearMenu>().IsOpen, 8));
        }
        finally
        {
            EventManager.GlobalEvents.OnLaunch -= onLaunch;
        }
    }

    [Fact]
    public void TheCometCarriesAstronautsToTheSpacecraftAndDropsCargoOnBurstOrHardHit()
    {
        Astronaut astronaut = null;
        LoadCourse("Scene-Course-9-1", "1-1.json", () =>
        {
            Scenes.MakeAt("Spacecraft", new Vector3(0, 12), typeof(Spacecraft));
            astronaut = Astronaut(new Vector3(0, 4.6f));
        });
        // One second is enough for the astronaut, placed at (0, 4.6), to join the comet. The test
        // expects exactly one Thud from that contact.
        Run(1);
        var joint = astronaut.GetComponent<Joint2D>();
        Assert.True(joint.enabled);
        Assert.Equal(Player.GetComponent<Rigidbody2D>(), joint.connectedBody);
        Assert.Equal(astronaut.GetComponent<PlaySoundOnCollision>().HardHit[0], astronaut.GetComponent<AudioSource>().PlayedOneShots.Single());
        Drag(StrongShot);
        Assert.True(RunUntil(() => !astronaut.gameObject.activeSelf, 3));
        Assert.Equal(1, State.Collectibles);
        Assert.DoesNotContain(astronaut.gameObject, Player.GetComponent<Slingshot>().CarriedProjectiles);

        LoadCourse("Scene-Course-9-2", "1-1.json", () =>
        {
            Scenes.MakeAt("Spacecraft", new Vector3(0, 12), typeof(Spacecraft));
            astronaut = Astronaut(new Vector3(0, 4.6f));
        });
        Run(1);
        Assert.True(astronaut.GetComponent<Joint2D>().enabled);
        // A ball moving right at 40 units per second is aimed near the carried astronaut. The hit
        // is expected to disable the joint within half a second.
        Body("Meteor", new Vector3(-8, 3.6f)).GetComponent<Rigidbody2D>().velocity = new Vector2(40, 0);
        Run(0.5f);
        Assert.False(astronaut.GetComponent<Joint2D>().enabled);

        Suitcase suitcase = null;
        LoadCourse("Scene-Course-9-3", "1-1.json", () =>
        {
            var carried = Carried("Suitcase", new Vector3(0, 4.6f));
            suitcase = carried.AddComponent<Suitcase>();
            suitcase.Handle = carried.GetComponent<Joint2D>();
            suitcase.GrabEffect = Scenes.Prefab("Grab Effect");
        });
        Run(1);
        Assert.True(suitcase.Grabbed);
        Assert.True(State.IsCarryingSuitcase);
        Drag(WeakShot);
        Run(0.1f);
        // After a weak launch, a tap releases the suitcase. This clears both its joint and the
        // carrying flag.
        Tap("Tap");
        Assert.False(suitcase.Handle.enabled);
        Assert.False(State.IsCarryingSuitcase);
    }

    [Fact]
    public void TheSunBurnsTheCometAndPutsItBackWhereItWasLaunched()
    {
        LoadCourse("Scene-Course-9-1", "1-1.json", () =>
        {
            // The sun is a trigger, so the comet enters it without being pushed back.
            var sun = Scenes.MakeAt("Sun", new Vector3(0, 12), typeof(CircleCollider2D));
            sun.GetComponent<CircleCollider2D>().isTrigger = true;
            sun.GetComponent<CircleCollider2D>().radius = 2;
            var face = Scenes.Make("Face", sun.transform, typeof(SVGRenderer), typeof(FacialExpressions));
            face.GetComponent<FacialExpressions>().Expressions = new[] { new SVGAsset(), new SVGAsset(), new SVGAsset() };
            var effect = Scenes.Prefab("Burning", typeof(Rigidbody2D));
            Scenes.Make("Face", effect.transform);
            sun.AddComponent<Sun>().PlayerEffect = effect;
        });
        bool undone = false;
        System.Action onUndo = () => undone = true;
        EventManager.GlobalEvents.OnUndoLastMove += onUndo;
        try
        {
            Run(1);
            var launchedFrom = Player.transform.position;
            var face = Find<Sun>().GetComponentInChildren<FacialExpressions>();
            Drag(StrongShot);
            var body = Player.GetComponent<Rigidbody2D>();
            // The comet's body being switched off marks the burn. The third face expression, the
            // hidden Body and the still active Trail are expected at that moment.
            Assert.True(RunUntil(() => !body.simulated, 3));
            Assert.Equal(face.Expressions[2], face.GetComponent<SVGRenderer>().vectorGraphics);
            Assert.False(Player.transform.Find("Body").gameObject.activeSelf);
            Assert.True(Player.transform.Find("Trail").gameObject.activeSelf);
            var burnedAt = Player.transform.position;
            // The comet stays where it burned through 2.9 seconds. By 3.1 seconds the undo event
            // has fired and the comet is back at its launch point.
            Run(2.9f);
            Assert.Equal(burnedAt, Player.transform.position);
            Run(0.2f);
            Assert.True(undone);
            Assert.Equal(launchedFrom, Player.transform.position);
            Assert.True(Player.transform.Find("Body").gameObject.activeSelf);
        }
        finally
        {
            EventManager.GlobalEvents.OnUndoLastMove -= onUndo;
        }
    }

    [Fact]
    public void TeleportsSendTheCometOutOfTheTargetGateWithItsSpeed()
    {
        Teleport entry = null, exit = null;
        LoadCourse("Scene-Course-9-1", "1-1.json", () =>
        {
            Teleport Gate(Vector3 position)
            {
                var gate = Scenes.MakeAt("Gate", position, typeof(AudioSource));
                Scenes.Make("Effect", gate.transform, typeof(ParticleSystem));
                Scenes.Make("Star", gate.transform);
                var teleport = gate.AddComponent<Teleport>();
                // With a linear curve and a one-second transition, halfway through (0.5 s) the
                // star should be near x = 5, between the gates at x 0 and 10. The range 3 to 7 at
                // 652 allows for that.
                teleport.TransitionCurve = AnimationCurve.Linear(0, 0, 1, 1);
                teleport.TransitionTime = 1;
                return teleport;
            }
            entry = Gate(new Vector3(0, 8));
            exit = Gate(new Vector3(10, 8));
            // The gates target each other, so either one can send the comet to the other.
            entry.Target = exit;
            exit.Target = entry;
            var suitcase = Carried("Suitcase", new Vector3(-15, 25)).AddComponent<Suitcase>();
            suitcase.Handle = suitcase.GetComponent<Joint2D>();
        });
        var camera = Find<GameplayCameraController>();
        Run(1);
        Drag(StrongShot);
        var body = Player.GetComponent<Rigidbody2D>();
        Assert.True(RunUntil(() => !Player.GetComponent<Slingshot>().enabled, 2));
        // On arrival the comet sits at the exit gate, nearly at rest, with the camera on the entry
        // gate's star. Only after the transition (1.1 s in) is the slingshot back and the upward
        // speed restored.
        AssertNear(exit.transform.position, Player.transform.position);
        Assert.True(body.velocity.magnitude < 0.5f);
        Assert.Equal(GameplayCameraController.CameraMode.ShowObjectOfInterest, camera.Mode);
        Assert.Equal(entry.transform.Find("Star"), camera.ObjectOfInterest);
        Run(0.5f);
        Assert.InRange(entry.transform.Find("Star").position.x, 3, 7);
        Run(0.6f);
        Assert.True(Player.GetComponent<Slingshot>().enabled);
        Assert.True(body.velocity.y > 5);
        Assert.Equal(GameplayCameraController.CameraMode.Auto, camera.Mode);
    }

    [Fact]
    public void FragileThingsBreakOnNormalHitsAndHardHitsRaiseBumps()
    {
        LoadCourse("Scene-Course-9-1", "1-1.json", () =>
        {
            var satellite = Scenes.MakeAt("Satellite", new Vector3(-10, 5), typeof(CircleCollider2D), typeof(StaticObject),
                typeof(SVGRenderer), typeof(AudioSource), typeof(Animator), typeof(Fragile), typeof(Satellite));
            satellite.GetComponent<Fragile>().Broken = new SVGAsset { name = "Broken" };
            // The slow ball starts 4 units from the satellite. Contact comes at a centre distance
            // of 1 (radii 0.5 each), after 3 units, which at 5 units per second is 0.6 s. That hit
            // should not break it.
            Body("Slow Ball", new Vector3(-14, 5)).GetComponent<Rigidbody2D>().velocity = new Vector2(5, 0);

            var asteroid = Scenes.MakeAt("Asteroid", new Vector3(10, 5), typeof(CircleCollider2D), typeof(StaticObject));
            var spawner = Scenes.Make("Bumps", asteroid.transform, typeof(BumpSpawner)).GetComponent<BumpSpawner>();
            spawner.Bump = Scenes.Prefab("Bump", typeof(SVGRenderer));
        });
        var fragile = Find<Fragile>();
        Run(1);
        Assert.False(fragile.IsBroken);
        // At 20 units per second the same 3-unit gap closes in 0.15 s, fast enough to break the
        // satellite.
        Body("Fast Ball", new Vector3(-6, 5)).GetComponent<Rigidbody2D>().velocity = new Vector2(-20, 0);
        Run(0.5f);
        Assert.True(fragile.IsBroken);
        Assert.Equal("Broken", fragile.GetComponent<SVGRenderer>().vectorGraphics.name);
        Assert.True(State.SatelliteDestroyed);

        var bumps = Named("Bumps").transform;
        // The ball touches the asteroid at x = 10 when its centre reaches x = 9. Both radii are
        // 0.5, so the contact point is x = 9.5, where the bump should appear, facing -x.
        Body("Hard Ball", new Vector3(6, 5)).GetComponent<Rigidbody2D>().velocity = new Vector2(35, 0);
        Run(0.5f);
        // A second hard hit from the other side is expected to leave a single bump.
        Body("Second Hard Ball", new Vector3(14, 5)).GetComponent<Rigidbody2D>().velocity = new Vector2(-35, 0);
        Run(0.5f);
        var bump = bumps.GetChild(0);
        Assert.Equal(1, bumps.childCount);
        Assert.Equal(9.5f, bump.position.x, 1);
        Assert.Equal(-1, bump.right.x, 1);
        // The bump is expected to have disappeared (inactive) after another 9.5 seconds.
        Run(9.5f);
        Assert.False(bump.gameObject.activeSelf);
    }

    [Fact]
    public void TrafficLightsTriggerConnectedLightsAndBilliardsBallsTakeTheCamera()
    {
        LoadCourse("Scene-Course-9-1", "1-1.json", () =>
        {
            TrafficLight Light(string name, float interval)
            {
                var light = Scenes.Make(name, null);
                Scenes.Make("Lamp", light.transform, typeof(Animator));
                var trafficLight = light.AddComponent<TrafficLight>();
                trafficLight.IntervalInSeconds = interval;
                return trafficLight;
            }
            // The first light has a 2-second interval and triggers on green. At 1.1 s its lamp has
            // Change set, but the connected second light is only triggered after 2.1 s, and then
            // it plays Green.
            var first = Light("First Light", 2);
            first.TriggerOnGreen = true;
            first.ConnectedObjects = new[] { Light("Second Light", 0).gameObject };

            // Placed so the horizontal drag sends the comet into it. Once the ball moves, it takes
            // the camera until it is stationary again.
            Body("Billiards Ball", new Vector3(1.75f, 3.03f), typeof(AffectedByGravity), typeof(BilliardsBall)).GetComponent<AffectedByGravity>().Mass = 1;
        });
        var firstLamp = Named("First Light").GetComponentInChildren<Animator>();
        var second = Named("Second Light").GetComponent<TrafficLight>();
        Run(1.1f);
        Assert.True(firstLamp.GetBool("Change"));
        Assert.False(second.WasTriggered);
        Run(1);
        Assert.True(second.WasTriggered);
        Assert.Equal("Green", second.GetComponentInChildren<Animator>().PlayedState);

        Drag(new Vector2(-150, 0));
        var camera = Find<GameplayCameraController>();
        Assert.True(RunUntil(() => camera.Mode == GameplayCameraController.CameraMode.ShowObjectOfInterest, 1));
        Assert.Equal(Named("Billiards Ball").transform, camera.ObjectOfInterest);
        Assert.True(RunUntil(() => camera.Mode == GameplayCameraController.CameraMode.Auto, 10));
        Assert.True(Named("Billiards Ball").GetComponent<AffectedByGravity>().IsStationary);
    }

    [Fact]
    public void TheCometsLooksFollowPlay()
    {
        LoadCourse("Scene-Course-9-1", "1-1.json", () =>
        {
            var comet = Player.transform;
            Scenes.Make("Tail", comet, typeof(AlignToVelocity));
            Scenes.Make("Hat", comet, typeof(KeepLevel));
            // The Reach trigger is expected to be radius 0 while the comet waits and radius 1 once
            // it flies. Physics2D ignores a circle scaled to zero, so it only reports contacts in
            // flight.
            var reach = Scenes.Make("Reach", comet, typeof(CircleCollider2D), typeof(HighVelocityCollider));
            reach.GetComponent<CircleCollider2D>().isTrigger = true;
            reach.GetComponent<CircleCollider2D>().radius = 1;
            var watcher = Scenes.MakeAt("Watcher", new Vector3(5, 3.5f));
            // The watcher's pupil is expected at (-1, 0) locally, one radius toward the comet.
            Scenes.Make("Pupil", watcher.transform, typeof(LookAtPlayer)).GetComponent<LookAtPlayer>().Radius = 1;
            var glow = Scenes.Make("Tint", null, typeof(SVGRenderer), typeof(Colorize)).GetComponent<Colorize>();
            glow.Renderer = glow.GetComponent<SVGRenderer>();
            glow.Color0 = Color.black;
            glow.Color1 = Color.white;
            // With these settings, the tint is expected to have reached the white end, red 1,
            // after one second.
            glow.Value = 0.5f;
            glow.ValueOverTime = 0.5f;
        });
        var comet = Player.transform;
        Run(1);
        Assert.Equal(0, comet.Find("Reach").GetComponent<CircleCollider2D>().radius);
        AssertNear(new Vector3(-1, 0), Named("Pupil").transform.localPosition);
        Assert.Equal(1, Named("Tint").GetComponent<SVGRenderer>().color.r, 2);

        // With the comet tilted 45°, the Hat should still point along world right. While dragging
        // 200 pixels down, the eye should sit 0.2 above the comet's centre.
        comet.rotation = Quaternion.Euler(0, 0, 45);
        Input.mousePosition = ScreenCentre;
        Host.Press("Tap");
        Run(0.1f);
        Input.mousePosition = ScreenCentre + new Vector2(0, -200);
        Run(0.2f);
        Assert.Equal(comet.position.y + 0.2f, comet.Find("Eye").position.y, 2);
        Assert.Equal(Vector3.right, comet.Find("Hat").right);
        Host.Release("Tap");
        Run(0.1f);
        var velocity = Player.GetComponent<Rigidbody2D>().velocity;
        // A squared speed above 60 means a speed above about 7.7.
        Assert.True(velocity.sqrMagnitude > 60);
        Assert.Equal(1, comet.Find("Reach").GetComponent<CircleCollider2D>().radius);
        Assert.Equal(-1, comet.Find("Tail").up.y, 1);
        Assert.Equal(comet.position.y + 0.3f, comet.Find("Glow").position.y, 1);
        Assert.Equal(comet.position.x, comet.Find("Eye").position.x, 2);
    }

    [Fact]
    public void TheMinimapShowsAnElectricFenceOnlyWhileItIsOn()
    {
        // The course JSON gets one electric wall from (5, 5) to (8, 5) before the scene is
        // registered, so the minimap builds a marker for it.
        var course = JObject.Parse(File.ReadAllText(Path.Combine(Courses, "1-1.json")));
        course["ElectricWalls"] = JArray.Parse("[{ 'Origin': { 'x': 5, 'y': 5 }, 'Vertices': [ { 'x': 5, 'y': 5 }, { 'x': 8, 'y': 5 } ] }]");
        Host.RegisterScene("Scene-Course-9-1", () =>
        {
            Scenes.Course(course.ToString());
            Scenes.MakeAt("Fence", new Vector3(5, 5), typeof(ElectricFence));
        });
        Load("Scene-Course-9-1");
        var marker = Find<CourseMinimap>().transform.Find("Walls").GetChild(1).gameObject;
        Assert.True(marker.activeSelf);
        Find<ElectricFence>().IsOn = false;
        // One frame after the fence is switched off is expected to be enough to hide its marker.
        Host.RunFrame();
        Assert.False(marker.activeSelf);
    }
}
