/*
 * Gameplay tests for course scenes: launching the comet by dragging, gravity and orbits, candy,
 * the goal wormhole, camera modes and the intro. Each test loads a shipped course, a course built
 * from an example JSON, or a scene built in code. Tests that listen on EventManager.GlobalEvents
 * remove their handler in finally, so a failed assertion leaves no handler attached for later
 * tests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CourseTests : GameTest
{
    /// <summary>
    /// Downward screen drags of 60 and 160 pixels. A straight-down drag launches upward (launch
    /// direction y above 0.99). The weak shot is expected to leave the comet resting for another
    /// turn.
    /// </summary>
    static readonly Vector2 WeakShot = new Vector2(0, -60);
    static readonly Vector2 StrongShot = new Vector2(0, -160);

    static Slingshot Slingshot => Player.GetComponent<Slingshot>();

    [Fact]
    public void AimAndLaunchStartsTheNextTurn()
    {
        Load("Scene-Course-1-1");
        var launches = new List<Vector3>();
        System.Action<Vector3, float> onLaunch = (direction, force) => launches.Add(direction);
        EventManager.GlobalEvents.OnLaunch += onLaunch;
        try
        {
            Run(1);
            // A 20 pixel drag is expected to launch nothing.
            Drag(new Vector2(0, -20));
            Assert.Empty(launches);

            Drag(WeakShot);
            Assert.Single(launches);
            Assert.True(launches[0].y > 0.99f);
            Assert.True(Player.GetComponent<Rigidbody2D>().velocity.y > 0);
            // Shots reaches 2 once the comet comes to rest, and the HUD shows it as 02.
            Assert.True(RunUntil(() => State.Shots == 2, 5));
            Assert.True(Player.GetComponent<AffectedByGravity>().IsStationary);
            Assert.Equal("02", Digits(Named("Count").GetComponent<SvgNumber>()));

            var sounds = Player.GetComponent<AudioSource>().PlayedOneShots;
            // Tapping twice during the second flight must yield exactly one one-shot sound, equal
            // to FartSounds[0].
            Drag(WeakShot);
            Tap("Tap");
            Tap("Tap");
            Assert.Single(sounds, Slingshot.FartSounds[0]);
        }
        finally
        {
            EventManager.GlobalEvents.OnLaunch -= onLaunch;
        }
    }

    [Fact]
    public void GravityPullsBodiesInRangeOntoTheirSourceAndOrbitersCircleUntilHit()
    {
        // A planet at the origin has three bodies around it: one at (0,5) and two far out at x
        // ±20. A moon at radius 6 orbits it with velocity 3, and a rock sits at (0,6), a quarter
        // turn along the moon's orbit.
        Host.RegisterScene("Gravity", () =>
        {
            Scenes.Common();
            var planet = Scenes.Planet(Vector3.zero, 2);
            foreach (var position in new[] { new Vector3(0, 5), new Vector3(20, 0), new Vector3(-20, 0) })
            {
                var body = Scenes.MakeAt("Body", position, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AffectedByGravity));
                body.GetComponent<AffectedByGravity>().Mass = 1;
            }
            var orbiter = Scenes.MakeAt("Moon", new Vector3(6, 0), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Orbiter)).GetComponent<Orbiter>();
            orbiter.ObjectToOrbit = planet;
            orbiter.OrbitingVelocity = 3;
            Scenes.MakeAt("Rock", new Vector3(0, 6), typeof(CircleCollider2D));
        });
        Load("Gravity");
        // The assertions rely on these coming back in creation order, so bodies[0] is the one at
        // (0,5).
        var bodies = Object.FindObjectsOfType<AffectedByGravity>();
        var moon = Named("Moon").transform;

        Run(1);
        // Speed 3 at radius 6 gives 3 / 6 = 0.5 rad per second. So after 1 s the moon is still at
        // radius 6, and its angle is about 0.5 rad.
        Assert.Equal(6, moon.position.magnitude, 2);
        Assert.Equal(0.5f, Mathf.Atan2(moon.position.y, moon.position.x), 1);

        Run(5);
        // The near body falls and rests 2.5 from the centre. The body at (20,0) has not moved at
        // all, so it is out of range.
        Assert.True(bodies[0].IsStationary);
        Assert.Equal(2.5f, bodies[0].transform.position.magnitude, 1);
        Assert.Equal(new Vector3(20, 0), bodies[1].transform.position);
        Assert.Equal(Vector2.zero, bodies[1].Body.velocity);
        // The two far bodies mirror each other. Opposite spins must still be exact opposites after
        // 0.1 s.
        bodies[1].Body.angularVelocity = 300;
        bodies[2].Body.angularVelocity = -300;
        Run(0.1f);
        Assert.Equal(-bodies[1].Body.angularVelocity, bodies[2].Body.angularVelocity);
        // The moon met the rock a quarter round its orbit and stays there.
        var stopped = moon.position;
        // At 0.5 rad/s the quarter turn, about 1.57 rad, takes about 3.1 s. That is well inside
        // the 6 s already run, so the moon must now stay where the rock stopped it.
        Run(1);
        Assert.Equal(stopped, moon.position);
        Assert.True(stopped.y > 5);
    }

    [Fact]
    public void CandyIsCollectedInFlightAndTimedCandyDisappears()
    {
        Load("Scene-Course-1-2");
        var counts = new List<int>();
        System.Action<int> onCollected = counts.Add;
        EventManager.GlobalEvents.OnPhotonCollected += onCollected;
        try
        {
            var candy = GameObject.FindGameObjectWithTag("Photon");
            Run(1);
            Drag(StrongShot);
            // A strong shot in course 1-2 passes through the candy. The count, the event payload
            // and the first HUD slot's IsFull all show one collected item.
            Assert.True(RunUntil(() => !candy.activeSelf, 2));
            Assert.Equal(1, State.Collectibles);
            Assert.Equal(new[] { 1 }, counts);
            Assert.True(Named("Collectibles").transform.GetChild(0).GetComponent<Animator>().GetBool("IsFull"));
        }
        finally
        {
            EventManager.GlobalEvents.OnPhotonCollected -= onCollected;
        }

        Load("Scene-Course-1-2");
        var timed = Find<Candy>();
        // Run(1), the drag and the wait for rest take more than 1 s since load. The candy is still
        // there then and gone 1.1 s later, so the limit is not counted from load alone.
        timed.TimeLimit = 1;
        Run(1);
        Drag(WeakShot);
        Assert.True(RunUntil(() => State.Shots == 2, 5));
        Assert.True(timed.gameObject.activeSelf);
        Run(1.1f);
        Assert.False(timed.gameObject.activeSelf);
        Assert.Equal(0, State.Collectibles);

        // The same layout with SecondStar set to Luggage: collecting the photon must leave the
        // first HUD slot unfilled.
        LoadCourse("Scene-Course-9-1", "1-2.json", () => Find<CourseProperties>().SecondStar = StarOptions.Luggage);
        var photon = GameObject.FindGameObjectWithTag("Photon");
        Run(1);
        Drag(StrongShot);
        Assert.True(RunUntil(() => !photon.activeSelf, 2));
        Assert.False(Named("Collectibles").transform.GetChild(0).GetComponent<Animator>().GetBool("IsFull"));
    }

    [Fact]
    public void TheWormholeSucksInTheCometAndClearsTheCourse()
    {
        Load("Scene-Course-1-1");
        bool cleared = false;
        System.Action onClear = () => cleared = true;
        EventManager.GlobalEvents.OnCourseClear += onClear;
        try
        {
            Run(1);
            Drag(StrongShot);
            // The slingshot turns off when the wormhole takes the comet, which is placed exactly
            // on the goal.
            Assert.True(RunUntil(() => !Slingshot.enabled, 5));
            var goal = GameObject.FindGameObjectWithTag("Finish");
            Assert.Equal(goal.transform.position, Player.transform.position);
            Assert.True(goal.GetComponentInChildren<ParticleSystem>().isPlaying);
            // OnCourseClear fires between 3.9 and 4.1 seconds later.
            Run(3.9f);
            Assert.False(cleared);
            Run(0.2f);
            Assert.True(cleared);
            // The loop asserts before each of its three frames, so the camera's audio stays silent
            // at the clear and for the next two frames.
            for (int frame = 0; frame < 3; frame++, Host.RunFrame())
                Assert.Equal(0, Camera.main.GetComponent<AudioSource>().volume);
        }
        finally
        {
            EventManager.GlobalEvents.OnCourseClear -= onClear;
        }
    }

    [Fact]
    public void TheCameraShowsWhatItsModeAsksAndLaunchingWaitsForIt()
    {
        // The rock shakes the screen only within 1 unit. Moving it 0.5 from the comet below must
        // push the camera at least 1 unit off the comet.
        LoadCourse("Scene-Course-9-1", "1-1.json", () =>
            Scenes.MakeAt("Rumbling Rock", new Vector3(3, 3.5f), typeof(ShakeScreenWhenNear)).GetComponent<ShakeScreenWhenNear>().MaxDistance = 1);
        var camera = Camera.main;
        var controller = camera.GetComponent<GameplayCameraController>();
        var goal = GameObject.FindGameObjectWithTag("Finish").transform;
        Run(1);
        Assert.Equal((Vector2)Player.transform.position, (Vector2)camera.transform.position);

        // While the goal is shown, the camera centres on it and zooms below 0.6 of the normal
        // size. A drag then launches nothing, and Shots stays 1.
        EventManager.GlobalEvents.BroadcastCameraModeChangeEvent(GameplayCameraController.CameraMode.ShowObjectOfInterest, goal, true);
        Run(2);
        Assert.Equal(goal.position.y, camera.transform.position.y, 0);
        Assert.True(camera.orthographicSize < Scenes.CameraSize * 0.6f);
        Drag(StrongShot);
        Assert.True(Player.GetComponent<AffectedByGravity>().IsStationary);
        Assert.Equal(1, State.Shots);

        // Auto returns the camera to the comet; ZoomIntoGoal centres the goal again.
        EventManager.GlobalEvents.BroadcastCameraModeChangeEvent(GameplayCameraController.CameraMode.Auto, null, false);
        Run(2);
        Assert.Equal(Player.transform.position.y, camera.transform.position.y, 0);
        EventManager.GlobalEvents.BroadcastCameraModeChangeEvent(GameplayCameraController.CameraMode.ZoomIntoGoal, null, true);
        Run(2);
        Assert.Equal(goal.position.y, camera.transform.position.y, 0);
        EventManager.GlobalEvents.BroadcastCameraModeChangeEvent(GameplayCameraController.CameraMode.Auto, null, false);
        Run(2);

        Named("Rumbling Rock").transform.position = Player.transform.position + new Vector3(0.5f, 0);
        Run(0.1f);
        Assert.InRange((camera.transform.position - (Vector3)Player.transform.position).magnitude, 1, 100);
    }

    [Fact]
    public void TheIntroShowsEachObjectAndIndicatorsPointAtAnOffScreenGoal()
    {
        // The intro shows the goal first and then the planet. The target indicator is scaled to
        // zero while the intro plays. After about 4.5 s the mode is back to Auto.
        LoadCourse("Scene-Course-9-1", "1-1.json", () =>
        {
            var course = Find<CourseProperties>();
            course.PlayIntro = true;
            course.IntroObjects = new[] { GameObject.FindGameObjectWithTag("Finish"), Named("Planet") };
        });
        var controller = Find<GameplayCameraController>();
        var indicator = Find<TargetIndicator>();
        Run(1.5f);
        Assert.True(controller.IsPlayingIntro());
        Assert.Equal(GameObject.FindGameObjectWithTag("Finish").transform, controller.ObjectOfInterest);
        Assert.Equal(Vector3.zero, indicator.transform.localScale);
        Run(2);
        Assert.Equal(Named("Planet").transform, controller.ObjectOfInterest);
        Run(1);
        Assert.False(controller.IsPlayingIntro());
        Assert.Equal(GameplayCameraController.CameraMode.Auto, controller.Mode);

        var goal = GameObject.FindGameObjectWithTag("Finish").transform;
        // A goal far to the right turns the indicator to point right at nearly full size, on the
        // comet's right side.
        goal.position = new Vector3(60, 3.5f);
        Run(1);
        Assert.Equal(1, indicator.transform.right.x, 2);
        Assert.True(indicator.transform.localScale.x > 0.9f);
        Assert.True(indicator.transform.position.x > Player.transform.position.x);
        goal.position = new Vector3(0, 60);
        Run(1);
        // The upper bound is the camera's top edge, since orthographic size is half the view
        // height.
        Assert.InRange(indicator.transform.position.y, Player.transform.position.y, Camera.main.transform.position.y + Scenes.CameraSize);
        // Back on screen, the goal needs no indicator, so its scale drops to zero.
        goal.position = new Vector3(5, 3.5f);
        Run(1);
        Assert.Equal(0, indicator.transform.localScale.x);
    }
}
