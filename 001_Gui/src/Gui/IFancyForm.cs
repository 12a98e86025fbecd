using System;

namespace Gui
{
	/// <summary>
	/// Эффекты появления/Изчезновения формы
	/// </summary>
	public interface IFancyForm
	{
		/// <summary>
		/// Создает метод, вводящий элемент на сцену
		/// </summary>
		Action<Action> CreateAppearEffect();

		/// <summary>
		/// Создает метод, выводящий элемент со сцены
		/// </summary>
		Action<Action> CreateConcealEffect();
	}
}
