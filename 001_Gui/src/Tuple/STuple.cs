/*
 * Defines value-type tuples of one to eight elements with public mutable fields First through
 * Eighth, plus a static STuple class whose Create overloads infer the type arguments and fill
 * every field. Being structs, they are copied on assignment, when passed and when returned, so
 * changing a field on a copy leaves the original unchanged. A default STuple has every field at
 * its type's default. Equality and hashing come from ValueType's defaults, since none of these
 * structs override them.
 */
using System;
using UnityEngine;

namespace Tuple
{
    /// <summary>
    /// Members are fields, not properties, so they can be assigned directly or passed by ref.
    /// </summary>
    public struct STuple<T1>
    {
        public T1 First;
    }

    public struct STuple<T1, T2>
    {
        public T1 First;
        public T2 Second;
    }

    public struct STuple<T1, T2, T3>
    {
        public T1 First;
        public T2 Second;
        public T3 Third;
    }

    public struct STuple<T1, T2, T3, T4>
    {
        public T1 First;
        public T2 Second;
        public T3 Third;
        public T4 Fourth;
    }

    public struct STuple<T1, T2, T3, T4, T5>
    {
        public T1 First;
        public T2 Second;
        public T3 Third;
        public T4 Fourth;
        public T5 Fifth;
    }

    public struct STuple<T1, T2, T3, T4, T5, T6>
    {
        public T1 First;
        public T2 Second;
        public T3 Third;
        public T4 Fourth;
        public T5 Fifth;
        public T6 Sixth;
    }

    public struct STuple<T1, T2, T3, T4, T5, T6, T7>
    {
        public T1 First;
        public T2 Second;
        public T3 Third;
        public T4 Fourth;
        public T5 Fifth;
        public T6 Sixth;
        public T7 Seventh;
    }

    /// <summary>
    /// Largest arity; more values need nesting, for example another STuple in Eighth.
    /// </summary>
    public struct STuple<T1, T2, T3, T4, T5, T6, T7, T8>
    {
        public T1 First;
        public T2 Second;
        public T3 Third;
        public T4 Fourth;
        public T5 Fifth;
        public T6 Sixth;
        public T7 Seventh;
        public T8 Eighth;
    }

    /// <summary>
    /// The overload is chosen by argument count and the type arguments are inferred:
    /// STuple.Create(1, "a") gives an STuple&lt;int, string&gt; with First 1 and Second "a".
    /// </summary>
    public static class STuple
    {
        public static STuple<T1> Create<T1>(T1 First) { return new STuple<T1>() { First = First }; }

        public static STuple<T1, T2> Create<T1, T2>(T1 First, T2 Second) { return new STuple<T1, T2>() { First = First, Second = Second }; }

        public static STuple<T1, T2, T3> Create<T1, T2, T3>(T1 First, T2 Second, T3 Third) { return new STuple<T1, T2, T3>() { First = First, Second = Second, Third = Third }; }

        public static STuple<T1, T2, T3, T4> Create<T1, T2, T3, T4>(T1 First, T2 Second, T3 Third, T4 Fourth) { return new STuple<T1, T2, T3, T4>() { First = First, Second = Second, Third = Third, Fourth = Fourth }; }

        public static STuple<T1, T2, T3, T4, T5> Create<T1, T2, T3, T4, T5>(T1 First, T2 Second, T3 Third, T4 Fourth, T5 Fifth) { return new STuple<T1, T2, T3, T4, T5>() { First = First, Second = Second, Third = Third, Fourth = Fourth, Fifth = Fifth }; }

        public static STuple<T1, T2, T3, T4, T5, T6> Create<T1, T2, T3, T4, T5, T6>(T1 First, T2 Second, T3 Third, T4 Fourth, T5 Fifth, T6 Sixth) { return new STuple<T1, T2, T3, T4, T5, T6>() { First = First, Second = Second, Third = Third, Fourth = Fourth, Fifth = Fifth, Sixth = Sixth }; }

        public static STuple<T1, T2, T3, T4, T5, T6, T7> Create<T1, T2, T3, T4, T5, T6, T7>(T1 First, T2 Second, T3 Third, T4 Fourth, T5 Fifth, T6 Sixth, T7 Seventh) { return new STuple<T1, T2, T3, T4, T5, T6, T7>() { First = First, Second = Second, Third = Third, Fourth = Fourth, Fifth = Fifth, Sixth = Sixth, Seventh = Seventh }; }

        public static STuple<T1, T2, T3, T4, T5, T6, T7, T8> Create<T1, T2, T3, T4, T5, T6, T7, T8>(T1 First, T2 Second, T3 Third, T4 Fourth, T5 Fifth, T6 Sixth, T7 Seventh, T8 Eighth) { return new STuple<T1, T2, T3, T4, T5, T6, T7, T8>() { First = First, Second = Second, Third = Third, Fourth = Fourth, Fifth = Fifth, Sixth = Sixth, Seventh = Seventh, Eighth = Eighth }; }
    }
}
