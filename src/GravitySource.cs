/*
 * Holds a mass and range settings for an object that exerts gravity, and squares MaxRange and
 * MinRange once in Start so other code can compare squared distances. Both values stay 0 until
 * Start runs, and later changes to the ranges are not picked up.
 */
using UnityEngine;

public class GravitySource : PhysicsObject
{
    public float Mass = 0;
    public float MaxRange;
    public float MinRange;

    public float RangeSquared { get; private set; }
    public float MinRangeSquared { get; private set; }

    private class Constants
    {
        public const float GravitationalConstant = 17f;
    }


    private void Start()
    {
        CalculateRangesSquared();
    }

    private void CalculateRangesSquared()
    {
        RangeSquared = Mathf.Pow(MaxRange, 2);
        MinRangeSquared = Mathf.Pow(MinRange, 2);
    }
}
