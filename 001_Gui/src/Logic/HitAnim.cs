/*
 * Hit animation record that links an id to an animation label and builds its localisation key.
 */
using Common;
using Gui;
using Logic.ProtocolModels;
using UnityEngine;

namespace Logic
{
	public class HitAnim: AbstractData
	{
		[PropertyBinder] public int    id;
		[PropertyBinder] public string label;


		// AbstractData
		public override int getId()
		{
			return id;
		}


		public GameEnum.eAnims animID()
		{
			// Resolves the label string to an animation enum through GameEnum.
			return GameEnum.eAnim_findAnim(label);
		}


		public static string getHitAnimTagName(int id)
		{
			// Id 42 gives "TBL_HIT_ANIMATION_000042_NAME"; an id of 0 or less gives an empty
			// string.
			return (id > 0) ? string.Format("TBL_HIT_ANIMATION_{0:D6}_NAME", id) : string.Empty;
		}


		public string name
		{
			get { return getHitAnimTagName(id); }
		}
	}
}
