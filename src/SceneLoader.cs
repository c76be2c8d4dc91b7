using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using SVGImporter;

/// <summary>
/// Displays progress of loading scene and calls scene activation when scene data is available in memory.
/// Scene name is set in SceneLoadingHelper.NextSceneName static field.
/// </summary>
public class SceneLoader : MonoBehaviour
{
    public string SceneName;
    public SVGAsset LoadingFace;
    public SVGAsset DoneFace;

    RectTransform progressIndicator;
    AsyncOperation loadingOperation;
    SVGImage face;
    
    bool isLoading;
    float progress;

    // Use this for initialization
    void Start()
    {
        progressIndicator = GameObject.Find("Progress").transform as RectTransform;
        face = GameObject.Find("Face").GetComponent<SVGImage>();

        progress = 0;
        UpdateProgress();
    }

    // Update is called once per frame
    void Update()
    {
        // Takes the name from the static handoff only when none is set in the inspector, where a
        // blank field is an empty string. It starts at most once, guarded by isLoading.
        if (!isLoading && string.IsNullOrEmpty(SceneName))
        {
            SceneName = SceneLoadingHelper.NextSceneName;
        }

        if (!isLoading && !string.IsNullOrEmpty(SceneName))
        {
            StartLoading();
        }

        if (progressIndicator == null || loadingOperation == null)
            return;

        UpdateProgress();
    }

    /// <summary>
    /// Starts loading the scene.
    /// </summary>
    public void StartLoading()
    {
        isLoading = true;
        StartCoroutine(Loading());
    }

    /// <summary>
    /// Updates loading icon / proggress indicator
    /// </summary>
    void UpdateProgress()
    {
        if (loadingOperation != null)
        {
            // Eases toward the real progress, so the bar lags the operation.
            progress = Mathf.Lerp(progress, loadingOperation.progress, Time.deltaTime * 4);
        }
        else
        {
            progress = 0;
        }

        // Bar height is at most 75. With activation held back, progress stops at 0.9, which is
        // 67.5.
        progressIndicator.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 75 * Mathf.Clamp01(progress));
    }

    IEnumerator Loading()
    {
        face.vectorGraphics = LoadingFace;
        yield return new WaitForSecondsRealtime(0.25f);
        loadingOperation = SceneManager.LoadSceneAsync(SceneName, LoadSceneMode.Single);
        // Holding activation lets the done animation play first. Unity reports 0.9 once loading
        // data is ready.
        loadingOperation.allowSceneActivation = false;

        yield return new WaitWhile(() => loadingOperation.progress < 0.9f);

        var animator = GetComponent<Animator>();
        animator.SetBool("Done", true);

        UpdateProgress();
        yield return new WaitForSecondsRealtime(.3f);

        face.vectorGraphics = DoneFace;

        UpdateProgress();
        yield return new WaitForSecondsRealtime(1.3f);

        // The scene handle is taken before activation so it can be made active afterwards.
        var scene = SceneManager.GetSceneByName(SceneName);
        loadingOperation.allowSceneActivation = true;

        yield return new WaitUntil(() => loadingOperation.isDone);
        
        SceneManager.SetActiveScene(scene);
    }
}
