using Animations;
using Graphics;
using System.Collections.Generic;

namespace Gui
{
	/// <summary>
	/// Холст, на котором рисуются интерфейсы.
	/// </summary>
	public interface ICanvas
	{
		/// <summary>
		/// Добавляет новый пустой элемент
		/// </summary>
		/// <param name="dynamic">Будет ли элемент часто обновляться</param>
		int AddElement(bool dynamic);

		/// <summary>
		/// Вычищает и удаляет элемент
		/// </summary>
		/// <param name="id">идентификатор элемента</param>
		/// <returns>True, если успешно</returns>
		bool RemoveElement(int id);

		/// <summary>
		/// Помещает в элемент список прямоугольников с изображениями.
		/// </summary>
		/// <param name="id">Идентификатор элемента для записи в него буфера</param>
		void SetImageRectList(int id, System.Collections.Generic.List<Graphics.ImageRect> geometry, Geom2d.Rect debugRect);

		/// <summary>
		/// Помещает в элемент 2d прямоугольник с текстурой заполнения
		/// </summary>
		/// <param name="id">Идентификатор элемента</param>
		/// <param name="rect">Геометрия прямоугольника</param>
		/// <param name="material">Материал заполнения</param>
		/// <param name="debugRect">Прямоугольник, которым окружается заполняемая область для отладки</param>
		void SetFillRect(int id, Geom2d.Rect rect, MaterialHolder material, UnityEngine.Color color, Geom2d.Rect debugRect);

		/// <summary>
		/// Возвращает установленный цвет заливки. Об особенностях работы с ним - см. в документации на SetElementColor.
		/// </summary>
		/// <param name="id">Идентификатор элемента</param>
		/// <returns>Цвет заливки</returns>
		UnityEngine.Color GetElementColor(int id);

		/// <summary>
		/// Устанавливает цвет заливки ВСЕГО холста. Об особенностях работы с ним - см. в документации на SetElementColor.
		/// </summary>
		/// <param name="color">Цвет заливки</param>
		void SetColor(UnityEngine.Color color);

		/// <summary>
		/// Устанавливает цвет заливки отдельного элемента.
		/// </summary>
		/// <param name="id">Идентификатор элемента</param>
		/// <param name="color">Цвет заливки</param>
		void SetElementColor(int id, UnityEngine.Color color);

		/// <summary>
		/// Сбрасывает трансформацию для данного элемента.
		/// </summary>
		/// <param name="id">Идентификатор элемента</param>
		void ClearElementTransformation(int id);

		/// <summary>
		/// Применяет трансформацию к данному элементу.
		/// </summary>
		/// <param name="id">Идентификатор элемента</param>
		/// <param name="transform">Матрица трансформации</param>
		void ApplyElementTransformation(int id, ref Matrix2D transform);

		/// <summary>
		/// Устанавливает аппаратный клиппинг для элемента.
		/// </summary>
		/// <param name="id">Идентификатор элемента для которого делается клиппинг.</param>
		/// <param name="rect">Прямоугольник клиппирования.</param>
		void SetElementHwClipRect(int id, Geom2d.Rect rect);

		/// <summary>
		/// Устанавливает порядок отображения элемента: элемент рисуется после другого.
		/// </summary>
		/// <param name="id">Идентификатор элемента</param>
		/// <param name="previousId">Идентификатор элемента, после которого рисуется данный.</param>
		void PlaceElementAfter(int id, int previousId);

		/// <summary>
		/// Полная очистка элемента.
		/// </summary>
		void ClearElement(int id);

		/// <summary>
		/// Обновляет холст, но без рендеринга.
		/// </summary>
		IBatchedRender Update();

		/// <summary>
		/// Рендерит холст.
		/// </summary>
		void Draw(BatchedRender.RenderOptions options);
 
		/// <summary>
		/// Возвращает количество дочерних элементов на данном холсте
		/// </summary>
		int GetChildrenCount();
	}
}
