// Stand-in for Wintellect.PowerCollections (not served by NuGet): only Algorithms.Partition, the
// one member that the storage calls.
using System;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    /// <summary>
    /// Stand-in for the PowerCollections algorithms.
    /// </summary>
    public static class Algorithms
    {
        /// <summary>
        /// Moves the items that satisfy the predicate to the front of the list and returns how
        /// many there are.
        /// </summary>
        public static int Partition<T>(IList<T> list, Predicate<T> predicate)
        {
            int front = 0;
            for (int i = 0; i < list.Count; ++i)
            {
                if (predicate(list[i]))
                {
                    T item = list[i];
                    list[i] = list[front];
                    list[front] = item;
                    ++front;
                }
            }
            return front;
        }
    }
}
