namespace Gui.Animation
{
	using System.Collections.Generic;
	using System.Linq;
	
	/// <summary>Cache for tween prototype by string id.</summary>
	public static class TweenProtoCache
	{
		/// <summary>
		/// Ids are compared with the default string comparer, so lookups are case sensitive. The
		/// cache is static and lives until Clear is called.
		/// </summary>
		private static readonly Dictionary<string, ITweenProto> _cache = new Dictionary<string, ITweenProto>();
		
		/// <summary>Return tween prototype with id <param name="id"> from cache or null if not exists.</summary>
		public static ITweenProto Get(string id)
		{
			ITweenProto proto = null;
			_cache.TryGetValue(id, out proto);
			return proto;
		}
		
		/// <summary>Put tween prototype <param name="tweenProto"> to cache with id <param name="id">.</summary>
		public static void Put(string id, ITweenProto tweenProto)
		{
			// Dictionary.Add throws on a duplicate id, so each id can be put only once until
			// Clear.
			_cache.Add(id, tweenProto);
		}
		
		/// <summary>Clear cache.</summary>
		public static void Clear()
		{
			_cache.Clear();
		}
	}
}
