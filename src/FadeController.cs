using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades its Image to opaque over a second of unscaled time.
/// </summary>
public class FadeController : MonoBehaviour
{
    public void BeginFadeOut()
    {
        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeOut()
    {
        var image = GetComponent<Image>();
        for (float alpha = 0; alpha < 1; alpha += Time.unscaledDeltaTime)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
            yield return null;
        }

        image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
    }
}
