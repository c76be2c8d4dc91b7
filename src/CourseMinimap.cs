/*
 * Draws a UI minimap of a course from a JSON course description and keeps its markers in step with
 * the scene. Awake finds the player, the AI-tagged object and the named marker and container
 * children, then loads the description from MinimapFile or from the course's map. Refresh rebuilds
 * every generated marker: it derives a scale and origin from the bounding box of the wall
 * vertices, instantiates walls, planets, photons, projectiles, triggers, electric walls and
 * teleports, and pairs scene objects with their markers by matching positions. Update rebuilds
 * when the camera's pixel rect changes and, unless IsStatic is set, moves the player and AI
 * markers, hides markers of collected photons and updates the paired moving objects.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Newtonsoft.Json;


/// <summary>
/// Creates a dynamically updating minimap based on a course data file and an invisible minimap prefab
/// </summary>
public class CourseMinimap : MonoBehaviour
{
    /// <summary>
    /// If enabled, this minimap will only generate walls based on the map it is loaded with, none of the other
    /// objects will update.
    /// This is useful for "last track" displays
    /// 
    /// Auto resize will size the window so everything fits within itself, with no padding.
    /// </summary>
    public bool IsStatic, AutoResize;

    public TextAsset MinimapFile;

    public GameObject PlanetPrefab;
    public GameObject WallPrefab;
    public GameObject PhotonPrefab;
    public GameObject ProjectilePrefab;
    public GameObject TriggerPrefab;

    public GameObject ElectricWallPrefab;
    public GameObject TeleportPrefab;

    public MinimapFile DataFile
    {
        // Parsed course data, null until LoadMinimapFile has read an asset.
        get { return storedData; }
    }

    /// <summary>
    /// Set by Refresh: a scene position p maps to the local marker position gameOrigin + p *
    /// gameScale, which equals (p - map center) * gameScale.
    /// </summary>
    private float gameScale;
    private Vector3 gameOrigin;

    private Transform playerMarker, goalMarker, rockyMarker, planetsContainer, wallsContainer, photonsContainer;
    private Transform projectilesContainer, triggersContainer;
    /// <summary>
    /// Pairs built by Refresh; Update uses them to hide collectible markers and to move or show
    /// moving-object markers.
    /// </summary>
    private ObjectMapping[] collectibleMap, movingObjectsMap;

    private Transform player, rocky;

    private Rect screenRect;

    private MinimapFile storedData;

    private void Awake()
    {
        // An object tagged Player must exist, since its transform is read without a null check.
        player = GameObject.FindGameObjectWithTag("Player").transform;

        var aiPlayer = GameObject.FindGameObjectWithTag("AI");
        if (aiPlayer != null)
        {
            rocky = aiPlayer.transform;
        }

        screenRect = Camera.main.pixelRect;

        playerMarker = transform.Find("Player");
        goalMarker = transform.Find("Goal");
        rockyMarker = transform.Find("AI");

        // Without an AI object the AI marker is hidden, and Update skips it because rocky is null.
        if (rocky == null && rockyMarker != null)
        {
            rockyMarker.gameObject.SetActive(false);
        }

        planetsContainer = transform.Find("Planets");
        wallsContainer = transform.Find("Walls");
        photonsContainer = transform.Find("Photons");
        projectilesContainer = transform.Find("Projectiles");
        triggersContainer = transform.Find("Triggers");

        // A file assigned in the inspector takes precedence over the map of the CourseProperties
        // in the scene.
        if (MinimapFile != null)
        {
            LoadMinimapFile(MinimapFile);
        }
        else
        {
            var course = FindObjectOfType<CourseProperties>();
            if (course != null)
            {
                LoadMinimapFile(course.Map);
            }
        }
    }

    private void Update()
    {
        // A changed camera pixel rect rebuilds the map even when IsStatic is set, because the
        // early return comes after this check.
        if (Camera.main.pixelRect != screenRect)
        {
            screenRect = Camera.main.pixelRect;
            Refresh();
        }

        if (IsStatic)
            return;

        playerMarker.localPosition = gameOrigin + player.transform.position * gameScale;
        playerMarker.rotation = player.rotation;

        if (rocky != null && rockyMarker.gameObject.activeInHierarchy)
        {
            rockyMarker.localPosition = gameOrigin + rocky.transform.position * gameScale;
        }

        if (collectibleMap != null)
        {
            foreach (var collectible in collectibleMap)
            {
                // Markers are only ever hidden here; a photon that becomes active again keeps its
                // marker hidden.
                if (!collectible.InGame.activeInHierarchy && collectible.Marker.activeInHierarchy)
                {
                    collectible.Marker.SetActive(false);
                }
            }
        }

        if (movingObjectsMap != null)
        {
            foreach (var movingObject in movingObjectsMap)
            {
                if (movingObject.UpdateVisibility)
                {
                    // GetIsVisible must be set on any mapping with UpdateVisibility, as it is
                    // invoked without a null check.
                    bool isVisible = movingObject.GetIsVisible.Invoke();
                    movingObject.Marker.SetActive(isVisible);
                }
                if (movingObject.UpdatePosition)
                {
                    movingObject.Marker.transform.localPosition = gameOrigin + movingObject.InGame.transform.position * gameScale;
                }
                if (movingObject.UpdateRotation)
                {
                    movingObject.Marker.transform.rotation = movingObject.InGame.transform.rotation;
                }
            }
        }
    }

    public void LoadMinimapFile(TextAsset asset)
    {
        // A missing asset disables the whole minimap object instead of drawing an empty map.
        if (asset == null)
        {
            gameObject.SetActive(false);

            return;
        }
        else
        {
            gameObject.SetActive(true);
        }

        storedData = JsonUtility.FromJson<MinimapFile>(asset.text);

        Refresh();
    }

    private void DestroyChildren(Transform parent)
    {
        // Destroy takes effect at the end of the frame, so the old children still exist for the
        // rest of Refresh.
        foreach (Transform child in parent)
        {
            Destroy(child.gameObject);
        }
    }

    public void Refresh()
    {
        var mapData = storedData;

        if (mapData == null)
            return;

        DestroyChildren(wallsContainer);
        DestroyChildren(projectilesContainer);
        DestroyChildren(planetsContainer);
        DestroyChildren(photonsContainer);
        DestroyChildren(triggersContainer);

        var rect = (transform as RectTransform).rect;
        // Only wall vertices define the map area, so objects outside the walls can land outside
        // the rect; LINQ's Min throws if there are no wall vertices at all.
        var pointSets = mapData.Walls.Select((w) => w.Vertices.ToArray()).ToArray();
        Rect mapArea = GetMapArea(pointSets);

        // Uses the tighter axis so the whole area fits: walls spanning 20 by 10 units in a 200 by
        // 200 rect give min(10, 20) = 10, and with center (10, 5) the origin is (-100, -50), so
        // the corner (20, 10) maps to (100, 50).
        gameScale = Math.Min(rect.width / mapArea.width, rect.height / mapArea.height);
        gameOrigin = -mapArea.center * gameScale;

        RectTransform parentRect = transform.parent as RectTransform;

        // Resizes the parent to the map's aspect ratio along its shorter axis: a 20 by 10 map in a
        // rect 200 wide sets the parent height to 100.
        if (AutoResize)
        {
            if (mapArea.height < mapArea.width)
            {
                parentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.width * (mapArea.height / mapArea.width));
            }
            else
            {
                parentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.height * (mapArea.width / mapArea.height));
            }
        }

        for (int i = 0; i < pointSets.Length; i++)
        {
            // Normalizing divides (p - center) by the larger map side and this multiplies it back,
            // so wall points end up at (p - center) * gameScale like every other marker, with z
            // dropped.
            float wallScale = Mathf.Max(mapArea.width, mapArea.height);
            var points = NormalizePoints(pointSets[i], mapArea).Select(p => new Vector3(p.x, p.y) * wallScale * gameScale).ToList();
            var newWall = Instantiate(WallPrefab, wallsContainer);

            newWall.layer = wallsContainer.gameObject.layer;

            var renderer = newWall.transform.GetComponent<LineRenderer>();

            renderer.positionCount = points.Count;
            renderer.SetPositions(points.ToArray());
            // Unity's Vector3 equality is approximate, so a wall whose last vertex repeats the
            // first is drawn as a closed loop.
            renderer.loop = points.First() == points.Last();
        }

        playerMarker.localPosition = gameOrigin + mapData.Player.Position * gameScale;
        goalMarker.localPosition = gameOrigin + mapData.Goal.Position * gameScale;

        foreach (var planet in mapData.Planets ?? new MinimapFile.MinimapObject[0])
        {
            var newPlanet = Instantiate(PlanetPrefab, planetsContainer);
            var rectTransform = (RectTransform)newPlanet.transform;
            var radius = planet.Radius;

            // Each planet marker is 1.5 times the scaled radius on each side, so radius 2 at scale
            // 10 gives 30 units.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, radius * gameScale * 1.5f);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, radius * gameScale * 1.5f);

            rectTransform.localPosition = gameOrigin + planet.Position * gameScale;
        }
                
        var indicatorsList = new List<ObjectMapping>();

        foreach (var photon in mapData.Collectibles ?? new MinimapFile.MinimapObject[0])
        {
            var newPhoton = Instantiate(PhotonPrefab, photonsContainer);

            newPhoton.transform.localPosition = gameOrigin + photon.Position * gameScale;

            // Collected photons are inactive and not found by tag, so those of the last refresh are
            // searched too, and Update hides their new markers.
            foreach (var inGamePhoton in GameObject.FindGameObjectsWithTag("Photon").Union(collectibleMap?.Select(c => c.InGame) ?? new GameObject[0]))
            {
                // Union removes duplicates, so a photon that is both active and in the old map is
                // paired only once; pairing requires the file position to match the scene
                // position.
                if (inGamePhoton.transform.position == photon.Position)
                {
                    indicatorsList.Add(new ObjectMapping()
                    {
                        InGame = inGamePhoton,
                        Marker = newPhoton
                    });
                }
            }
        }

        // Replaces the old pairs; a photon marker with no matching scene object is never hidden.
        collectibleMap = indicatorsList.ToArray();

        var movingObjectsList = new List<ObjectMapping>();

        foreach (var projectile in mapData.Projectiles ?? new MinimapFile.MinimapObject[0])
        {
            var newProjectile = Instantiate(ProjectilePrefab, projectilesContainer);

            newProjectile.transform.localPosition = gameOrigin + projectile.Position * gameScale;

            // Matching uses the file positions, so a projectile that has already moved from its
            // listed position gets no pair and its marker stays at the listed position.
            foreach (var inGameProjectile in GameObject.FindGameObjectsWithTag("Projectile"))
            {
                if (inGameProjectile.transform.position == projectile.Position)
                {
                    movingObjectsList.Add(new ObjectMapping()
                    {
                        InGame = inGameProjectile,
                        Marker = newProjectile,
                        UpdateRotation = false,
                        UpdatePosition = true,
                        UpdateVisibility = false,
                    });
                }
            }
        }

        // Trigger markers are placed once and never paired with scene objects.
        foreach (var trigger in mapData.Triggers ?? new MinimapFile.MinimapObject[0])
        {
            var newTrigger = Instantiate(TriggerPrefab, triggersContainer);

            newTrigger.transform.localPosition = gameOrigin + trigger.Position * gameScale;
        }

        foreach (var wall in mapData.ElectricWalls ?? new MinimapFile.MinimapWall[0])
        {
            float wallScale = Mathf.Max(mapArea.width, mapArea.height);
            var points = NormalizePoints(wall.Vertices, mapArea).Select(p => new Vector3(p.x, p.y) * wallScale * gameScale).ToList();
            var newWall = Instantiate(ElectricWallPrefab, wallsContainer);

            newWall.layer = wallsContainer.gameObject.layer;

            var renderer = newWall.transform.GetComponent<LineRenderer>();

            renderer.positionCount = points.Count;
            renderer.SetPositions(points.ToArray());
            renderer.loop = false;

            // Fences pair by their transform position equaling the wall's Origin; only moving
            // fences have position and rotation followed, and each paired fence's marker shows
            // only while IsOn is true.
            ElectricFence[] inGameElectricWalls = FindObjectsOfType<ElectricFence>();

            foreach (var inGameElectricWall in inGameElectricWalls)
            {
                if (inGameElectricWall.transform.position == wall.Origin)
                {
                    // The lambda captures this iteration's fence, since C# gives each foreach
                    // iteration its own variable.
                    movingObjectsList.Add(new ObjectMapping()
                    {
                        InGame = inGameElectricWall.gameObject,
                        Marker = newWall,
                        UpdateRotation = inGameElectricWall.IsMoving,
                        UpdatePosition = inGameElectricWall.IsMoving,
                        UpdateVisibility = true,
                        GetIsVisible = () => inGameElectricWall.IsOn
                    });
                }
            }
        }

        foreach(var teleport in mapData.Teleports ?? new MinimapFile.MinimapObject[0])
        {
            // Teleport markers go into the planets container, so the next Refresh destroys them
            // along with the planets.
            var newTeleport = Instantiate(TeleportPrefab, planetsContainer);
            var rectTransform = (RectTransform)newTeleport.transform;

            rectTransform.localPosition = gameOrigin + teleport.Position * gameScale;
        }


        movingObjectsMap = movingObjectsList.ToArray();

        var canvas = GetComponentInParent<Canvas>();

        if (canvas != null)
        {
            // Puts every renderer and canvas under the minimap on the parent canvas's sorting
            // layer, 100 orders above it.
            SetSortingLayerRecursive(canvas.sortingLayerID, canvas.sortingOrder + 100);
        }

        if (IsStatic)
        {
            // Static maps stop all child animations once built.
            var animators = GetComponentsInChildren<Animator>();
            foreach (var anim in animators)
            {
                anim.enabled = false;
            }
        }
    }

    /// <summary>
    /// Pairs a scene object with its minimap marker; the flags say which properties Update copies
    /// each frame.
    /// </summary>
    struct ObjectMapping
    {
        public GameObject Marker;
        public GameObject InGame;
        public bool UpdateRotation, UpdatePosition, UpdateVisibility;
        public Func<bool> GetIsVisible;
    }

    private struct RadiusPosition
    {
        public Vector2 Position;
        public float Radius;
    }

    /// <summary>
    /// Walks the hierarchy depth first from the given object, or from this one when none is passed,
    /// setting both Renderer and Canvas sorting on each node.
    /// </summary>
    private void SetSortingLayerRecursive(int sortingLayerId, int orderInLayer, GameObject gameObject = null)
    {
        GameObject root = gameObject ?? this.gameObject;

        Renderer renderer = root.GetComponent<Renderer>();
        Canvas canvas = root.GetComponent<Canvas>();

        if (renderer != null)
        {
            renderer.sortingLayerID = sortingLayerId;
            renderer.sortingOrder = orderInLayer;
        }

        if (canvas != null)
        {
            canvas.sortingLayerID = sortingLayerId;
            canvas.sortingOrder = orderInLayer;
        }

        for (int i = 0; i < root.transform.childCount; i++)
        {
            GameObject child = root.transform.GetChild(i).gameObject;

            SetSortingLayerRecursive(sortingLayerId, orderInLayer, child);
        }
    }

    private Rect GetMapArea(Vector3[][] wallPoints)
    {
        // Bounding box of all wall vertices in the XY plane; z is ignored.
        var points = wallPoints.SelectMany(p => p).ToArray();

        return new Rect(
            points.Min(p => p.x),
            points.Min(p => p.y),
            points.Max(p => p.x) - points.Min(p => p.x),
            points.Max(p => p.y) - points.Min(p => p.y));
    }

    private Vector3 NormalizePoint(Vector3 point, Rect mapArea)
    {
        return NormalizePoints(new[] { point }, mapArea)[0];
    }

    private Vector3[] NormalizePoints(Vector3[] points, Rect mapArea)
    {
        // Maps each point to its offset from the map center in units of the larger map side, so
        // map points fall within -0.5 to 0.5 on that axis; z becomes 0.
        var normalized = new Vector3[points.Length];

        Vector2 center = mapArea.center;
        float mapWidth = mapArea.width;
        float mapHeight = mapArea.height;
        float maxDimension = Mathf.Max(mapWidth, mapHeight);

        for (int i = 0; i < points.Length; i++)
        {
            Vector3 point = points[i];

            normalized[i] = new Vector3(
                (point.x - center.x) / maxDimension,
                (point.y - center.y) / maxDimension);
        }

        return normalized;
    }
}
