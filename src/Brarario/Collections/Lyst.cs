/*
 * A List<T> with a projecting ToArray and a ToImmutableArray that copies the current items, so
 * later changes to the list do not reach the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarario.Collections.ImmutableCollections;

namespace Brarario.Collections
{
    public class Lyst<T> : List<T>
    {
        public Lyst()
        {
        }

        public Lyst(int capacity) : base(capacity)
        {
        }

        public R[] ToArray<R>(Func<T, R> selector)
        {
            return this.Select(selector).ToArray();
        }

        public ImmutableArray<T> ToImmutableArray()
        {
            return new ImmutableArray<T>(ToArray());
        }
    }
}
