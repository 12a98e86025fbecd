/*
 * Provides mutable reference tuples of one to eight items, with public fields named First to
 * Eighth. Each arity derives from the next smaller one and adds one field, so a CTuple<A, B, C>
 * can be passed where CTuple<A, B> or CTuple<A> is expected and read through its leading fields.
 * The static Create overloads on the non-generic base infer the type arguments and set every field
 * through an object initializer.
 */
using System;
// Generic tuple implementation
namespace Tuple {
    /// <summary>
    /// Abstract with a protected constructor, so only the generic subclasses are instantiated; it
    /// serves as the common base type and holds the Create factories.
    /// </summary>
    public abstract class CTuple {
		protected CTuple () {}

		public static CTuple<T1> Create<T1> (T1 First) {
			return new CTuple<T1> { First = First };
		}

		public static CTuple<T1, T2> Create<T1, T2> (T1 First, T2 Second) {
			return new CTuple<T1, T2> { First = First, Second = Second };
		}

		public static CTuple<T1, T2, T3> Create<T1, T2, T3> (T1 First, T2 Second, T3 Third) {
			return new CTuple<T1, T2, T3> { First = First, Second = Second, Third = Third };
		}

		public static CTuple<T1, T2, T3, T4> Create<T1, T2, T3, T4> (T1 First, T2 Second, T3 Third, T4 Fourth) {
			return new CTuple<T1, T2, T3, T4> { First = First, Second = Second, Third = Third, Fourth = Fourth };
		}

		public static CTuple<T1, T2, T3, T4, T5> Create<T1, T2, T3, T4, T5> (T1 First, T2 Second, T3 Third, T4 Fourth, T5 Fifth) {
			return new CTuple<T1, T2, T3, T4, T5> { First = First, Second = Second, Third = Third, Fourth = Fourth, Fifth = Fifth };
		}

		public static CTuple<T1, T2, T3, T4, T5, T6> Create<T1, T2, T3, T4, T5, T6> (T1 First, T2 Second, T3 Third, T4 Fourth, T5 Fifth, T6 Sixth) {
			return new CTuple<T1, T2, T3, T4, T5, T6> { First = First, Second = Second, Third = Third, Fourth = Fourth, Fifth = Fifth, Sixth = Sixth };
		}

		public static CTuple<T1, T2, T3, T4, T5, T6, T7> Create<T1, T2, T3, T4, T5, T6, T7> (T1 First, T2 Second, T3 Third, T4 Fourth, T5 Fifth, T6 Sixth, T7 Seventh) {
			return new CTuple<T1, T2, T3, T4, T5, T6, T7> { First = First, Second = Second, Third = Third, Fourth = Fourth, Fifth = Fifth, Sixth = Sixth, Seventh = Seventh };
		}

		public static CTuple<T1, T2, T3, T4, T5, T6, T7, T8> Create<T1, T2, T3, T4, T5, T6, T7, T8> (T1 First, T2 Second, T3 Third, T4 Fourth, T5 Fifth, T6 Sixth, T7 Seventh, T8 Eighth) {
			return new CTuple<T1, T2, T3, T4, T5, T6, T7, T8> { First = First, Second = Second, Third = Third, Fourth = Fourth, Fifth = Fifth, Sixth = Sixth, Seventh = Seventh, Eighth = Eighth };
		}
	}

    /// <summary>
    /// Plain public fields, so values can be reassigned after creation.
    /// </summary>
    public class CTuple<T1> : CTuple
    {
        public T1 First;
    }

    public class CTuple<T1, T2> : CTuple<T1>
    {
        public T2 Second;
    }
    
    public class CTuple<T1, T2, T3> : CTuple<T1, T2>
    {
        public T3 Third;
    }

	public class CTuple<T1, T2, T3, T4> : CTuple<T1, T2, T3> {
		public T4 Fourth;
	}

	public class CTuple<T1, T2, T3, T4, T5> : CTuple<T1, T2, T3, T4> {
		public T5 Fifth;
	}

	public class CTuple<T1, T2, T3, T4, T5, T6> : CTuple<T1, T2, T3, T4, T5> {
		public T6 Sixth;
	}

	public class CTuple<T1, T2, T3, T4, T5, T6, T7> : CTuple<T1, T2, T3, T4, T5, T6> {
		public T7 Seventh;
	}

	/// <summary>
	/// The eight-item form is the largest, derived from the seven-item form like the others.
	/// </summary>
	public class CTuple<T1, T2, T3, T4, T5, T6, T7, T8> : CTuple<T1, T2, T3, T4, T5, T6, T7> {
		public T8 Eighth;
	}
}
