/*
 * Static store that keeps the find-enemy search type, search string, blockCoward flag, result list
 * and an int array between uses of the search form. Clear resets all of these.
 */
using System.Collections.Generic;
using System;
using Common;
using GameUtils;
using Logic;
using Logic.ProtocolModels;
using UnityEngine;

namespace Gui
{
	public static class FindEnemyFormData
	{
		static FindEnemyForm.SearchType _constScharchType;
		static string _constSearchString;
		static bool _constBlockCoward;
		static int[] _rand;

		static List<AbstractData> _data = null;

		public static void Clear()
		{
			_data = null;
			_rand = null;
			blockCoward = false;
			SearchString = null;
			SearchType = FindEnemyForm.SearchType.SEARCH_EQUAL;
		}

		public static FindEnemyForm.SearchType SearchType
		{
			get
			{
				return _constScharchType;
			}
			set
			{
				_constScharchType = value;
			}
		}

		public static string SearchString
		{
			get
			{
				return _constSearchString;
			}
			set
			{
				_constSearchString = value;
			}
		}

		public static bool blockCoward
		{
			get
			{
				return _constBlockCoward;
			}
			set
			{
				_constBlockCoward = value;
			}
		}

		public static List<AbstractData> Data
		{
			get
			{
				return _data;
			}
			set
			{
				// Null or the same list is ignored, so only Clear can set Data back to null.
				if (value != null && value != _data)
				{
					_data = value;
				}
			}
		}

		public static int[] Random
		{
			get
			{
				return _rand;
			}
			set
			{
				// The array is copied, so later edits to the caller's array do not reach the
				// stored one. The getter returns the stored array itself.
				if (value != null && value != _rand)
				{
					_rand = new int[value.Length];
					value.CopyTo(_rand, 0);
				}
			}
		}
	}
}
