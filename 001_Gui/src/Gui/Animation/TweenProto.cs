/*
 * Turns a prototype id into an ITweenProto. TweenProtoCache is checked first; otherwise the text
 * asset under prototypesPath is read and passed to TweenProtoParser, and only a successful parse
 * is cached.
 */
using UnityEngine;

namespace Gui.Animation
{
	using Tween = TweenEngine.Tween;
	using Timeline = TweenEngine.Timeline;
	using IBaseTween = TweenEngine.IBaseTween;
	using TweenEquation = TweenEngine.TweenEquation;
	using TweenEquations = TweenEngine.TweenEquations;

	public static class TweenProto
	{
		public static string prototypesPath = "gui/anim";

		public static ITweenProto Get(string protoId)
		{
			ITweenProto proto = TweenProtoCache.Get(protoId);
			if (proto != null)
			{
				return proto;
			}

			// Spaces and slashes are trimmed from prototypesPath, so "gui/anim/" and "gui/anim"
			// both give "gui/anim/<id>". Failures are not cached and are retried on every call.
			string assetText = _ReadAsset(prototypesPath.Trim(' ', '/', '\\') + "/" + protoId);
			if (assetText == null)
			{
				Log.e("Failed to get \"{0}\" tween prototype: Asset not found.", protoId);
				return null;
			}

			proto = TweenProtoParser.Parse(assetText);
			if (proto == null)
			{
				Log.e("Failed to get \"{0}\" tween prototype: Parsing failed.", protoId);
				return null;
			}

			TweenProtoCache.Put(protoId, proto);
			return proto;
		}

		private static string _ReadAsset(string path)
		{
			using (var res = Resource.Get<TextAsset>(path))
			{
				if (res == null)
				{
					return null;
				}

				TextAsset asset = res.Value();
				if (asset == null)
				{
					return null;
				}

				return asset.text;
			}
		}
	}
}
