namespace Gui
{
	/// <summary>
	/// Параметры шрифта
	/// </summary>
	public enum FontResourceAttribute
	{
		/// <summary>
		/// Same range pattern: tags is the only member, end is excluded.
		/// </summary>
		begin = 0x03,
		tags = 0x03,
		end = 0x04
	}
}
