using Common;
using UnityEngine;

//-----------------------------------------------------------------
/// <summary>
/// Пул ресурсов. Позволяет держать ссылки на ресурсы требующие обязательного удаления:
/// шейдера, текстуры и прочее.
/// </summary>
[ThreadSafe]
public interface IResourcePool
{
	/// <summary>
	/// Возвращает оценку памяти, резервируемой пулом ресурсов. 
	/// Пул держит в своем распоряжении ресурсы гарантированно обходимые ему для корректной работы.
	/// </summary>
	/// <param name="cpuMem">оценка памяти хранимой в RAM</param>
	/// <param name="gpuMem">оценка памяти хранимой в VRAM</param>
	/// <returns>false если словили бяку</returns>
	bool GetReservedMemory(out int cpuMem, out int gpuMem);

	/// <summary>
	/// Завершение жизни пула ресурсов.
	/// </summary>
	void Clear();

	/// <summary>
	/// Метод для внешней надстройки ручками вызывается пулу ресурсов каждый тик.
	/// </summary>
	/// <param name="dt">длительность тика</param>
	void OnTick(float dt);
}
