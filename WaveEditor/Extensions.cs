/*
 * Copies a contiguous slice of an array or list into a new array of p_Length elements;
 * out-of-range arguments throw from Array.Copy or List.CopyTo.
 */
using System;
using System.Collections.Generic;

namespace WaveEditor
{
    public static class Extensions
    {
        public static T[] ToArray<T>(this T[] p_Array, int p_StartIndex, int p_Length)
        {
            var array = new T[p_Length];
            Array.Copy(p_Array, p_StartIndex, array, 0, p_Length);
            return array;
        }
        public static T[] ToArray<T>(this List<T> p_List, int p_StartIndex, int p_Length)
        {
            var array = new T[p_Length];
            p_List.CopyTo(p_StartIndex, array, 0, p_Length);
            return array;
        }
    }
}
