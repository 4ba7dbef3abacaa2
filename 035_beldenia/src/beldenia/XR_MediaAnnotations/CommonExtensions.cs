/*
 * Small generic helpers: subset tests built on LINQ Except, a joiner that wraps each array element
 * in a prefix and suffix, and TryGet wrappers that turn List.Find and Array.Find into a success
 * flag plus an out value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace beldenia.XR_MediaAnnotations {
    public static class CommonExtensions {

        public static bool IsSubsetOf<T>(this IEnumerable<T> _a, IEnumerable<T> _b) {
            // Except works on distinct values, so duplicates in the first sequence don't matter,
            // and an empty first sequence is always a subset.
            return !_a.Except(_b).Any();
        }

        public static bool IsSubsetOf<T>(this T[] _a, T[] _b) {
            return !_a.Except(_b).Any();
        }

        public static bool IsSubsetOf<T>(this List<T> _a, List<T> _b) {
            return !_a.Except(_b).Any();
        }

        public static string ToListedString<T>(this T[] _arr, string _before, string _after, string _seperator) {
            string output = "";
            // This holds the last index, so the loop adds a separator after every element but the
            // last. For example, ["a","b"] with "<", ">", ", " gives "<a>, <b>".
            int length = _arr.Length - 1;
            for(int i = 0; i < length; i++)
                output += _before + _arr[i].ToString() + _after + _seperator;

            output += _before + _arr[length].ToString() + _after;

            return output;
        }

        // Custom wrapper for list item finding
        public static bool TryGet<T>(this List<T> _list, out T _result, Predicate<T> _lambda) {
            // Success is judged by a non-null result, so a match that is itself null counts as not
            // found.
            _result = _list.Find(_lambda);

            return _result != null;
        }

        // Custom wrapper for array item finding
        public static bool TryGet<T>(this T[] _arr, out T _result, Predicate<T> _lambda) {
            // As with the list version, a null match is reported as not found.
            _result = Array.Find(_arr, _lambda);

            return _result != null;
        }
    }
}
