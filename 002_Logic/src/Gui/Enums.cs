/*
 * Converts platform and resolution enums to and from their display strings. Parsing lowercases the
 * input first, so matching ignores case, and any unmatched string maps to the catch-all value.
 * Unmatched enum values print as "Any".
 */
using System;

namespace Gui
{
	public static class Enums
	{
		#region Platform

		public static string ToString( PlatformId thePlatform )
		{
			switch ( thePlatform )
			{
			case PlatformId.Pc:			return "Pc";
			case PlatformId.Ios:		return "Ios";
			case PlatformId.Android:	return "Android";
			default:					return "Any";
			}
		}

		/// <summary>
		/// A null string throws on ToLower. "Any" parses back to PlatformId.Any through the default
		/// branch.
		/// </summary>
		public static PlatformId ToPlatform( string theStr )
		{
			string str = theStr.ToLower();

			switch ( str )
			{
			case "pc":		return PlatformId.Pc;
			case "ios":		return PlatformId.Ios;
			case "android":	return PlatformId.Android;
			default:		return PlatformId.Any;
			}
		}
		#endregion

		#region Resolution
		
		public static string ToString( Resolution theResolution )
		{
			switch ( theResolution )
			{
			case Resolution.RES_1280x800:	return "1280x800";
			case Resolution.RES_1024x600:	return "1024x600";
			case Resolution.RES_800x480:	return "800x480";
			default:						return "Any";
			}
		}
		
		public static Resolution ToResolution( string theStr )
		{
			string str = theStr.ToLower();
			
			switch ( str )
			{
			case "1280x800":	return Resolution.RES_1280x800;
			case "1024x600":	return Resolution.RES_1024x600;
			case "800x480":		return Resolution.RES_800x480;
			default:			return Resolution.RES_ANY;
			}
		}
		
		#endregion

	}
}
