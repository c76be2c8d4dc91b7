/*
 * Blends the SVG renderer's color from Color0 to Color1 by Value, which ValueOverTime moves within
 * 0 to 1 each frame. At exactly zero, Color0 is set once and Value stops changing.
 */
using UnityEngine;
using SVGImporter;

public class Colorize : MonoBehaviour
{
  public SVGRenderer Renderer;
  public Color Color0;
  public Color Color1;

  [Range(0f, 1f)]
  public float Value;

  public float ValueOverTime;

  bool isColor0;

  private void Update()
  {
    if (Value == 0)
    {
      if (!isColor0)
      {
        Renderer.color = Color0;
        isColor0 = true;
      }

      return;
    }
    else if (ValueOverTime != 0)
    {
      Value = Mathf.Clamp01(Value + (ValueOverTime * Time.deltaTime));
    }

    isColor0 = false;
    Renderer.color = Color.Lerp(Color0, Color1, Value);
  }
}
