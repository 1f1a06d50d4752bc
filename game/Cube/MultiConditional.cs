using System.Collections.Generic;

namespace Cube
{
    public static class MultiConditional
    {
        /// <summary>
        /// How many of the conditions are true.
        /// </summary>
        public static int NumberOfConditionsMet(List<bool> conditions)
        {
            int count = 0;
            foreach (bool condition in conditions)
            {
                if (condition) count++;
            }
            return count;
        }
    }
}
