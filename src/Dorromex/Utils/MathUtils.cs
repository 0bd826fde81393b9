using System;

namespace Dorromex.Utils
{
    public static class MathUtils
    {
        /// <summary>
        /// The multiple of multiple nearest to value + offset, e.g. (180, 0, 180) gives 180 and
        /// (180, 180, 180) gives 360.
        /// </summary>
        public static int FindNearestMultiple(int multiple, float value, int offset)
        {
            return (int)Math.Round((value + offset) / multiple) * multiple;
        }
    }
}
