/*
 * Value-type tuples of one to four elements, with mutable public fields named First through
 * Fourth; being structs, they are copied on assignment, and each field starts at its type's
 * default.
 */
using System;
namespace Tuple
{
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
}
