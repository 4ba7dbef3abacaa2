/*
 * Small generic helpers: set-inclusion tests built on LINQ Except, a string joiner that wraps each
 * element, and Find wrappers in the Try pattern.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace beldenia.XR_MediaAnnotations
{
    public static class CommonExtensions
    {
        public static bool IsSubsetOf<T>(this IEnumerable<T> _a, IEnumerable<T> _b)
        {
            // Except removes every element found in _b, so an empty remainder means each element
            // of _a occurs in _b. Duplicates in _a do not matter.
            return !_a.Except(_b).Any();
        }

        public static bool IsSubsetOf<T>(this T[] _a, T[] _b)
        {
            return !_a.Except(_b).Any();
        }

        public static bool IsSubsetOf<T>(this List<T> _a, List<T> _b)
        {
            return !_a.Except(_b).Any();
        }

        public static string ToListedString<T>(this T[] _arr, string _before, string _after, string _seperator)
        {
            string _string = "";
            int _lastID = _arr.Length - 1;
            for (int i = 0; i < _lastID; i++)
            {
                // Example: {1, 2} with "[", "]" and ", " gives "[1], [2]"; the separator goes only
                // between items.
                _string += _before + _arr[i].ToString() + _after + _seperator;
            }
            _string += _before + _arr[_lastID].ToString() + _after;

            return _string;
        }

        public static bool TryGet<T>(this List<T> _list, out T _result, Predicate<T> _lambda)
        {
            _result = _list.Find(_lambda);
            // Success is judged by comparing the found value with default(T), which is what Find
            // returns when nothing matches.
            return !EqualityComparer<T>.Default.Equals(_result, default(T));
        }

        public static bool TryGet<T>(this T[] _arr, out T _result, Predicate<T> _lambda)
        {
            _result = Array.Find(_arr, _lambda);
            return !EqualityComparer<T>.Default.Equals(_result, default(T));
        }
    }
}
