namespace Gui
{
	/// <summary>
	/// Параметры описания (раздела)
	/// </summary>
	public enum DescriptionAttributes
	{
		/// <summary>
		/// Начало диапазона
		/// </summary>
		begin = 0,

		/// <summary>
		/// Название описания. Используется при подгрузке с сервера, проверке на уникальность идентификаторов и разного рода отладке.
		/// </summary>
		alias = 0,

		/// <summary>
		/// Тип описания
		/// </summary>
		type,

		/// <summary>
		/// Конец диапазона
		/// </summary>
		end,
	}
}
