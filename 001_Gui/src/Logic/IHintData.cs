/*
 * Hint store contract: reset hints, parse them from a dictionary, check whether they are
 * initialized, and read them by name, untyped or as an IConvertible type.
 */
using System;
using System.Collections.Generic;

namespace Logic
{
	public interface IHintData
	{
		void resetHints();
		
		void parseHints( Dictionary<string, object> data);
		
		bool hintsInited();
		
		object getHint( string name);
		
		T getHint<T>( string name) where T : IConvertible;
	}
}
