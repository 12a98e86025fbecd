using System;

using UnityEngine;


namespace Match3
{
	/// <summary>
	/// Клетки поля
	/// </summary>
	public class Match3Cell
	{
		/// <summary>
		/// Тип клетки
		/// </summary>
		public IMiniGameBoard.TokenType Type;
		/// <summary>
		/// X is the column and Y the row; the field is indexed as field[X][Y].
		/// </summary>
		public int X, Y;
		public bool IsValid;

		public Match3Cell(int x, int y, IMiniGameBoard.TokenType t)
		{
			X = x;
			Y = y;
			IsValid = true;
			Type = t;
		}

		/// <summary>
		/// Проверка типов
		/// </summary>
		/// <returns><c>true</c>, if types equal, <c>false</c> otherwise.</returns>
		/// <param name="lType">Тип 1</param>
		/// <param name="rType">Тип 2</param>
		public static bool compareTypes(IMiniGameBoard.TokenType lType, IMiniGameBoard.TokenType rType)
		{
			// EMPTY and GEAR never match anything, not even themselves.
			return lType != IMiniGameBoard.TokenType.EMPTY && lType != IMiniGameBoard.TokenType.GEAR && rType != IMiniGameBoard.TokenType.EMPTY && rType != IMiniGameBoard.TokenType.GEAR && lType == rType;
		}

		/// <summary>
		/// Only marks the cell invalid; the object remains in the field.
		/// </summary>
		public void destroy()
		{
			IsValid = false;
		}

		public bool isCup()
		{
			return (this.Type == IMiniGameBoard.TokenType.SILVER || this.Type == IMiniGameBoard.TokenType.GOLD);
		}
	}
}
