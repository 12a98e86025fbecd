public enum LoginResult
{
	/// <summary>
	/// Некорректный пароль или не найден аккаунт
	/// </summary>
	Fail = 0,

	/// <summary>
	/// Вход под гостям (аккаунт не создан)
	/// </summary>
	Guest,
	
	/// <summary>
	/// Успешный вход под обычным аккаунтом
	/// </summary>
	Success,

	/// <summary>
	/// Аккаунт заблокирован
	/// </summary>
	Banned,

	/// <summary>
	/// Вход прерван (соединение закрыто)
	/// </summary>
	Closed
}

/// <summary>
/// Values are single bits so that phases can be combined as flags.
/// </summary>
public enum TouchType : uint
{
	None	= 0,
	/// <summary>
	/// Each value is a distinct power of two, so phases can be tested with a bit mask.
	/// </summary>
	Begin	= 1,
	Hold	= 2,
	Move	= 4,
	Break	= 8,
	End		= 16
}
