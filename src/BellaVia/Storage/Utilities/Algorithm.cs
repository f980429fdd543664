/*
 * Generic list and dictionary helpers: removing neighbouring duplicates, filtered copying,
 * element-wise and key-wise equality with a caller-supplied comparer, and growing a list to a
 * size. Each IEquatable overload forwards to its comparer-taking form, with Equals as the
 * comparer.
 */
using System;
using System.Collections.Generic;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Implementation of IAlgorithm.
    /// </summary>
    public class Algorithm : IAlgorithm
    {
        public void Unique<T>(IList<T> theList) where T : IEquatable<T>
        {
            // Walking from the end means RemoveAt only shifts elements already checked. Only
            // neighbours are compared, so [1,1,2,1] becomes [1,2,1], and a list must be sorted for
            // every duplicate to go.
            for (int i = theList.Count - 1; i > 0; --i)
            {
                if (theList[i].Equals(theList[i - 1]))
                {
                    theList.RemoveAt(i);
                }
            }
        }

        public T CopyIf<T, U>(T sourceList, CopyIfCondition<U> condition) where T : IList<U>, new()
        {
            T result = new T();
            foreach (U item in sourceList)
            {
                if (condition(item))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        public bool AreEqual<T>(IList<T> left, IList<T> right) where T : IEquatable<T>
        {
            return AreEqualGeneric(left, right, (l, r) => l.Equals(r));
        }

        public bool AreEqualGeneric<T>(IEnumerable<T> lhs, IEnumerable<T> rhs, EqualityComparer<T> comparer)
        {
            // rhs is copied once so it can be indexed. For lhs [1,2] and rhs [1,2,3] the loop
            // passes but count ends at 2, not 3, so the result is false; a longer lhs fails inside
            // the loop.
            var right = new List<T>(rhs);
            int count = 0;
            foreach (T item in lhs)
            {
                if (count >= right.Count || !comparer(item, right[count]))
                {
                    return false;
                }
                ++count;
            }
            return count == right.Count;
        }

        public bool AreEqualDict<T, U>(IDictionary<T, U> lhs, IDictionary<T, U> rhs, EqualityComparer<U> comparer)
        {
            // With equal counts and every lhs key found in rhs with an equal value, the key sets
            // match, so no pass over rhs is needed.
            if (lhs.Count != rhs.Count)
            {
                return false;
            }
            foreach (KeyValuePair<T, U> pair in lhs)
            {
                U other;
                if (!rhs.TryGetValue(pair.Key, out other) || !comparer(pair.Value, other))
                {
                    return false;
                }
            }
            return true;
        }

        public bool AreEqualDict<T, U>(IDictionary<T, U> lhs, IDictionary<T, U> rhs) where U : IEquatable<U>
        {
            return AreEqualDict(lhs, rhs, (l, r) => l.Equals(r));
        }

        public void EnlargeInitialized<T>(IList<T> list, int count) where T : new()
        {
            // Appends until Count reaches count and never removes, so a list already that long is
            // left unchanged; each slot gets its own new T.
            while (list.Count < count)
            {
                list.Add(new T());
            }
        }

        public void EnlargeNonInitialized<T>(IList<T> list, int count)
        {
            while (list.Count < count)
            {
                list.Add(default(T));
            }
        }
    }
}
