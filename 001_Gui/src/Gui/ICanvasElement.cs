using Animations;

namespace Gui
{
	/// <summary>
	/// Элемент буфера для рисования на канвасе.
	/// </summary>
	public interface ICanvasElement
	{
		/// <summary>
		/// Размещает примитивы элемента на канвасе.
		/// </summary>
		/// <param name="canvas">Интерфейс канваса, с которым работаем.</param>
		/// <param name="transform">Конечная аффинная матрица, которая будет записана в примитивы.</param>
		/// <param name="previous">Идентификатор примитива, после которого данный должен быть размещён.</param>
		/// <returns>Идентификатор первого созданного примитива в элементе.</returns>
		[NoUnity]
		int Yield(ICanvas canvas, ref Matrix2D transform, int previous);

		/// <summary>
		/// Удаляет примитивы элемента с канваса.
		/// </summary>
		/// <param name="canvas">Интерфейс канваса, с которым работаем.</param>
		[NoUnity]
		void Discard(ICanvas canvas);
	}
}
