/*
 * Shows a dialog that asks the player to confirm a group war declaration. Show spawns a fresh
 * form, and _initShow fills it from a WarDeclareInfo: the at group goes on the left and the df
 * group on the right, each with its war point bar and group info. The same info also supplies the
 * bold reward line and the danger text. Pressing OK closes the dialog, opens the hero's group form
 * and sends a war.start query naming the df group; the close button or a tap on either group name
 * only closes it.
 */
using UnityEngine;
using Logic;
using Common;

namespace Gui
{
	public class WarDeclareForm : DialogForm
	{
		public const int MAX_GROUP_NAME_SIZE = 150;

		[BindWidget("label_war")]
		private TextWidget _lblWar;

		[BindWidget("groupInfoLeft")]
		private GroupInfoWidget groupInfoLeft;

		[BindWidget("groupInfoRight")]
		private GroupInfoWidget groupInfoRight;

		[BindWidget("warPointsLeft")]
		private WarPointsBarWidget warPointsLeft;

		[BindWidget("warPointsRight")]
		private WarPointsBarWidget warPointsRight;

		[BindWidget("label_danger_level")]
		private TextWidget _lblDangerLevel;

		[BindWidget("label_reward")]
		private TextWidget _lblReward;

		[BindWidget("button_close")]
		private ButtonWidget _btnClose;

		[BindWidget("button_ok")]
		private ButtonWidget _btnOk;

		private Logic.WarDeclareInfo _info = null;

		public WarDeclareForm()
		{

		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Group/War/WarDeclareForm");

		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			// A tap on either group's name closes the dialog and takes no other action on that
			// group.
			groupInfoLeft.groupNameTapHandler += _OnGroupNameTap;
			groupInfoRight.groupNameTapHandler += _OnGroupNameTap;

			_btnClose.pressed += _onClose;
			_btnOk.pressed += _onOk;
			
			_lblWar.Text = TextManager.Singleton.GetText("GROUP_TAB_WAR") + "!";
		}

		private void _OnGroupNameTap(HintedTextWidget.HintedAction hintedAction)
		{
			this.Destroy();
		}

		protected override void _OnDestroy()
		{
			base._OnDestroy();
		}

		/// <summary>
		/// Each call spawns a new form, so two calls give two dialogs; a null info leaves every
		/// bound widget with its prototype content.
		/// </summary>
		public static void Show(Logic.WarDeclareInfo info)
		{
			WarDeclareForm window = Widget.Spawn<WarDeclareForm>();
			window._initShow(info);
		}

		private void _initShow(Logic.WarDeclareInfo info)
		{
			// Stored so _onOk can read the df group's id when the war is started.
			_info = info;
			if (info != null)
			{
				Logic.GroupWarInfoData groupInfoLeftData = info.at;
				Logic.GroupWarInfoData groupInfoRightData = info.df;
				if ((warPointsLeft != null) && (groupInfoLeftData != null))
				{
					warPointsLeft.setWarPointsValue(groupInfoLeftData.coins, groupInfoLeftData.coinsMax);
				}

				if ((warPointsRight != null) && (groupInfoRightData != null))
				{
					warPointsRight.setWarPointsValue(groupInfoRightData.coins, groupInfoRightData.coinsMax);
				}

				// Shows bn as a bold gain followed by the medium war point icon, for example "+25"
				// and the icon.
				_lblReward.Text = FormattedText.getBold("+" + info.bn + GameRender.GetCurrencyIcon(GameRender.CurrencyType.WARPOINT, GameRender.IconSize.MEDIUM));
				_lblDangerLevel.Text = _selectDangerText(info.dl);

				_updateEmblems(info);
			}
		}

		/// <summary>
		/// Maps the danger value to the text keys WAR_DANGER_LEVEL_1 to _5. A value of at least 3
		/// gives 5, at least 1 gives 4, at least -1 gives 3, and above -3 gives 2; anything else
		/// gives 1, including exactly -3 and NaN. For example, 0.5 gives 3 and -2 gives 2.
		/// </summary>
		private string _selectDangerText(float dLevel)
		{
			int level = 1;
			if (dLevel >= 3)
			{
				level = 5;
			}
			else if (dLevel >= 1)
			{
				level = 4;
			}
			else if (dLevel >= -1)
			{
				level = 3;
			}
			else if (dLevel > -3)
			{
				level = 2;
			}
			else
			{
				level = 1;
			}

			return TextManager.Singleton.GetText("WAR_DANGER_LEVEL_" + level);
		}

		private void _updateEmblems(Logic.WarDeclareInfo info)
		{
			if (info != null)
			{
				if (groupInfoLeft != null && info.at != null)
				{
					groupInfoLeft.init(info.at.name, info.at);
				}

				if (groupInfoRight != null && info.df != null)
				{
					groupInfoRight.init(info.df.name, info.df);
				}
			}
		}

		private void _onOk(ButtonWidget button)
		{
			// The dialog closes first. The group form and the war.start query follow only when a
			// df group is known, and the query carries that group's id.
			this.Destroy();

			if ((_info != null) && (_info.df != null))
			{
				GroupForm.Spawn(Logic.GameData.hero.grId, 4);
				Logic.ProtocolModels.WarStartRequestProtocolModel protocolModel = new Logic.ProtocolModels.WarStartRequestProtocolModel();
				protocolModel.groupId = _info.df.id;
				GameCore.NetworkClient.SendQuery("war.start", protocolModel, true);
			}
		}

		private void _onClose(ButtonWidget button)
		{
			this.Destroy();
		}
	}
}
