/*
 * Adds Contains and Where extensions for any IEnumerable<T>, written as plain foreach loops.
 * Contains and Where only forward to ContainsNoJIT and WhereNoJIT, which do the work.
 */
using System;
using System.Collections.Generic;

namespace CysaTra
{
    namespace AOT
    {
        namespace Linq
        {

            /// <summary>
            /// Any Enumerables Extensions
            /// </summary>
            public static class LinqEnumerable
            {
                /// <summary>
                /// Walks the sequence and returns true at the first element whose Equals accepts
                /// value. It returns false after a full pass, and at once for an empty sequence.
                /// </summary>
                public static bool ContainsNoJIT<T>(this System.Collections.Generic.IEnumerable<T> Container, T value)
                {
                    foreach (T elem in Container)
                    {
                        if (elem.Equals(value)) return true;
                    }
                    return false;
                }


                public static bool Contains<T>(this System.Collections.Generic.IEnumerable<T> Container, T value)
                {
                    return Container.ContainsNoJIT<T>(value);
                }

                public static IEnumerable<T> Where<T>(this System.Collections.Generic.IEnumerable<T> Container, Func<T, bool> predic)
                {
                    return Container.WhereNoJIT<T>(predic);
                }

                /// <summary>
                /// Runs predic on every element at call time and returns a filled List, so later
                /// changes to Container do not show in the result.
                /// </summary>
                public static IEnumerable<T> WhereNoJIT<T>(this System.Collections.Generic.IEnumerable<T> Container, Func<T, bool> predic)
                {
                    List<T> tmpList = new List<T>();

                    foreach (T elem in Container)
                    {
                        if (predic(elem)) tmpList.Add(elem);
                    }

                    return tmpList;
                }
            }
        }
    }
}
