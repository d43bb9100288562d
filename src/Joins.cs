/*
 * Adds a full outer join for sequences: each outer item is paired with every inner item of equal
 * key, or with null if there is none, followed by the inner items whose key matches no outer item,
 * paired with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class Joins
{
    public static IEnumerable<TResult> FullOuterJoin<TOuter, TInner, TKey, TResult>( 
        this IEnumerable<TOuter> outer, IEnumerable<TInner> inner,
        Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector,
        Func<TOuter, TInner, TResult> resultSelector )
        where TOuter : class where TInner : class
    {
        var innerLookup = inner.ToLookup( innerKeySelector );
        var outerLookup = outer.ToLookup( outerKeySelector );
        // E.g. outer keys 1, 2 and inner keys 2, 3 give (o1, null), (o2, i2), then (null, i3).
        var unmatchedInner = from innerItem in inner where !outerLookup.Contains( innerKeySelector( innerItem ) ) select resultSelector( null, innerItem );

        return outer.SelectMany( outerItem =>
        {
            var matches = innerLookup[ outerKeySelector( outerItem ) ];
            return matches.Any() ? matches : new TInner[] { null };
        }, resultSelector ).Concat( unmatchedInner );
    }
}
