using UnityEngine;

public static class GeometryHelper
{
  /// <summary>
  /// Determines if point is inside the polygon. Does not work if the point is on the poygon line.
  /// </summary>
  public static bool IsPointInPolygon(Vector2 point, Vector2[] polygon)
  {
    // The polygon needs at least one vertex, otherwise indexing its last element throws.
    int polygonLength = polygon.Length, i = 0;
    bool inside = false;

    float pointX = point.x, pointY = point.y;
    float startX, startY, endX, endY;
    // Starting from the last vertex closes the polygon: the first edge tested runs from the last
    // point to the first.
    Vector2 endPoint = polygon[polygonLength - 1];
    endX = endPoint.x;
    endY = endPoint.y;

    while (i < polygonLength)
    {
      startX = endX; startY = endY;
      endPoint = polygon[i++];
      endX = endPoint.x; endY = endPoint.y;
      // Even-odd rule: toggles for each edge crossing the point's horizontal line to its right.
      // The first test guarantees startY differs from endY, so no division by zero.
      inside ^= (endY > pointY ^ startY > pointY) && (pointX - endX < (pointY - endY) * (startX - endX) / (startY - endY));
    }

    return inside;
  }

  public static float AngleInRadians(Vector3 a, Vector3 b)
  {
    return Mathf.Atan2(b.y - a.y, b.x - a.x);
  }
}
