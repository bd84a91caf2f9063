/*
 * A read-only view of an array. ToImmutableArray copies the source into a new array. A foreach
 * over the type itself uses the struct Enumerator, while LINQ and other IEnumerable users get the
 * array's own enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Brarario.Collections.ImmutableCollections
{
    public sealed class ImmutableArray<T> : IEnumerable<T>
    {
        private readonly T[] m_items;

        /// <summary>
        /// Keeps the given array without copying, so callers must not change it afterwards. Both
        /// ToImmutableArray methods pass a fresh copy.
        /// </summary>
        internal ImmutableArray(T[] items)
        {
            m_items = items;
        }

        public Enumerator GetEnumerator()
        {
            return new Enumerator(m_items);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => ((IEnumerable<T>)m_items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => m_items.GetEnumerator();

        public struct Enumerator
        {
            private readonly T[] m_items;
            private int m_index;

            internal Enumerator(T[] items)
            {
                m_items = items;
                // Starts before the first item, so Current is only valid after MoveNext returned
                // true.
                m_index = -1;
            }

            public T Current => m_items[m_index];

            public bool MoveNext()
            {
                return ++m_index < m_items.Length;
            }
        }
    }

    public static class ImmutableArrayExtensions
    {
        public static ImmutableArray<T> ToImmutableArray<T>(this IEnumerable<T> items)
        {
            return new ImmutableArray<T>(items.ToArray());
        }
    }
}
