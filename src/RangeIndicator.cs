/*
 * Draws a circle or arc of radius Range in this object's XY plane into its LineRenderer, spacing
 * the points so that larger ranges get more of them.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class RangeIndicator : MonoBehaviour
{
    [Range(0, 360)]
    public float Arc = 360;
    public float Range;
    public Color Color;

    private void Start()
    {

    }

    public void OnValidate()
    {
        // Redraws only after an inspector edit.
        if (!GUI.changed)
            return;

        UpdateLine();
    }

    public void SetRange(float range, Color color)
    {
        Range = range;
        Color = color;
        
        UpdateLine();
    }

    void UpdateLine()
    {
        var renderer = GetComponent<LineRenderer>();

        if (renderer == null)
        {
            return;
        }

        var center = Vector3.zero;
        // The angular step is 3 degrees at range 16 and scales by 16 / Range, keeping the spacing
        // along the curve constant: a full circle at range 16 gets about 120 points, and at range
        // 32 about 240.
        var ticks = 3.0f * 2 * Mathf.PI / 360.0f * (16.0f / Range);
        var degrees = 2 * Mathf.PI * (Arc / 360);
        var points = new List<Vector3>();

        for (var t = 0.0f; t < degrees; t += ticks)
        {
            var xPos = center.x + (Mathf.Cos(t) * Range);
            var zPos = center.y + (Mathf.Sin(t) * Range);

            points.Add(new Vector3(xPos, zPos, 0));
        }

        renderer.positionCount = points.Count;
        renderer.SetPositions(points.ToArray());

        renderer.startColor = Color;
        renderer.endColor = Color;
        // Only a full circle is closed; a partial arc keeps its ends open.
        renderer.loop = Arc == 360;
    }
}
