/*
 * Shows a modal dialog from the BattleFailInfoForm prototype. It joins two localized texts with a
 * line break, shows the image that matches the hero's class, and closes on OK. Links in the text
 * go to a handler set through SetLinkResolverHandler. When that handler accepts a link, the form
 * closes itself without its effects.
 */
using System;
using Common;
using static Common.Strings;
using Geom2d;
using UnityEngine;

namespace Gui
{
	public class BattleFailInfoForm: DialogForm
	{
		[BindWidget("label_text")]
		private HintedTextWidget _labelText;
		[BindWidget("button_ok")]
		private ButtonWidget _okBtn;

		[BindWidget("character_rock")]
		private ImageWidget _characterRock;
		[BindWidget("character_meloman")]
		private ImageWidget _characterMeloman;
		[BindWidget("character_urban")]
		private ImageWidget _characterUrban;
		[BindWidget("character_club")]
		private ImageWidget _characterClub;

		public BattleFailInfoForm() : base() { FormType = Form.Type.Modal; }
		private event Func<Common.Strings.OpenFormLink, bool> _linkResolverHandler;

		#region Overrides
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("BattleFailInfoForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			// The OK button only destroys the form; nothing else is reported back.
			_okBtn.pressed += b => Destroy();

			string text = TextManager.Singleton.GetText("BATTLE_LOOSE_INFO_TEXT_1") + "<br>" + TextManager.Singleton.GetText("BATTLE_LOOSE_INFO_TEXT_2");
			_labelText.Text = text;
			_labelText.SetCustomRaizeHandler(_linkResolver);

			// Only class IDs 1 to 4 map to an image; every other ID yields null.
			_getCharImage(Logic.GameData.hero.classID).Visible = true;
		}
		#endregion

		public static BattleFailInfoForm Show()
		{
			BattleFailInfoForm form = Widget.Spawn<BattleFailInfoForm>();
			return form;	
		}

		#region Overrides
		protected override void _OnDestroy()
		{
			// Drops the caller's delegate so the destroyed form keeps no reference to it.
			_linkResolverHandler = null;

			base._OnDestroy();
		}
		#endregion

		public void SetLinkResolverHandler(Func<OpenFormLink, bool> handler){_linkResolverHandler = handler;}
		private bool _linkResolver(Vector pos, out HintedTextWidget.HintedAction hintedAction)
		{
			hintedAction = HintedTextWidget.HintedAction.None;
			int hint = _labelText.GetHint(pos, "link");
			// A hint above zero means the click hit a "link" area, and the hint value is cast
			// straight to OpenFormLink.
			if(hint > 0 && _linkResolverHandler != null && _linkResolverHandler((OpenFormLink)hint)){
				// Turns enableFx off only around Destroy, so this close skips its effects, then
				// restores the previous setting.
				bool fx = enableFx;
				enableFx = false;
				Destroy();
				enableFx = fx;
				return true;
			}
			return false;
		}

		private ImageWidget _getCharImage(int classID){
			switch(classID){
				case 1: return _characterRock;
				case 2: return _characterMeloman;
				case 3: return _characterUrban;
				case 4: return _characterClub;
				default: return null;
			}
		}
	}
}
