/*
 * Shuffles any IList in place by swapping from the end toward the start.
 */
using System;
using System.Collections.Generic;

public static class ArrayHelper
{
    //Shuffles the element order of the specified list.
    public static void Shuffle<T>(this IList<T> list)
    {
        var random = new System.Random();
        var n = list.Count;

        while (n > 1)
        {
            n--;
            // k is drawn from 0..n, so position n itself can also stay where it is.
            var k = random.Next(n + 1);
            var value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
