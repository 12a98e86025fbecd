using UnityEngine;
using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Tools to help with Base64 encoding and decoding
/// </summary>

public static class Base64 {
	/// <summary>
	/// Pack the specified array into a Base64 encoded string
	/// </summary>

	static public string Pack<T>(T[] data) {
		// Buffer.ByteLength and BlockCopy accept only arrays of primitive types and throw for any
		// other element type.
		int len = Buffer.ByteLength(data);
		byte[] bytes = new byte[len];
		Buffer.BlockCopy(data, 0, bytes, 0, len);
		return Convert.ToBase64String(bytes);
	}

	/// <summary>
	/// Unpack the specified string back into an array
	/// </summary>

	static public T[] Unpack<T> (string data) {
		byte[] bytes = Convert.FromBase64String(data);
		// default(T) is boxed here, so the type test still works although the value is zero.
		int sizeOf = _sizeOf(default(T));
		// For example, 12 bytes unpacked as short give 6 elements.
		int count = bytes.Length / sizeOf;
		T[] arr = new T[count];
		Buffer.BlockCopy(bytes, 0, arr, 0, bytes.Length);
		return arr;
	}

	/// <summary>
	/// Crappy 'generic' way to find the proper size. Would be easier if object has a sizeOf() function, but it doesn't.
	/// </summary>

	static int _sizeOf (object value) {
		if (value is Int32) return 4;
		if (value is Int16) return 2;
		if (value is float) return 4;
		if (value is byte) return 1;
		if (value is char) return 2;
		if (value is double || value is Int64 || value is UInt64) return 8;

		return 4;
	}
}
