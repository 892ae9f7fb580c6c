/*
 * Marks an inspector field with a fixed min and max; the values cannot change after construction.
 */
using UnityEngine;

namespace Elnetec.Utilities
{
    public class MinMaxSliderAttribute : PropertyAttribute
    {
        public readonly float max;
        public readonly float min;

        public MinMaxSliderAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
