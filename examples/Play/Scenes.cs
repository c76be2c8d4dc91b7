/*
 * Builds every scene of the game in code and registers each builder with the host under its scene
 * name, so that loading a scene runs its builder. Register adds the main menu, the course select
 * and the loading screen, then one course scene for each JSON file in the course folder, sorted by
 * path. Each builder starts with Common, which creates the settings, the language files and the
 * camera, and drops the previous scene's prefab holder. Make, Ui, Label, ButtonFor and Number
 * create objects with their components and parents. Prefab puts objects under an inactive holder,
 * so they act only as templates. A course scene reads its walls, planets, comet, goal and candies
 * from its course file and then adds the HUD.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SVGImporter;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's scenes, laid out in code as the Unity editor would hold them, with blank
/// placeholders for art and sound. Build index is the order of registration.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Orthographic size of course cameras, against Common's default of 5; the HUD scale is derived
    /// from it.
    /// </summary>
    public const float CameraSize = 16f;

    /// <summary>
    /// The current scene's inactive prefab holder, created by the first Prefab call and reset by
    /// Common so each scene makes its own.
    /// </summary>
    static Transform prefabs;

    /// <summary>Registers the menus, the loading screen and one course scene per course file.</summary>
    public static void Register(string courseDirectory)
    {
        Host.RegisterScene("Scene-MainMenu", MainMenu);
        // The lambda rereads the course folder each time the course select scene is built, not
        // once at registration.
        Host.RegisterScene("Scene-CourseSelect", () => CourseSelect(CourseCounts(courseDirectory)));
        Host.RegisterScene("Scene-LoadingScreen", LoadingScreen);
        // Sorting by path keeps build indices independent of directory order; a file "1-2.json"
        // becomes "Scene-Course-1-2", the form CourseSelectMenu.StartGame loads.
        foreach (var file in Directory.GetFiles(courseDirectory, "*.json").OrderBy(f => f))
        {
            var id = Path.GetFileNameWithoutExtension(file);
            // foreach gives each iteration its own file variable, so each lambda reads its own
            // course file when its scene is built.
            Host.RegisterScene("Scene-Course-" + id, () => Course(File.ReadAllText(file)));
        }
    }

    /// <summary>
    /// Counts files per chapter from names of the form "chapter-course": 1-1, 1-2 and 2-1 give {1:
    /// 2, 2: 1}; a name not starting with an integer before '-' makes int.Parse throw.
    /// </summary>
    static Dictionary<int, int> CourseCounts(string courseDirectory) =>
        Directory.GetFiles(courseDirectory, "*.json").GroupBy(f => int.Parse(Path.GetFileNameWithoutExtension(f).Split('-')[0]))
            .ToDictionary(g => g.Key, g => g.Count());

    // Building blocks

    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        // worldPositionStays false keeps the new object's local transform; with a null parent the
        // object stays a root.
        var gameObject = new GameObject(name, components);
        if (parent != null)
            gameObject.transform.SetParent(parent, false);
        return gameObject;
    }

    /// <summary>
    /// A root object placed at a world position.
    /// </summary>
    public static GameObject MakeAt(string name, Vector3 position, params Type[] components)
    {
        var gameObject = Make(name, null, components);
        gameObject.transform.position = position;
        return gameObject;
    }

    /// <summary>
    /// Puts RectTransform ahead of the given components, so every UI object has one even when no
    /// component is given.
    /// </summary>
    public static GameObject Ui(string name, Transform parent, params Type[] components) =>
        Make(name, parent, components.Prepend(typeof(RectTransform)).ToArray());

    /// <summary>An object under the inactive holder: never found or updated, only instantiated.</summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        // The holder is made inactive before any child is added, so its children are inactive in
        // the hierarchy and GameObject.Find never finds them.
        if (prefabs == null)
        {
            prefabs = new GameObject("Prefabs").transform;
            prefabs.gameObject.SetActive(false);
        }
        return Make(name, prefabs, components);
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        // Each label gets a new font named "Game Font"; the text defaults to empty.
        var label = Ui(name, parent, typeof(Text)).GetComponent<Text>();
        label.font = new Font("Game Font");
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button with an Image whose listeners are added in argument order, so a click runs them in
    /// that order.
    /// </summary>
    public static Button ButtonFor(string name, Transform parent, params UnityAction[] onClick)
    {
        var button = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        foreach (var action in onClick)
            button.onClick.AddListener(action);
        return button;
    }

    /// <summary>
    /// One child per digit, named "Digit 1", "Digit 2" and so on, each with an SVGFrameAnimator;
    /// Program.Show reads their frame indices back.
    /// </summary>
    public static SvgNumber Number(string name, Transform parent, int digits)
    {
        var number = Ui(name, parent, typeof(SvgNumber)).GetComponent<SvgNumber>();
        for (int i = 0; i < digits; i++)
            Ui("Digit " + (i + 1), number.transform, typeof(SVGFrameAnimator));
        return number;
    }

    /// <summary>
    /// Empty objects named by type and index: Blank&lt;Sprite&gt;(2) gives "Sprite 0" and "Sprite
    /// 1", and a count of 0 gives an empty array.
    /// </summary>
    static T[] Blank<T>(int count) where T : UnityEngine.Object, new() => Enumerable.Range(0, count).Select(i => new T { name = typeof(T).Name + " " + i }).ToArray();

    /// <summary>
    /// Three Image objects "Star 1" to "Star 3", all inactive until a menu turns on as many as the
    /// stars earned.
    /// </summary>
    static GameObject[] Stars(Transform parent) =>
        Enumerable.Range(1, 3).Select(i => Ui("Star " + i, parent, typeof(Image))).Select(s => { s.SetActive(false); return s; }).ToArray();

    /// <summary>The settings object with its language files, in every scene so each can start alone.</summary>
    public static void Common(float cameraSize = 5)
    {
        // With the holder dropped, the next Prefab call builds a new one in this scene instead of
        // using the last scene's.
        prefabs = null;
        var settings = Make("Settings", null, typeof(Settings));
        // The language files hang under Settings, and Settings keeps a reference to that object.
        var languages = Make("Language Files", settings.transform, typeof(SupportedLanguages)).GetComponent<SupportedLanguages>();
        languages.DefaultFont = new Font("Default Font");
        languages.SimplifiedChineseFont = new Font("Simplified Chinese Font");
        languages.TraditionalChineseFont = new Font("Traditional Chinese Font");
        languages.DefaultTitle = new Sprite { name = "Title" };
        languages.SimplifiedChineseTitle = new Sprite { name = "Title zh-s" };
        languages.TraditionalChineseTitle = new Sprite { name = "Title zh-t" };
        // Reads en, zh-s and zh-t from the Languages folder beside the program each time a scene
        // is built; a missing file throws.
        languages.LanguageFiles = new[] { "en", "zh-s", "zh-t" }
            .Select(code => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Languages", code + ".json"))) { name = code })
            .ToArray();
        settings.GetComponent<Settings>().LanguageFiles = languages.gameObject;
        Make("Text Assets", null, typeof(TextAssetManager));

        // Tagged MainCamera so Camera.main finds it, as Course relies on.
        var camera = MakeAt("Main Camera", new Vector3(0, 0, -10), typeof(Camera), typeof(AudioSource));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().orthographicSize = cameraSize;
    }

    // Scenes

    public static void MainMenu()
    {
        Common();
        var canvas = Ui("Canvas", null, typeof(Canvas)).transform;
        // The menu's Animator receives the Settings and About triggers from the buttons below.
        var menuObject = Ui("Main Menu", canvas, typeof(Animator));
        Make("Click", menuObject.transform, typeof(AudioSource));
        var menu = menuObject.AddComponent<MainMenu>();
        menu.Title = Ui("Title", canvas, typeof(Image)).GetComponent<Image>();

        var settingsPanel = Ui("Settings Panel", canvas).transform;
        menu.SettingsPanel = settingsPanel;
        menu.SettingsTitle = Label("Settings Title", settingsPanel);
        menu.CurrentLanguage = Label("Language Name", settingsPanel);
        menu.LanguageButton = ButtonFor("Language Button", settingsPanel, menu.ToggleLanguage);
        menu.SfxSlider = Ui("Sfx Slider", settingsPanel, typeof(Slider)).GetComponent<Slider>();
        menu.SfxSlider.onValueChanged.AddListener(menu.SfxVolumeChanged);
        menu.MusicSlider = Ui("Music Slider", settingsPanel, typeof(Slider)).GetComponent<Slider>();
        menu.MusicSlider.onValueChanged.AddListener(menu.MusicVolumeChanged);
        menu.FullscreenOption = Ui("Fullscreen", settingsPanel, typeof(Toggle)).GetComponent<Toggle>();
        // The group's one toggle that is on, as the settings' default.
        menu.FullscreenOption.isOn = true;
        menu.FullscreenOption.onValueChanged.AddListener(on => menu.SetFullscreen());
        menu.WindowedOption = Ui("Windowed", settingsPanel, typeof(Toggle)).GetComponent<Toggle>();
        // The two options form a toggle group.
        menu.WindowedOption.onValueChanged.AddListener(on => menu.FullscreenOption.isOn = !on);
        // Together with the listener above, each option sets the other to its opposite, so turning
        // one on turns the other off.
        menu.FullscreenOption.onValueChanged.AddListener(on => menu.WindowedOption.isOn = !on);

        var animator = menuObject.GetComponent<Animator>();
        // Declared before assignment so each lambda can disable the very button it belongs to,
        // after the trigger and the menu call have run.
        Button settingsButton = null, aboutButton = null;
        ButtonFor("Start Button", canvas, menu.StartGame);
        settingsButton = ButtonFor("Settings Button", canvas, () => animator.SetTrigger("Settings"), menu.OpenSettings, () => settingsButton.interactable = false);
        aboutButton = ButtonFor("About Button", canvas, () => animator.SetTrigger("About"), menu.OpenAbout, () => aboutButton.interactable = false);
        ButtonFor("Exit Button", canvas, menu.Exit);
        var fade = Ui("Fade", canvas, typeof(Image), typeof(FadeController));
        // Fade starts as fully transparent black.
        fade.GetComponent<Image>().color = new Color(0, 0, 0, 0);
    }

    public static void CourseSelect(Dictionary<int, int> courseCounts)
    {
        Common();
        var canvas = Ui("Canvas", null, typeof(Canvas)).transform;
        Label("Title", canvas);
        var background = Ui("Background", canvas, typeof(Image));
        var map = Ui("Map", canvas);
        var path = Ui("Path", map.transform);
        var comet = Ui("Comet", map.transform, typeof(Image));
        Make("Trail", comet.transform, typeof(ParticleSystem));

        // Twelve chapters in map order; chapter i + 1 gets the name "chapter_" plus its key.
        var chapterKeys = new[] { "awakening", "plutoids", "neptune", "uranus", "saturn", "jupiter", "asteroid_belt", "mars", "earth", "venus", "mercury", "sun" };
        var markers = new List<GameObject>();
        for (int i = 0; i < chapterKeys.Length; i++)
        {
            var marker = Ui("Chapter " + (i + 1), map.transform, typeof(Image), typeof(Chapter));
            // Markers sit 400 units apart along x: chapter 3 is at 800.
            marker.GetComponent<RectTransform>().anchoredPosition = new Vector2(i * 400, 0);
            var chapter = marker.GetComponent<Chapter>();
            chapter.Number = i + 1;
            chapter.Name = "chapter_" + chapterKeys[i];
            // Required stars go up by 3 per chapter: 0 for chapter 1, 3 for chapter 2, 33 for
            // chapter 12.
            chapter.RequiredStars = i * 3;
            // A chapter with no course files gets a count of 0.
            chapter.CourseCount = courseCounts.TryGetValue(i + 1, out var count) ? count : 0;
            // i / 11 runs from 0 to 1, so the theme colour goes from blue at chapter 1 to red at
            // chapter 12.
            chapter.ThemeColor = Color.Lerp(Color.blue, Color.red, i / 11f);
            chapter.CourseIcons = Blank<Sprite>(chapter.CourseCount);
            var locked = Ui("Locked", marker.transform, typeof(AudioSource), typeof(LockedChapter)).GetComponent<LockedChapter>();
            locked.Lock = Ui("Lock", locked.transform, typeof(Image));
            // A three-digit number under each marker.
            Number("Required Stars", marker.transform, 3).gameObject.AddComponent<RequiredStars>();
            markers.Add(marker);
            // Two path segments per chapter, named "1a" and "1b" for chapter 1.
            Ui("Path " + (i + 1) + "a", path.transform, typeof(Animator));
            Ui("Path " + (i + 1) + "b", path.transform, typeof(Animator));
        }

        var menu = Make("Course Select Menu", null, typeof(CourseSelectMenu)).GetComponent<CourseSelectMenu>();
        menu.RevealPathSfx = new AudioClip { name = "Reveal Path" };

        var chapters = map.AddComponent<ChapterList>();
        chapters.Count = chapterKeys.Length;
        chapters.Comet = comet;
        chapters.Markers = markers.ToArray();
        chapters.Path = path;
        chapters.Background = background;
        chapters.CameraMovementCurve = AnimationCurve.Linear(0, 0, 1, 1);
        chapters.CometMovementCurve = AnimationCurve.Linear(0, 0, 1, 1);
        ButtonFor("Next Button", canvas, chapters.NextChapter);
        ButtonFor("Previous Button", canvas, chapters.PreviousChapter);

        var courses = Ui("Courses", canvas, typeof(CourseList));
        // A fixed six course buttons; CourseList.Refresh hides those past the chapter's course
        // count.
        for (int i = 1; i <= 6; i++)
        {
            var course = Ui("Course " + i, courses.transform, typeof(Course), typeof(Image), typeof(Button)).GetComponent<Course>();
            course.GetComponent<Button>().onClick.AddListener(course.ShowInfo);
        }

        var info = Ui("Course Info", canvas, typeof(CourseInfoMenu)).GetComponent<CourseInfoMenu>();
        info.Dialog = Ui("Dialog", info.transform);
        info.Title = Label("Course Name", info.Dialog.transform);
        info.StarIcons = Stars(info.Dialog.transform);
        ButtonFor("Play Button", info.Dialog.transform, info.Play);
        ButtonFor("Close Button", info.Dialog.transform, () => info.Dialog.SetActive(false));
        // The dialog starts hidden; CourseInfoMenu.ShowDialog shows it and the Close button only
        // hides it again.
        info.Dialog.SetActive(false);

        Number("Total Stars", canvas, 3).gameObject.AddComponent<TotalStarCount>();
    }

    public static void LoadingScreen()
    {
        Common();
        var canvas = Ui("Canvas", null, typeof(Canvas)).transform;
        Ui("Progress", canvas, typeof(Image));
        Ui("Face", canvas, typeof(SVGImage));
        var loader = Ui("Loader", canvas, typeof(Animator), typeof(SceneLoader)).GetComponent<SceneLoader>();
        // The scene name is left blank in the editor, which stores it as an empty string.
        loader.SceneName = "";
        loader.LoadingFace = new SVGAsset { name = "Loading Face" };
        loader.DoneFace = new SVGAsset { name = "Done Face" };
    }

    /// <summary>A course scene from its course file, which is also the course's map.</summary>
    public static void Course(string courseFile)
    {
        // Course scenes use the larger camera size.
        Common(CameraSize);
        var camera = Camera.main.gameObject;
        camera.AddComponent<GameplayCameraController>();
        // The course file is parsed into MinimapFile and also kept whole as the course's map
        // asset.
        var data = JsonUtility.FromJson<MinimapFile>(courseFile);

        // A prefab, so it is inactive; CourseProperties keeps the reference.
        var systems = Prefab("Gameplay Systems");
        Make("Background", systems.transform, typeof(Renderer));
        var course = Make("Course", null, typeof(CourseProperties)).GetComponent<CourseProperties>();
        course.PAR = data.PAR;
        course.SecondStar = data.SecondStar;
        course.Map = new TextAsset(courseFile) { name = "Course Map" };
        course.Music = new AudioClip { name = "Course Music" };
        course.GameplaySystems = systems;
        Make("Music", null, typeof(BackgroundMusic));

        foreach (var wall in data.Walls)
        {
            // Each wall is an object at its origin, with edge points relative to it: origin (2, 1)
            // and vertex (5, 1) give point (3, 0).
            var edge = MakeAt("Wall", wall.Origin, typeof(EdgeCollider2D), typeof(LineRenderer));
            edge.tag = "Wall";
            edge.GetComponent<EdgeCollider2D>().points = wall.Vertices.Select(v => (Vector2)(v - wall.Origin)).ToArray();
        }
        // Planets and collectibles may be absent from the file; walls, player and goal are read
        // without such a check.
        foreach (var planet in data.Planets ?? new MinimapFile.MinimapObject[0])
            Planet(planet.Position, planet.Radius);
        Comet(data.Player.Position, data.Player.Radius);
        Wormhole(data.Goal.Position);
        foreach (var candy in data.Collectibles ?? new MinimapFile.MinimapObject[0])
            Candy(candy.Position);

        // The HUD scale uses the camera size Common has already set.
        Hud(camera);
        Make("Game State", null, typeof(InGameStateManager));
    }

    public static GravitySource Planet(Vector3 position, float radius)
    {
        var planet = MakeAt("Planet", position, typeof(CircleCollider2D), typeof(GravitySource));
        planet.GetComponent<CircleCollider2D>().radius = radius;
        var gravity = planet.GetComponent<GravitySource>();
        // Mass and range both scale with the radius: radius 2 gives mass 8 and range 8.
        gravity.Mass = 4 * radius;
        gravity.MaxRange = 4 * radius;
        return gravity;
    }

    public static GameObject Comet(Vector3 position, float radius)
    {
        var comet = MakeAt("Comet", position, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AudioSource), typeof(AffectedByGravity));
        // Tagged Player, with a gravity mass of 1.
        comet.tag = "Player";
        comet.GetComponent<CircleCollider2D>().radius = radius;
        comet.GetComponent<AffectedByGravity>().Mass = 1;
        var arrow = Make("Arrow", comet.transform);
        Make("Head", arrow.transform);
        Make("Body", arrow.transform);
        Make("Grab", comet.transform);
        Make("Bubble", comet.transform);
        var body = Make("Body", comet.transform, typeof(SVGRenderer), typeof(FacialExpressions));
        body.GetComponent<FacialExpressions>().Expressions = Blank<SVGAsset>(3);
        Make("Eye", comet.transform, typeof(LookAtMouse)).GetComponent<LookAtMouse>().Radius = 0.2f;
        Make("Glow", comet.transform, typeof(LookAtVelocity)).GetComponent<LookAtVelocity>().Radius = 0.3f;
        Make("Launch", comet.transform, typeof(ParticleSystem));
        Make("Trail", comet.transform, typeof(ParticleSystem));
        var slingshot = comet.AddComponent<Slingshot>();
        slingshot.BubbleCurve = AnimationCurve.Linear(0, 0, 1, 1);
        slingshot.PowerCurve = AnimationCurve.Linear(0, 0, 1, 1);
        slingshot.FartSounds = Blank<AudioClip>(1);
        // The burst effect is a prefab, so it stays inactive in the scene.
        slingshot.BurstEffects = new[] { Prefab("Burst", typeof(ParticleSystem)) };
        return comet;
    }

    public static Wormhole Wormhole(Vector3 position)
    {
        var goal = MakeAt("Wormhole", position, typeof(GravitySource));
        // Tagged Finish; its mass of 30 and range of 8 are the same on every course.
        goal.tag = "Finish";
        goal.GetComponent<GravitySource>().Mass = 30;
        goal.GetComponent<GravitySource>().MaxRange = 8;
        Make("Firework", Make("Fireworks", goal.transform).transform, typeof(ParticleSystem));
        var wormhole = goal.AddComponent<Wormhole>();
        wormhole.CourseClearSfx = new AudioClip { name = "Course Clear" };
        wormhole.PlayerEffect = Prefab("Player Sucked In", typeof(Animator));
        wormhole.RockyEffect = Prefab("Rocky Sucked In", typeof(Animator));
        return wormhole;
    }

    public static Candy Candy(Vector3 position)
    {
        var candyObject = MakeAt("Candy", position, typeof(CircleCollider2D), typeof(Animator));
        candyObject.tag = "Photon";
        // A trigger collider reports overlaps without a physical collision, so the comet passes
        // through candies.
        candyObject.GetComponent<CircleCollider2D>().isTrigger = true;
        Make("Body", candyObject.transform, typeof(SVGRenderer));
        var candy = candyObject.AddComponent<Candy>();
        candy.CollectEffect = Prefab("Candy Collected", typeof(ParticleSystem));
        candy.CollectSound = new AudioClip { name = "Collect" };
        candy.TimeLimitSprites = Blank<SVGAsset>(4);
        return candy;
    }

    /// <summary>The HUD: shots and PAR, the goal indicators, the minimap, and the pause and clear menus.</summary>
    static void Hud(GameObject camera)
    {
        // With camera size 16 and a screen 1080 pixels high, the scale below is 32 / 1080, about
        // 0.0296.
        var hud = Ui("HUD", null, typeof(Canvas), typeof(Animator));
        hud.tag = "HUD";
        // The scale Unity gives a camera-space canvas: the view's height over the screen's.
        hud.transform.localScale = Vector3.one * (2 * camera.GetComponent<Camera>().orthographicSize / Screen.height);
        var shots = Ui("Shots", hud.transform, typeof(Animator));
        // Two-digit shot count, with the two-digit PAR under a "Star" child.
        Number("Count", shots.transform, 2);
        Number("PAR", Ui("Star", shots.transform).transform, 2);
        shots.AddComponent<ShotsIndicator>();

        var collectibles = Ui("Collectibles", hud.transform).AddComponent<CollectiblesIndicator>();
        // One inactive indicator template per kind of collectible.
        collectibles.CandyPrefab = Prefab("Candy Indicator", typeof(RectTransform), typeof(Animator));
        collectibles.IceCreamPrefab = Prefab("Ice Cream Indicator", typeof(RectTransform), typeof(Animator));
        collectibles.RaceIndicatorPrefab = Prefab("Race Indicator", typeof(RectTransform), typeof(Animator));
        collectibles.AstronautPrefab = Prefab("Astronaut Indicator", typeof(RectTransform), typeof(Animator));
        collectibles.SuitcasePrefab = Prefab("Suitcase Indicator", typeof(RectTransform), typeof(Animator));
        collectibles.SatellitePrefab = Prefab("Satellite Indicator", typeof(RectTransform), typeof(Animator));

        // A root object of its own, drawing into the HUD's canvas.
        var indicators = Make("Target Indicators", null, typeof(TargetIndicatorManager)).GetComponent<TargetIndicatorManager>();
        indicators.Canvas = hud.GetComponent<Canvas>();
        indicators.GoalIndicator = Indicator("Goal Indicator");
        indicators.CollectibleIndicator = Indicator("Candy Target Indicator");
        indicators.ProjectileIndicator = Indicator("Projectile Indicator");

        var minimap = Ui("Minimap", Ui("Minimap Frame", hud.transform).transform);
        // Eight layer objects under the minimap, in this order.
        foreach (var part in new[] { "Player", "Goal", "AI", "Planets", "Walls", "Photons", "Projectiles", "Triggers" })
            Ui(part, minimap.transform);
        var map = minimap.AddComponent<CourseMinimap>();
        map.PlanetPrefab = Prefab("Planet Marker", typeof(RectTransform));
        map.PhotonPrefab = Prefab("Photon Marker", typeof(RectTransform));
        map.ProjectilePrefab = Prefab("Projectile Marker", typeof(RectTransform));
        map.TriggerPrefab = Prefab("Trigger Marker", typeof(RectTransform));
        map.TeleportPrefab = Prefab("Teleport Marker", typeof(RectTransform));
        // Wall markers are line renderers; the other markers are UI objects.
        map.WallPrefab = Prefab("Wall Marker", typeof(LineRenderer));
        map.ElectricWallPrefab = Prefab("Electric Wall Marker", typeof(LineRenderer));

        var inGameMenu = Make("In Game Menu", null, typeof(InGameMenu)).GetComponent<InGameMenu>();
        var pauseObject = Ui("Pause Menu", hud.transform, typeof(AudioSource));
        // Zero scale hides the pause menu while leaving it active.
        pauseObject.transform.localScale = Vector3.zero;
        Label("Title", pauseObject.transform);
        var scoreBar = Ui("Score Bar", pauseObject.transform);
        Label("Value", Ui("Time", scoreBar.transform).transform);
        Label("Value", Ui("Candy", scoreBar.transform).transform);
        var pause = pauseObject.AddComponent<PauseMenu>();
        pause.SfxVolume = Ui("Sfx Slider", pauseObject.transform, typeof(Slider)).GetComponent<Slider>();
        pause.SfxVolume.onValueChanged.AddListener(v => pause.UpdateSfxVolume());
        pause.MusicVolume = Ui("Music Slider", pauseObject.transform, typeof(Slider)).GetComponent<Slider>();
        pause.MusicVolume.onValueChanged.AddListener(v => pause.UpdateMusicVolume());
        // Resume saves the settings first, then hides the menu.
        ButtonFor("Resume Button", pauseObject.transform, pause.SaveSettings, inGameMenu.HideMenu);
        ButtonFor("Restart Button", pauseObject.transform, inGameMenu.Restart);

        var clear = Ui("Course Clear", hud.transform, typeof(CourseClearMenu)).GetComponent<CourseClearMenu>();
        clear.StarIcons = Stars(clear.transform);
        ButtonFor("Continue Button", clear.transform, clear.Continue);
    }

    /// <summary>
    /// An inactive indicator template with an "Icon" child.
    /// </summary>
    static GameObject Indicator(string name)
    {
        var indicator = Prefab(name, typeof(TargetIndicator));
        Make("Icon", indicator.transform);
        return indicator;
    }
}
