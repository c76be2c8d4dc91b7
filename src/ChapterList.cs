/*
 * Drives the chapter map. Markers are sorted by chapter number, and the stars spent decide how
 * many chapters and path segments are unlocked. Each frame, Update slides the chapter strip, comet
 * and background between the current and target markers. NextChapter and PreviousChapter choose a
 * target and start a timed move. When the move ends, Update calls SelectChapter, which makes the
 * target current and pushes its data into the CourseList. A locked chapter the player can afford
 * is opened by a coroutine, which blocks input while it spends stars, saves and plays the reveal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChapterList : MonoBehaviour
{
    private class Constants
    {
        /// <summary>
        /// movementTime gains this times deltaTime each frame, so a full move takes about 0.6 s;
        /// moves that start partway through, from ResolveMovementTime, finish sooner.
        /// </summary>
        public const float MovementSpeed = 1.666f; // Duration is 1 / Speed
    }

    /// <summary>
    /// Added to both the comet and the strip position in Update; ResolveMovementTime also divides
    /// it by the travel distance to choose where a move starts on the camera curve.
    /// </summary>
    public float CameraOffsetX { get; set; }

    public int Progress;
    public int Count;
    public int LastPlayedChapter;
    public int LastPlayedCourse;
    public GameObject Comet;
    public GameObject[] Markers;
    public GameObject Path;
    public GameObject Background;
    public AnimationCurve CameraMovementCurve;
    public AnimationCurve CometMovementCurve;

    public bool IsMoving { get { return isMoving; } }

    TextAssetManager textAssets;
    RectTransform comet;
    Transform[] markers;
    ParticleSystem trail;
    Transform[] path;
    int currentChapter;
    RectTransform currentMarker;
    /// <summary>
    /// Null while idle; set by NextChapter or PreviousChapter and cleared again by SelectChapter.
    /// </summary>
    RectTransform targetMarker;
    RectTransform chapters;
    Transform background;
    bool isPlayerInputDisabled;
    bool isMoving;
    bool isMovingLeft;
    /// <summary>
    /// Progress through the current move, kept in 0..1.
    /// </summary>
    float movementTime;
    bool jumpToPreviouslyPlayed;
    CourseSelectMenu menu;

    void Start()
    {
        menu = FindObjectOfType<CourseSelectMenu>();
        Time.timeScale = 1.0f;
        textAssets = FindObjectOfType<TextAssetManager>();
        comet = Comet.transform as RectTransform;
        // Index order now matches chapter order, which the neighbour scans in NextChapter and
        // PreviousChapter depend on.
        markers = Markers.OrderBy(m => m.GetComponent<Chapter>().Number).Select(m => m.transform).ToArray();
        trail = comet.GetComponentInChildren<ParticleSystem>();
        path = GetPath();

        chapters = transform as RectTransform;
        background = Background.transform;
        // Makes the first Update select the last played chapter, once.
        jumpToPreviouslyPlayed = true;

        // Passing true snaps the path segments to their final state on load instead of animating
        // them.
        UpdateProgress(true);

        // Paired with the removal in OnDestroy so the global event does not keep a destroyed list
        // subscribed.
        EventManager.GlobalEvents.OnStarCountChanged += GlobalEvents_OnStarCountChanged;
    }

    private void OnDestroy()
    {
        EventManager.GlobalEvents.OnStarCountChanged -= GlobalEvents_OnStarCountChanged;
    }

    private Transform[] GetPath()
    {
        var path = Path.transform;
        var list = new List<Transform>();
        for (var i = 0; i < path.childCount; i++)
        {
            list.Add(path.GetChild(i));
        }

        return list.ToArray();
    }

    /// <summary>
    /// Progress counts the markers whose RequiredStars is at most UsedStars, clamped to 0..Count;
    /// each marker that qualifies counts, even if its requirement is the same as another's.
    /// </summary>
    public void UpdateProgress(bool skipAnimation = false)
    {
        var progress = 0;
        foreach (var marker in markers)
        {
            var chapter = marker.GetComponent<Chapter>();
            if (SaveState.Current.UsedStars >= chapter.RequiredStars)
            {
                progress++;
            }
        }


        progress = Mathf.Clamp(progress, 0, Count);

        Progress = progress;
        for (int i = 0; i < path.Length; i++)
        {
            // Segment 0 plus two segments per unlocked chapter are shown; for example, progress 2
            // reveals segments 0 to 4.
            var visible = i <= progress * 2;
            var animator = path[i].gameObject.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetBool("IsHidden", !visible);
                // When skipping, the Show or Hidden state is played from its end (normalized time
                // 1); otherwise only the IsHidden bool changes, and the animator plays the
                // transition.
                if (skipAnimation)
                {
                    if (visible)
                    {
                        animator.Play("Show", 0, 1.0f);
                    }
                    else
                    {
                        animator.Play("Hidden", 0, 1.0f);
                    }
                }
            }
        }
    }

    void Update()
    {
        if (jumpToPreviouslyPlayed)
        {
            jumpToPreviouslyPlayed = false;
            var chapterNumber = 1;
            var lastPlayedId = SaveState.Current.LastPlayedCourseId;
            // Ids look like "chapter-course"; the part before the first '-' is the chapter, so
            // "3-2" selects chapter 3, and without a usable id chapter 1 is kept.
            if (!string.IsNullOrEmpty(lastPlayedId) && lastPlayedId.Contains('-'))
            {
                int.TryParse(lastPlayedId.Split('-').First(), out chapterNumber);
            }

            // This caps the choice at the unlocked count; for example, a saved chapter 5 with
            // Progress 3 selects chapter 3. A marker with the resulting number must exist, because
            // First throws otherwise.
            chapterNumber = Mathf.Min(Mathf.Min(Progress, chapterNumber), Count + 1);
            var chapter = markers
                .Select(m => m.GetComponent<Chapter>())
                .First(m => m.Number == chapterNumber);
            SelectChapter(chapter);
        }

        // The same vertical offset is added to both marker positions and to the comet.
        var offset = new Vector2(0, -95);
        if (isMoving)
        {
            movementTime = Mathf.Clamp01(movementTime + Time.deltaTime * Constants.MovementSpeed);
            if (movementTime >= 1.0f)
            {
                isMoving = false;
            }
        }

        // target is the current marker and source is the marker being moved to; the strip starts
        // at target.x and travels distanceX left or right as the ratio goes from 0 to 1.
        var target = currentMarker.anchoredPosition + offset;
        var source = ((targetMarker == null) ? currentMarker.anchoredPosition : targetMarker.anchoredPosition) + offset;
        var distanceX = Mathf.Abs(source.x - target.x);
        // Once the move has finished, the ratio is forced to exactly 1 whatever the curve's final
        // value is.
        var cameraRatio = movementTime >= 1.0f ? 1.0f : CameraMovementCurve.Evaluate(Mathf.Clamp01(movementTime));
        var cometRatio = movementTime >= 1.0f ? 1.0f : CometMovementCurve.Evaluate(Mathf.Clamp01(movementTime));
        var leftOrRight =  isMovingLeft ? -1 : 1;
        // Example: current x 100, destination x 400, moving right, ratio 0.5 gives -20 + 100 + 150
        // + CameraOffsetX = 230 + CameraOffsetX.
        var cometX = -20 + target.x + leftOrRight * cometRatio * distanceX + CameraOffsetX;
        var chapterX = -20 + target.x + leftOrRight * cameraRatio * distanceX + CameraOffsetX;

        comet.anchoredPosition = new Vector2(cometX, 0) + offset;
        // The strip moves by the negative of the camera x, so the map pans under a fixed view.
        chapters.anchoredPosition = new Vector3(-chapterX, 0);
        // The background follows 1% of the strip's movement, which gives a parallax effect.
        background.localPosition = new Vector3(chapters.localPosition.x * 0.01f, background.localPosition.y, background.localPosition.z);

        // Update trails
        var emission = trail.emission;
        if (Progress == 0)
        {
            emission.rateOverTime = 0;
        }
        else if (isMoving)
        {
            emission.rateOverTime = 80;
        }
        else
        {
            emission.rateOverTime = 0;
            // This is where a finished move is committed: the target becomes current through
            // SelectChapter, which also clears targetMarker so the check does not fire again.
            if (movementTime >= 1.0f && targetMarker != null && currentMarker != targetMarker)
            {
                var chapter = targetMarker.gameObject.GetComponent<Chapter>();
                if (chapter.Number != currentChapter)
                {
                    SelectChapter(chapter);
                }
            }
        }
    }

    /// <summary>
    /// Scans markers in ascending order; only chapters numbered up to Min(Progress + 1, Count + 1)
    /// can be reached, and the first reachable marker after the current one becomes the target. For
    /// example, with Progress 2 and Count 5, chapters 1 to 3 can be reached, so from chapter 3
    /// nothing happens.
    /// </summary>
    public void NextChapter()
    {
        if (isPlayerInputDisabled || isMoving)
        {
            return;
        }

        var shouldSet = false;
        for (var i = 0; i < markers.Length; i++)
        {
            var unlockedChapter = Mathf.Min(Progress + 1, Count + 1);
            if (markers[i].GetComponent<Chapter>().Number <= unlockedChapter)
            {
                if (shouldSet)
                {
                    targetMarker = markers[i] as RectTransform;
                    var source = currentMarker.anchoredPosition;
                    var target = targetMarker.anchoredPosition;
                    var distanceX = Mathf.Abs(source.x - target.x);
                    movementTime = ResolveMovementTime(distanceX);
                    isMoving = true;
                    isMovingLeft = false;
                    return;
                }
                else if (markers[i] == currentMarker)
                {
                    shouldSet = true;
                }
            }
        }
    }

    /// <summary>
    /// Mirror of NextChapter: it scans in descending order and sets a leftward move to the nearest
    /// reachable marker before the current one.
    /// </summary>
    public void PreviousChapter()
    {
        if (isPlayerInputDisabled || isMoving)
        {
            return;
        }

        var shouldSet = false;
        for (var i = markers.Length-1; i >= 0; i--)
        {
            var unlockedChapter = Mathf.Min(Progress + 1, Count + 1);
            if (markers[i].GetComponent<Chapter>().Number <= unlockedChapter)
            {
                if (shouldSet)
                {
                    targetMarker = markers[i] as RectTransform;
                    var source = currentMarker.anchoredPosition;
                    var target = targetMarker.anchoredPosition;
                    var distanceX = Mathf.Abs(source.x - target.x);
                    movementTime = ResolveMovementTime(distanceX);

                    isMoving = true;
                    isMovingLeft = true;
                    return;
                }
                else if (markers[i] == currentMarker)
                {
                    shouldSet = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first t, in steps of 0.01, at which the camera curve exceeds |CameraOffsetX /
    /// distance|, otherwise 0. For example, offset 50 and distance 200 give a ratio of 0.25. A
    /// distance of 0 gives an infinite ratio, or NaN when the offset is also 0, and no curve value
    /// exceeds either, so the result is 0.
    /// </summary>
    float ResolveMovementTime(float distanceX)
    {
        var ratio = Mathf.Abs(CameraOffsetX / distanceX);
        for (var t = 0.0f; t < 1.0f; t += 0.01f)
        {
            if (CameraMovementCurve.Evaluate(t) > ratio)
            {
                return t;
            }
        }

        return 0;
    }

    private void GlobalEvents_OnStarCountChanged(int count)
    {
    }

    /// <summary>
    /// Makes this chapter current, sets the title from the text assets, and feeds the chapter's
    /// data to the CourseList. Course progress is -1 for a chapter that stays locked and
    /// CourseCount for an unlocked one.
    /// </summary>
    void SelectChapter(Chapter chapter)
    {
        currentChapter = chapter.Number;
        currentMarker = chapter.transform as RectTransform;
        targetMarker = null;
        GameObject.Find("Title").GetComponent<Text>().text = textAssets.GetString(chapter.Name);
        var courses = FindObjectOfType<CourseList>();
        var lockedChapter = chapter.GetComponentInChildren<LockedChapter>();
        courses.Chapter = currentChapter;
        courses.Count = chapter.CourseCount;
        courses.ThemeColor = chapter.ThemeColor;
        courses.CourseIcons = chapter.CourseIcons;
        if (lockedChapter != null && lockedChapter.IsLocked) {
            if (SaveState.Current.TotalStars >= chapter.RequiredStars)
            {
                // The coroutine refreshes the course list itself, so the Refresh below is skipped.
                StartCoroutine(UnlockChapter(chapter, courses, lockedChapter));
                return;
            }
            else
            {
                courses.Progress = -1;
            }
        }
        else
        {
            courses.Progress = chapter.CourseCount;
        }

        courses.Refresh();
    }

    /// <summary>
    /// Only runs when TotalStars covers the highest requirement up to this chapter. Input stays
    /// disabled throughout, so NextChapter and PreviousChapter ignore presses until the end.
    /// </summary>
    IEnumerator UnlockChapter(Chapter chapter, CourseList courses, LockedChapter lockedChapter)
    {
        var requiredStars = CalculateRequiredStars(chapter.Number);
        if (SaveState.Current.TotalStars < requiredStars)
        {
            yield break;
        }

        isPlayerInputDisabled = true;
        courses.Progress = -1;
        courses.Refresh();
        yield return new WaitForSeconds(1.0f);

        // UsedStars is raised to the requirement, never lowered.
        if (SaveState.Current.UsedStars < requiredStars)
        {
            SaveState.Current.UsedStars = requiredStars;
        }

        if (Progress < 12)
        {
            Progress++;
        }
        lockedChapter.UnlockIfConditionsMet();
        // Recounts Progress from the raised UsedStars, and because skipAnimation is false the path
        // animators play their reveal transitions.
        UpdateProgress();
        SaveState.Current.Save();
        // The waits and the reveal sound happen only while Progress is at most Count.
        if (Progress <= Count)
        {
            yield return new WaitForSeconds(1.5f);
            lockedChapter.GetComponent<AudioSource>().PlayOneShot(menu.RevealPathSfx);
            yield return new WaitForSeconds(1.6f);
        }
        courses.Progress = chapter.CourseCount;
        courses.Refresh();
        isPlayerInputDisabled = false;
    }

    /// <summary>
    /// Highest RequiredStars among chapters numbered up to chapterNo, or 0 if there are none. For
    /// example, requirements 0, 10 and 8 for chapters 1 to 3 give 10 for chapter 3.
    /// </summary>
    int CalculateRequiredStars(int chapterNo)
    {
        var required = 0;

        foreach (var marker in markers)
        {
            var chapter = marker.GetComponent<Chapter>();
            if (chapter.Number <= chapterNo)
            {
                required = Mathf.Max(required, chapter.RequiredStars);
            }
        }

        return required;
    }
}
