using UnityEngine;

namespace Cube
{
    public static class CubeMethods
    {
        /// <summary>
        /// Vector3.MoveTowards with its step eased by the curve at t / totalTime.
        /// </summary>
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta, float t, float totalTime, AnimationCurve curve)
        {
            return Vector3.MoveTowards(current, target, maxDistanceDelta * curve.Evaluate(t / totalTime));
        }
    }
}
