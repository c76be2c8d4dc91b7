/*
 * Scene switching helpers. Both coroutines load synchronously and reset Time.timeScale to 1, so a
 * paused game resumes in the new scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoadingHelper
{
    public static string NextSceneName;

    public IEnumerator RestartScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex, LoadSceneMode.Single);

        Time.timeScale = 1f;

        yield return null;
    }

    /// <summary>
    /// Loads intermmediate scene which displays loading message and then loads required scene
    /// </summary>
    /// <param name="sceneName"></param>
    /// <returns></returns>
    public IEnumerator LoadScene(string sceneName)
    {
        // The static name is the handoff read by SceneLoader in the loading-screen scene, which
        // then loads the requested scene.
        NextSceneName = sceneName;

        SceneManager.LoadScene("Scene-LoadingScreen", LoadSceneMode.Single);

        Time.timeScale = 1f;

        yield return null;
    }

    /// <summary>
    /// Returns the first match found under the scene's root objects in their listed order, or
    /// default when none has the component.
    /// </summary>
    TComponent FindObjectFromSceneByType<TComponent>(Scene scene)
    {
        foreach (var root in scene.GetRootGameObjects())
        {
            var component = root.GetComponentInChildren<TComponent>();
            if (component != null)
            {
                return component;
            }
        }

        return default(TComponent);
    }
}
