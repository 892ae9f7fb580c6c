/*
 * Static helpers that share no state apart from a lazily created System.Random used by the
 * shuffles; picking and the normal sample use Unity's generator instead. The animation coroutine
 * is handed to StartCoroutine and calls an update callback with curve-mapped progress each frame
 * or physics step. Its CurveAndDuration overload just unpacks its argument into it. The remaining
 * helpers are independent extensions for arrays, children, time and gizmos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Random = UnityEngine.Random;

namespace Elnetec.Utilities
{
    public static class Utils
    {
         /// <summary>
        /// Evaluates a curve for a certain duration and calls an update function with every evaluation.
        /// IEnumerator.MoveNext evaluates the curve. At the end, the evaluator is called with time=1 and completed is invoked.
        /// Stopping the coroutine does not call the completed Action.
        /// Usage: StartCoroutine(() => transform.Translate(Vector3.right * Time.deltaTime * 5), 3.5f, null, () => Debug.Log("Completed!");
        /// </summary>
        public static IEnumerator AnimationCoroutine(Action<float> update, float duration, AnimationCurve curve = null, Action completion = null, float initialDelay = 0.0f, bool inFixedUpdate = false)
        {
            // WaitForSeconds uses scaled time, so a time scale of 0 holds the delay.
            if (initialDelay > 0f) {
                yield return new WaitForSeconds (initialDelay);
            }
            Func<float, float> evaluate = t => t;
            if (curve != null)
                evaluate = t => curve.Evaluate(t);

            // A null yield resumes next frame and WaitForFixedUpdate after the next physics step;
            // elapsed time comes from Time.time either way.
            var wait = inFixedUpdate ? new WaitForFixedUpdate() : null;
            // With a zero or negative duration the loop is skipped and update gets only progress
            // 1; with no delay this happens inside the first MoveNext, so StartCoroutine finishes
            // it at once.
            if (duration > 0f) {
                var startTime = Time.time;
                var timer = 0.0f;
                // Example with duration 0.5 and frames 0.2 s apart: update gets 0, 0.4 and 0.8,
                // then the timer reads 0.6 and the loop exits. The call after the loop then
                // supplies 1, which the loop alone would not reach.
                while (timer <= duration) {
                    update(evaluate(timer / duration));

                    yield return wait;
                    timer = Time.time - startTime;
                }
            }
            update(evaluate(1f));
            if (completion != null)
                completion.Invoke();
        }

        /// <summary>
        /// Evaluates a curveAndDuration for a certain duration and calls an update function with every evaluation.
        /// IEnumerator.MoveNext evaluates the curve. At the end, the evaluator is called with time=1 and completed is invoked.
        /// Stopping the coroutine does not call the completed Action.
        /// Usage: StartCoroutine(() => transform.Translate(Vector3.right * Time.deltaTime * 5), 3.5f, null, () => Debug.Log("Completed!");
        /// </summary>
        public static IEnumerator AnimationCoroutine(Action<float> update, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0.0f, bool inFixedUpdate = false)
        {
            // A null argument uses the shared Default, one second of ease-in-out.
            curveAndDuration = curveAndDuration ?? CurveAndDuration.Default;
            // This method has no yield, so the null check runs at call time and the caller gets
            // the inner iterator itself.
            return Utils.AnimationCoroutine(update, curveAndDuration.Duration, curveAndDuration.Curve, completion, initialDelay, inFixedUpdate);
        }

        /// <summary>
        /// Normalized positions with (0,0) bottom-left and (1,1) top-right; as mutable statics,
        /// assigning one changes it everywhere.
        /// </summary>
        public static Vector2 bottomLeft = new Vector2(0f, 0f);
        public static Vector2 bottomCenter = new Vector2(0.5f, 0f);
        public static Vector2 bottomRight = new Vector2(1f, 0f);
        public static Vector2 middleLeft = new Vector2(0f, 0.5f);
        public static Vector2 middleCenter = new Vector2(0.5f, 0.5f);
        public static Vector2 middleRight = new Vector2(1f, 0.5f);
        public static Vector2 topLeft = new Vector2(0f, 1f);
        public static Vector2 topCenter = new Vector2(0.5f, 1f);
        public static Vector2 topRight = new Vector2(1f, 1f);

        /// <summary>
        /// Separate from UnityEngine.Random, so Random.InitState does not affect the shuffles.
        /// </summary>
        private static System.Random _rand;
        private static System.Random rand
        {
            get
            {
                if (_rand == null)
                    _rand = new System.Random();

                return _rand;
            }
        }

        public static T RandomElement<T>(this T[] array)
        {
            // The int overload of Random.Range excludes its maximum, so the index is in
            // 0..Length-1; an empty array gets index 0 and throws.
            return array[Random.Range(0, array.Length)];
        }

        public static T RandomElement<T>(this IEnumerable<T> list)
        {
            // A source that is neither a collection nor a list is walked by Count and again by
            // ElementAt.
            return list.ElementAt(Random.Range(0, list.Count()));
        }

        public static T RandomElement<T>(this T[] array, float[] weights)
        {
            float sum = 0.0f, maxSoFar = 0.0f;
            int? maxIndex = null;
            for (int i = 0; i < Math.Min(weights.Length, array.Length); i++)
            {
                // Negative weights and those failing IsReal are overwritten with 0 in the caller's
                // array, and only the first min(weights, array) entries are examined.
                if (weights[i] < 0f || !weights[i].IsReal())
                {
                    weights[i] = 0f;
                }
                else
                {
                    sum += weights[i];
                }
                if (weights[i] >= maxSoFar)
                {
                    maxSoFar = weights[i];
                    maxIndex = i;
                }
            }
            if (sum == 0.0f) return RandomElement(array);
            // Starting above 0 keeps a leading zero-weight element from matching limit <= 0 + 0.
            var limit = Random.Range(Mathf.Epsilon, sum);
            var current = 0f;
            // Walks the cumulative weights: with weights 1 and 3 (sum 4), a limit of 0.5 picks
            // index 0 and 2.5 picks index 1. Elements beyond the weights array weigh 0.
            for (var i = 0; i < array.Length; i++)
            {
                var weight = i < weights.Length ? weights[i] : 0f;
                if (limit <= weight + current)
                {
                    return array[i];
                }
                current += weight;
            }

            // due to float precision always some flukes might appear
            return array[maxIndex.Value]; 
        }

        /// <summary>
        /// Returns a clone of the array with shuffled contents.
        /// </summary>
        public static T[] RandomizedArray<T>(this T[] array)
        {
            // The copy is shallow: reference elements are shared, and only the order of the
            // returned array differs.
            T[] newArray = array.Select<T, T>(x => x).ToArray();
            newArray.Shuffle();
            return newArray;
        }

        public static void SetActive(this GameObject[] array, bool state)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i].SetActive(state);
            }
        }

        // http://stackoverflow.com/questions/273313/randomize-a-listt
        // Uses Knuth Shuffle http://en.wikipedia.org/wiki/Knuth_shuffle
        public static void Shuffle<T>(this T[] array)
        {
            // Fisher-Yates pass: each position from the end swaps with a random index in 0..i,
            // since Next excludes its upper bound.
            for (int i = array.Length - 1; i > 0; i--)
            {
                int r = rand.Next(0, i + 1);
                T tmp = array[i];
                array[i] = array[r];
                array[r] = tmp;
            }
            for (int i = array.Length - 1; i > 0; i--) // double times for true randomization
            {
                int r = rand.Next(0, i + 1);
                T tmp = array[i];
                array[i] = array[r];
                array[r] = tmp;
            }
        }

        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = rand.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// Selects N random children from a (transform-based) parent, provided they are farther 
        /// than the indicated distance. 
        /// Returns an array of randomly selected children, or null
        /// if the system can't guarantee the minimum distance constraint.
        /// </summary>
        public static GameObject[] RandomChildrenWithMinDistance(this GameObject parent, int numberOfChildren, float minDistance = 1f, bool useAnchoredPosition = true)
        {
            // Children are shuffled first, so the no-distance path returns a random pick of up to
            // numberOfChildren, or fewer if there are not enough.
            GameObject[] children = parent.GetChildren().ToArray();
            Shuffle(children);
            if (minDistance <= 0) return children.Take(numberOfChildren).ToArray();

            float minSqrDistance = minDistance * minDistance;

            // Returns the first combination, in the order GetCombinations yields over the shuffled
            // array, whose every pair is at least minDistance apart, or null when none is.
            foreach (IList<GameObject> testSet in children.GetCombinations(numberOfChildren))
            {
                bool isOkSet = true;
                for (int i = 0; i < testSet.Count - 1; i++)
                {
                    for (int j = i + 1; j < testSet.Count; j++)
                    {
                        // With useAnchoredPosition, every child must have a RectTransform or the
                        // cast throws.
                        Vector3 posi = useAnchoredPosition ? ((RectTransform)testSet[i].transform).anchoredPosition3D : testSet[i].transform.position, 
                            posj = useAnchoredPosition ? ((RectTransform)testSet[j].transform).anchoredPosition3D : testSet[j].transform.position;
                        
                        // Squared comparison: with minDistance 2 the limit is 4, and a pair 1.5
                        // apart gives 2.25, which rejects the set.
                        if ((posi - posj).sqrMagnitude < minSqrDistance)
                        {
                            isOkSet = false;
                            break;
                        }
                    }
                }
                if (isOkSet) return testSet.ToArray();
            }

            return null;
        }


        /// <summary>
        /// Return random values of a normal distribution given the mean and stddev.
        /// </summary>
        public static float NormalizedRandom(float mean, float stddev)
        {
            // Box-Muller transform using only the sine branch; z is a standard normal sample, then
            // scaled and shifted, so mean 10, stddev 2 and z 0.5 give 11.
            float u1 = Random.value;
            float u2 = Random.value;
            float sin = Mathf.Sin(2.0f * Mathf.PI * u2);
            float sqrt = Mathf.Sqrt(-2 * Mathf.Log(u1));
            float z = sqrt * sin;

            return mean + stddev * z;
        }

        public static long UnixTimeNow()
        {
            var timeSpan = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            return (long)timeSpan.TotalSeconds;
        }

        public static double UnixTimeNowDouble()
        {
            var timeSpan = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            return timeSpan.TotalSeconds;
        }

        /// <summary>
        /// Draws the rect's outline in the transform's local XY plane after converting its four
        /// corners to world space; Gizmos drawing works from OnDrawGizmos or OnDrawGizmosSelected.
        /// </summary>
        public static void DrawGizmoRect(Transform transform, Rect rect)
        {
            var p1 = transform.TransformPoint(new Vector3(rect.xMin, rect.yMin)); // local point to world
            var p2 = transform.TransformPoint(new Vector3(rect.xMax, rect.yMin));
            var p3 = transform.TransformPoint(new Vector3(rect.xMin, rect.yMax));
            var p4 = transform.TransformPoint(new Vector3(rect.xMax, rect.yMax));

            Gizmos.DrawLine(p1, p2);
            Gizmos.DrawLine(p1, p3);
            Gizmos.DrawLine(p4, p3);
            Gizmos.DrawLine(p4, p2);
        }

        /// <summary>
        /// Same outline with the rect's y mapped to local Z at local y 0, for rects lying on the XZ
        /// plane.
        /// </summary>
        public static void DrawGizmoRectXZ(Transform transform, Rect rect)
        {
            var p1 = transform.TransformPoint(new Vector3(rect.xMin, 0f, rect.yMin)); // local point to world
            var p2 = transform.TransformPoint(new Vector3(rect.xMax, 0f, rect.yMin));
            var p3 = transform.TransformPoint(new Vector3(rect.xMin, 0f, rect.yMax));
            var p4 = transform.TransformPoint(new Vector3(rect.xMax, 0f, rect.yMax));

            Gizmos.DrawLine(p1, p2);
            Gizmos.DrawLine(p1, p3);
            Gizmos.DrawLine(p4, p3);
            Gizmos.DrawLine(p4, p2);
        }
    }
}
