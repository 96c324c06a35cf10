using UnityEngine;

namespace ZenmeNia
{
    public static class TallenorMath
    {
        /// <summary>
        /// Whether the two values differ by less than the tolerance.
        /// </summary>
        public static bool Approximately(float a, float b, float tolerance)
        {
            return Mathf.Abs(a - b) < tolerance;
        }
    }
}
