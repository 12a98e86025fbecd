using System;
using System.Collections.Generic;

using UnityEngine;

namespace Match3
{
	/// <summary>
	/// Служба сервиса анимаций
	/// </summary>
	public class MusBoxService
	{
		/// <summary>
		/// Следить за происходящим
		/// </summary>
		public Boolean LOG_MUSBOX = false;

		/// <summary>
		/// Created eagerly, so all tuning values are shared by every board through Instance.
		/// </summary>
		private static MusBoxService mInstance = new MusBoxService();

		/// <summary>
		/// Экземпляр класса
		/// </summary>
		/// <value>себя</value>
		public static MusBoxService Instance
		{
			get
			{
				return mInstance;
			}
		}

		/// <summary>
		/// Время возврата блока на свое место
		/// </summary>
		public float BOUNCE_BACK_TIME = 0.2f;

		/// <summary>
		/// Уменьшение скорости перемещения без гравитации при столкновениях
		/// </summary>
		public float REDUCE_SPEED = 0.3f;

		/// <summary>
		/// Замедление времени при сжатии "череп"
		/// </summary>
		public float CHANGE_TYPE_SPEED = 0.1f;

		/// <summary>
		/// Сжатие блоков при столкновении
		/// </summary>
		public float SHAKE_HARD_SPEED = 1.2f;

		/// <summary>
		/// Покачивание блоков при столкновении
		/// </summary>
		public float SHAKE_SPEED = 0.9f;

		/// <summary>
		/// Отведение блоков при уничтожении
		/// </summary>
		public float MOVE_TO_DESTROY_SPEED = 0.2f;

		/// <summary>
		/// Время анимации замены блоков
		/// </summary>
		public float SWAP_TIME = 0.2f;

		/// <summary>
		/// Гравитация падения
		/// </summary>
		public float FALL_DOWN_GRAVITY = 784.0f; // 0.8 * 9,8 * 100

		/// <summary>
		/// Задержка перед падением блоков
		/// </summary>
		public float FALL_DOWN_DELAY = 0.05f;

		/// <summary>
		/// Гравитация при разрушении
		/// </summary>
		public float DESTROY_GRAVITY = 588.0f; // 0.6 * 9,8 * 100

		/// <summary>
		/// Кол-во циклов мигания последнего хода
		/// </summary>
		public int LESS_STONE_BLINK_COUNTER = 10;

		/// <summary>
		/// Кол-во циклов мигания последнего хода
		/// </summary>
		public int LESS_STONE_BLINK_CYCLES = 3;

		/// <summary>
		/// Конструктор
		/// </summary>
		public MusBoxService()
		{

		}

		/// <summary>
		/// Вывод всей игровой информации
		/// </summary>
		/// <param name="format">Формат записи</param>
		/// <param name="args">Аргументы вывода</param>
		[System.Diagnostics.Conditional("USE_LOGGER")]
		public void LogMusBox(string format, params object[] args)
		{
			// Calls compile away entirely unless USE_LOGGER is defined, so arguments are not
			// evaluated either.
			if (LOG_MUSBOX)
			{
				Log.d(format, args);
			}
		}

		/// <summary>
		/// Дамп состояния поля
		/// </summary>
		[System.Diagnostics.Conditional("USE_LOGGER")]
		public void LogField(List<List<Match3Cell>> field)
		{
			if (LOG_MUSBOX)
			{
				int rows, cols;

				// Prints top row first for an 8 by 8 board; a smaller field would throw out of
				// range.
				for (rows = 7; rows >= 0; rows--)
				{
					string currLine = string.Empty;
					for (cols = 0; cols < 8; cols++)
					{
						if (Match3Gameplay.IsValidCell(field[cols][rows]))
						{
							currLine = currLine + field[cols][rows].Type.ToString() + " ";
						}
						else
						{
							// Invalid cells print a dash with no trailing space, so columns do not
							// line up.
							currLine += "-";
						}
					}
					Log.d("{0}", currLine);
				}
			}
		}
	}

	/// <summary>
	/// Состояние минииграла на сервере
	/// </summary>
	public class MusBoxSavedState
	{
		/// <summary>
		/// Board state kept so an unfinished game can be restored.
		/// </summary>
		private int _blockedLevel;
		private List<List<Match3Cell>> _field;
		private Match3Rndm _random;
		private int _handMoves;
		private List<int[]> _gameHistory = new List<int[]>();

		public MusBoxSavedState()
		{
		}

		/// <summary>
		/// Количество оставшихся ходов
		/// </summary>
		/// <returns>количество</returns>
		public int HandMoves
		{
			get
			{
				return _handMoves;
			}
			set
			{
				_handMoves = value;
			}
		}

		/// <summary>
		/// Уровень блокировки игрового поля
		/// </summary>
		/// <returns>Уровень</returns>
		public int BlockedLevel
		{
			get
			{
				return _blockedLevel;
			}
			set
			{
				_blockedLevel = value;
			}
		}

		/// <summary>
		/// Поле клеток
		/// </summary>
		/// <returns>Поле</returns>
		public List<List<Match3Cell>> Field
		{
			get
			{
				return _field;
			}
			set
			{
				_field = value;
			}
		}

		/// <summary>
		/// Информация ГПСЧ
		/// </summary>
		/// <returns>ГПСЧ</returns>
		public Match3Rndm Random
		{
			get
			{
				return _random;
			}
			set
			{
				_random = value;
			}
		}

		/// <summary>
		/// История игры
		/// </summary>
		/// <value>The game history.</value>
		public List<int[]> GameHistory
		{
			get
			{
				return _gameHistory;
			}
			set
			{
				_gameHistory = value;
			}
		}

		/// <summary>
		/// Обнуление состояния
		/// </summary>
		public void Clear()
		{
			// After Clear the history, random and field are null, so callers must assign new ones
			// before reuse.
			if (_gameHistory != null)
			{
				_gameHistory.Clear();
				_gameHistory = null;
			}

			_random = null;

			if (_field != null)
			{
				for (int i = 0; i < _field.Count; i++)
				{
					if (_field[i] != null)
					{
						// Each column list is emptied as well as dropped, so any other holder of
						// those lists also sees them empty.
						_field[i].Clear();
						_field[i] = null;
					}
				}

				_field.Clear();
				_field = null;
			}
		}
	}
}
