using System;
using System.Collections.Generic;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Conditional operator for linq like methods
    /// </summary>
    public delegate bool CopyIfCondition<in T>(T item);

    /// <summary>
    /// Conditional operator for linq like methods
    /// </summary>
    public delegate bool EqualityComparer<in T>(T rhs, T lhs);

    /// <summary>
    /// Exposes basic parts from the stl algorithm library
    /// </summary>
    public interface IAlgorithm
    {
        ///<summary>
        /// Takes a list and remove all consecutive equal elements
        ///</summary>
        ///<param name="theList">The ienumerable from which to remove the consecutive items</param>
        void Unique<T>(IList<T> theList) where T : IEquatable<T>;

        ///<summary>
        /// Copies all elements from sourceList into destList, for which the condition returned true.
        ///</summary>
        ///<param name="sourceList">The source sourceList</param>
        ///<param name="condition">The condition that should be checked on every element of list and listInsertable</param>
        ///<returns>Returns a new sourceList with the same type as sourceList. This sourceList contains any combination of the source and sourceList elements.</returns>
        ///<typeparam name="U">The type of the internal variable type.</typeparam>
        ///<typeparam name="T">The type of the enumerable this method works on.</typeparam>
        T CopyIf<T, U>(T sourceList, CopyIfCondition<U> condition) where T : IList<U>, new();

        ///<summary>
        /// Performs a check on two lists, and determines, if both lists are equal. They are equal, if they contain the same elements in the same
        /// order, also at reverse order.
        ///</summary>
        ///<param name="left">The first list to check</param>
        ///<param name="right">The second sourceList to check</param>
        ///<returns>Returns true, if the both lists are equal.</returns>
        bool AreEqual<T>(IList<T> left, IList<T> right) where T : IEquatable<T>;

        ///<summary>
        /// Performs a check on two lists, and determines, if both lists are equal.
        ///</summary>
        ///<param name="lhs">The first list to check</param>
        ///<param name="rhs">The second list to check</param>
        ///<returns>Returns true, if the for each element of lhs a equal element in rhs could be found.</returns>
        bool AreEqualGeneric<T>(IEnumerable<T> lhs, IEnumerable<T> rhs, EqualityComparer<T> comparer);

        ///<summary>
        /// Performs a check on two lists, and determines, if both lists are equal.
        /// It is not sufficient that the the two dictionaries share the same number of elements. Also, the keys must be equal.
        /// Values are checked for equality by the method itself using IEquatalbe.Equals
        ///</summary>
        ///<param name="lhs">The first list to check</param>
        ///<param name="rhs">The second list to check</param>
        ///<returns>Returns true, if the for each element of lhs a equal element in rhs could be found.</returns>
        bool AreEqualDict<T, U>(IDictionary<T, U> lhs, IDictionary<T, U> rhs, EqualityComparer<U> comparer);

        ///<summary>
        /// Performs a check on two lists, and determines, if both lists are equal.
        ///</summary>
        ///<param name="lhs">The first list to check</param>
        ///<param name="rhs">The second list to check</param>
        ///<returns>Returns true, if the for each element of lhs a equal element in rhs could be found.</returns>
        bool AreEqualDict<T, U>(IDictionary<T, U> lhs, IDictionary<T, U> rhs) where U : IEquatable<U>;

        ///<summary>
        /// Enlargens the sizes of the input container, until it has at least <paramref name="count"/> elements. 
        /// The elements will be constructed with their default constructors.
        ///</summary>
        ///<param name="list">The list. U must have a default constructor. Any parameterized ctor will be discarded.</param>
        ///<param name="count">The requested size of the list</param>
        void EnlargeInitialized<T>(IList<T> list, int count) where T : new();

        ///<summary>
        /// Enlargens the sizes of the input container, until it has at least <paramref name="count"/> elements. The default values of <typeparamref name="T"/> are not called.
        ///</summary>
        ///<param name="list">The list. It does not need a default constructor.</param>
        ///<param name="count">The requested size of the list</param>
        void EnlargeNonInitialized<T>(IList<T> list, int count);
    }
}
