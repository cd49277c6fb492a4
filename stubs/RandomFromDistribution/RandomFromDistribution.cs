// Replaces the RandomFromDistribution script (not served by any registry here), written from its
// callers in src/: normally distributed values within a range, drawn from UnityEngine.Random.
using UnityEngine;

public static class RandomFromDistribution
{
    public enum ConfidenceLevel_e { _90, _95 }

    /// <summary>Mean halfway between min and max, which sit at the level's two-sided bound; drawn again
    /// until min &lt;= value &lt; max.</summary>
    public static float RandomRangeNormalDistribution(float min, float max, ConfidenceLevel_e level)
    {
        float bound = level == ConfidenceLevel_e._90 ? 1.645f : 1.96f;
        float mean = (min + max) / 2, sigma = (max - min) / 2 / bound;
        while (true)
        {
            // Box-Muller transform.
            double u = 1.0 - Random.value, v = Random.value;
            float value = mean + sigma * (float)(System.Math.Sqrt(-2 * System.Math.Log(u)) * System.Math.Cos(2 * System.Math.PI * v));
            if (value >= min && value < max) return value;
        }
    }
}
