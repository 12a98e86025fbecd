/*
 * Wraps one loosely typed value for protobuf. The constructor tags a CLR value with an ObjectType
 * and stores it in the matching member, and getValue reads it back by that tag. convertHintData
 * unwraps a whole map of wrapped values into plain objects. convertMultiList wraps each int array
 * of a list as an ARRAY_INT value. Only the member named by type is meaningful, and the others
 * keep their defaults.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace proto.protobuf.util
{
	/// <summary>
	/// One value of a mixed-kind map or list (hints, match-3 history): a type tag and the member
	/// that holds the value of that kind.
	/// </summary>
	[ProtoContract]
	public sealed class ObjectValue
	{
		/// <summary>
		/// These numbers are written as field 1, so renumbering them misreads values that are
		/// already encoded.
		/// </summary>
		public enum ObjectType
		{
			NULL = 0,
			BOOLEAN = 1,
			BYTE = 2,
			CHAR = 3,
			SHORT = 4,
			INT = 5,
			LONG = 6,
			FLOAT = 7,
			DOUBLE = 8,
			STRING = 9,
			ARRAY_INT = 10,
		}

		[ProtoMember(1)]
		public ObjectType type;
		[ProtoMember(2)]
		public bool boolValue;
		[ProtoMember(3)]
		public byte byteValue;
		[ProtoMember(4)]
		public char charValue;
		[ProtoMember(5)]
		public short shortValue;
		[ProtoMember(6)]
		public int intValue;
		[ProtoMember(7)]
		public long longValue;
		[ProtoMember(8)]
		public float floatValue;
		[ProtoMember(9)]
		public double doubleValue;
		[ProtoMember(10)]
		public string stringValue;
		[ProtoMember(11)]
		public List<int> arrayValue;

		public ObjectValue()
		{
		}

		/// <summary>
		/// Takes the tag from the value's type; a list or array becomes an int array, anything else
		/// unknown a null value.
		/// </summary>
		public ObjectValue(object value)
		{
			// The checks run in order and match exact boxed types, so a boxed sbyte, ushort, uint
			// or decimal falls through to NULL, as null does.
			if (value is bool) { type = ObjectType.BOOLEAN; boolValue = (bool)value; }
			else if (value is byte) { type = ObjectType.BYTE; byteValue = (byte)value; }
			else if (value is char) { type = ObjectType.CHAR; charValue = (char)value; }
			else if (value is short) { type = ObjectType.SHORT; shortValue = (short)value; }
			else if (value is int) { type = ObjectType.INT; intValue = (int)value; }
			else if (value is long) { type = ObjectType.LONG; longValue = (long)value; }
			else if (value is float) { type = ObjectType.FLOAT; floatValue = (float)value; }
			else if (value is double) { type = ObjectType.DOUBLE; doubleValue = (double)value; }
			else if (value is string) { type = ObjectType.STRING; stringValue = (string)value; }
			else if (value is System.Collections.IList) {
				// A string has already matched above, so any other IList lands here.
				type = ObjectType.ARRAY_INT;
				arrayValue = new List<int>();
				foreach (object item in (System.Collections.IList)value) {
					// Convert.ToInt32 rounds a double, so 2.6 gives 3 and 2.5 gives 2, and a null
					// element gives 0. A non-numeric string or an out-of-range number throws.
					arrayValue.Add(Convert.ToInt32(item));
				}
			}
			else { type = ObjectType.NULL; }
		}

		/// <summary>
		/// Returns the member named by type. ARRAY_INT gives the stored List&lt;int&gt; itself
		/// rather than an int[], and an unknown tag gives null.
		/// </summary>
		private object getValue()
		{
			switch (type) {
			case ObjectType.BOOLEAN: return boolValue;
			case ObjectType.BYTE: return byteValue;
			case ObjectType.CHAR: return charValue;
			case ObjectType.SHORT: return shortValue;
			case ObjectType.INT: return intValue;
			case ObjectType.LONG: return longValue;
			case ObjectType.FLOAT: return floatValue;
			case ObjectType.DOUBLE: return doubleValue;
			case ObjectType.STRING: return stringValue;
			case ObjectType.ARRAY_INT: return arrayValue;
			default: return null;
			}
		}

		/// <summary>
		/// A null map gives null, and a null wrapper maps its key to null. Every key is kept in a
		/// result sized to the input.
		/// </summary>
		public static Dictionary<string, object> convertHintData(Dictionary<string, ObjectValue> data)
		{
			if (data == null) {
				return null;
			}
			var result = new Dictionary<string, object>(data.Count);
			foreach (var pair in data) {
				result.Add(pair.Key, pair.Value != null ? pair.Value.getValue() : null);
			}
			return result;
		}

		/// <summary>
		/// Each row becomes ARRAY_INT, so reading it back gives a List&lt;int&gt; rather than an
		/// int[]. A null row becomes a NULL value.
		/// </summary>
		public static List<ObjectValue> convertMultiList(List<int[]> data)
		{
			if (data == null) {
				return null;
			}
			var result = new List<ObjectValue>(data.Count);
			foreach (int[] row in data) {
				result.Add(new ObjectValue(row));
			}
			return result;
		}

		public override string ToString()
		{
			// A NULL value prints as "ObjectValue{NULL=}", and an array prints its list type name
			// rather than its numbers.
			return "ObjectValue{" + type + "=" + getValue() + "}";
		}
	}
}
