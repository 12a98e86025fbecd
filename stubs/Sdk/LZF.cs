// Stand-in for the LZF compression library: only its compression type, which callers pass as the header size ObjectInput.init skips.
public static class LZF
{
	/// <summary>Minimal: the compressed battle data starts after a 2-byte header (cf. BattleHandler's offset 2).</summary>
	public enum LZFCompressionType
	{
		None = 0,
		Minimal = 2
	}
}
