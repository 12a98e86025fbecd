/*
 * Holds the build version and compares it with version strings such as "v1.9.15". Strings are
 * parsed into major, minor and build, packed into one int and compared as ints. Equality is the
 * exception: it compares the three parts directly.
 */
using System;

/// <summary>
/// Версия билда в формате <major>.<minor>.<build>
/// </summary>
public static class VersionNumber {
	public static readonly int major = 1;
	public static readonly int minor = 9;
	public static readonly int build = 15;

	public static int getVersionInt()
	{
		return getVersionInt(major, minor, build);
	}

	public static int getVersionInt(int _major, int _minor, int _build)
	{
		// Major takes 4 bits at bit 28 and minor 12 bits at bit 16, while build is added unmasked.
		// For example, 1.9.15 gives 268435456 + 589824 + 15 = 269025295. Int order matches version
		// order only while major is below 8 and build is below 65536.
		return ((_major & 0xF) << 28) + ((_minor & 0xFFF) << 16) + _build;
	}
	
	public static string getVersionString()
	{
		return "v" + major.ToString() + '.' + minor.ToString() + '.' + build.ToString();
	}
	
	public static int getVersionInt(string version)
	{
		int major = 0;
		int minor = 0;
		int build = 0;
		return getVersionInt(version, ref major, ref minor, ref build);
	}

	private static int getVersionInt(string version, ref int _major, ref int _minor, ref int _build)
	{
		// Leading 'v' characters are stripped, missing parts stay 0, unparsable parts become 0 and
		// parts past the third are ignored, so "v1.10" reads as 1.10.0. The version string must
		// not be null.
		string trimmedVersionStr = version.TrimStart(new char[] { 'v' });
		string[] splitVersion = trimmedVersionStr.Split(new char[] { '.' });
		if (splitVersion.Length >= 1) {
			Int32.TryParse(splitVersion[0], out _major);
		}
		if (splitVersion.Length >= 2) {
			Int32.TryParse(splitVersion[1], out _minor);
		}
		if (splitVersion.Length >= 3) {
			Int32.TryParse(splitVersion[2], out _build);
		}
		int parsedIntVersion = getVersionInt(_major, _minor, _build);
		return parsedIntVersion;
	}
	
	public static bool isEqualVersion(string version)
	{
		int major = 0;
		int minor = 0;
		int build = 0;
		getVersionInt(version, ref major, ref minor, ref build);
		return isEqualVersion(major, minor, build);
	}
	
	public static bool isLessOrEqualVersion(string version)
	{
		int major = 0;
		int minor = 0;
		int build = 0;
		getVersionInt(version, ref major, ref minor, ref build);
		return isLessOrEqualVersion(major, minor, build);
	}

	internal static bool isLessVersion(string version)
	{
		int major = 0;
		int minor = 0;
		int build = 0;
		getVersionInt(version, ref major, ref minor, ref build);
		return isLessVersion(major, minor, build);
	}
	
	public static bool isEqualVersion(int _major, int _minor, int _build)
	{
		return major == _major && minor == _minor && build == _build;
	}
	
	public static bool isLessOrEqualVersion(int _major, int _minor, int _build)
	{
		int currVersion = getVersionInt();
		int comparedVersion = getVersionInt(_major, _minor, _build);
		// True when the current version is at most the given one; for example, "1.10" returns true
		// against 1.9.15.
		return currVersion <= comparedVersion;
	}

	internal static bool isLessVersion(int _major, int _minor, int _build)
	{
		int currVersion = getVersionInt();
		int comparedVersion = getVersionInt(_major, _minor, _build);
		return currVersion < comparedVersion;
	}
}
