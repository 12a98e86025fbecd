/*
 * A dialog for editing one group member. Show must call initRanks before setMember, because
 * setMember selects the member's current rank in the combo box that initRanks fills; setPolicy
 * then shows or enables the buttons. OK either asks to confirm making the member leader (rank 4)
 * or sends a set_rank request for a changed rank, and the name button asks to confirm removal. The
 * member is looked up by hero id in GameData.heroGroup.members; if it is not found it stays null
 * and the name and OK buttons do nothing.
 */
using System.Collections.Generic;

using static GameCore;
using Logic.ProtocolModels;
using Geom2d;
using Common;
using Logic.Group;
using Logic;

namespace Gui
{
	public sealed class EditRankForm : DialogForm
	{
		[BindWidget("label_info")]
		private TextWidget _lblInfo;
		[BindWidget("button_close")]
		private ButtonWidget _btnClose;
		[BindWidget("button_name")]
		private ButtonWidget _btnName;
		[BindWidget("button_ok")]
		private ButtonWidget _btnOk;
		[BindWidget("combo_ranks")]
		private ComboBoxWidget _cbRanks;
		
		/// <summary>
		/// Set by Show before initRanks. When true, the combo box gets an extra leader entry with
		/// id 4, the value that _btnOk_pressed treats as a leader change.
		/// </summary>
		private bool addLeader;
		
		private GroupMemberData member;
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Group/EditRankForm");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			_btnClose.pressed += _btnClose_pressed;
			_btnName.pressed += _btnName_pressed;
			_btnOk.pressed += _btnOk_pressed;
		}

		private void _btnClose_pressed(ButtonWidget obj)
		{
			Destroy();
		}

		private void _btnName_pressed(ButtonWidget obj)
		{
			if (member != null)
			{
				// checkGroupCooldown with the server time chooses between two removal texts. The
				// callback fills the "name" key with the member name only when no earlier step has
				// resolved it.
				string msg = (member.checkGroupCooldown(global::GameCore.LogicSession.serverTimeL)) ? "GROUP_MEMBER_REMOVE2_TEXT" : "GROUP_MEMBER_REMOVE1_TEXT";
				string str = 
					TextManager.Singleton.ParseAndFormat(
						msg, 
						delegate(string key, ref string value, ref bool result)
						{
							if (!result
								&& key == "name")
							{
								value = member.n;
								result = true;
							}
						});
				MessageForm.Warning()
						.setMessagePlainText(str)
						.setTitleText("GROUP_MEMBER_REMOVE_TITLE")
					   .setAction(_handleDelete, "GROUP_MEMBER_REMOVE_LABEL");
			}
		}

		private void _btnOk_pressed(ButtonWidget button)
		{
			if (member != null)
			{
				int rank = _cbRanks.Value;
				// Rank 4 is the leader entry added by initRanks, so it goes through a confirmation
				// and _handleChangeLeader instead of set_rank.
				if (rank == 4)
				{
					MessageForm.Warning()
							.setMessageText(
								"GROUP_MEMBERS_CHANGE_LEADER_QUESTION", 
								new object[] { 
									FormattedText.getBold(member.n)
								}
							)
						   .setTitleText("GROUP_MEMBERS_CHANGE_LEADER_TITLE")
						   .setAction(_handleChangeLeader, "GROUP_MEMBERS_CHANGE_LEADER_ACTION");
				}
				else if (rank != member.rid)
				{
					// Only a rank different from the member's current rid is sent. Choosing the
					// same rank sends nothing and leaves the form open.
					GroupSetMyRankRequestProtocolModel req = new GroupSetMyRankRequestProtocolModel();
					req.memberId = member.id;
					req.rank = rank;
					NetworkClient.SendQuery("group.set_rank", req);
					Destroy();
				}
			}
		}

		private void initRanks()
		{
			List<GroupRankData> ranks = GameData.heroGroup.ranks;
			if (ranks != null)
			{
				List<ComboBoxItemData> items = new List<ComboBoxItemData>();
				foreach (GroupRankData r in ranks)
				{
					// Each item carries the rank name as its label and the rank id as its data,
					// which setMember later selects by.
					items.Add(new ComboBoxItemData(r.name, r.id, true, string.Empty, true));
				}

				if (addLeader)
				{
					GroupRankData leader = new GroupRankData();
					leader.id = 4;
					leader.name = TextManager.Singleton.GetText("GROUP_LEADER");
					items.Add(new ComboBoxItemData(leader.name, leader.id, true, string.Empty, true));
				}

				_cbRanks.SetItems(items);
			}
		}

		private void setMember(int heroId)
		{
			List<GroupMemberData> members = GameData.heroGroup.members;
			if (members != null)
			{
				foreach (GroupMemberData m in members)
				{
					if (m.id == heroId)
					{
						member = m;
						break;
					}
				}
			}

			if (member != null)
			{
				// tm is a Unix time shown as dd.MM.yyyy. The info text is formatted from the
				// member's n, its l field and this date.
				string date = TextHelper.formatDate(Logic.LogicSession.UnixTimeToDateTime(member.tm), "dd.MM.yyyy");
				_lblInfo.Text = TextManager.Singleton.ParseAndFormat("GROUP_MEMBER_EDIT_RANK_TEXT", member.n, member.l, date);
				_cbRanks.SelectByData(member.rid);
			}
		}

		private void setPolicy(GroupPolicy policy)
		{
			// Removal is offered if the policy allows deleting members or the hero leads the
			// group. Rank changes follow the same rule with rankAssign, but OK is disabled rather
			// than hidden.
			_btnName.Visible = policy.memDel || GroupForm.Get().group().isLeader();

			bool rankAssign = policy.rankAssign || GroupForm.Get().group().isLeader();
			_btnOk.SetState(rankAssign ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
		}

		/// <summary>
		/// Called back by the warning form. Nothing is sent unless result is true, and the form
		/// then stays open.
		/// </summary>
		public void _handleDelete(bool result)
		{
			if (result && member != null)
			{
				GroupMembershipRemoveMemberRequestProtocolModel req = new GroupMembershipRemoveMemberRequestProtocolModel();
				req.memberId = member.id;
				NetworkClient.SendQuery("group.remove", req);
				Destroy();
			}
		}

		private void _handleChangeLeader(bool result)
		{
			if (result && member != null)
			{
				GroupMembershipSwapLeaderRequestProtocolModel req = new GroupMembershipSwapLeaderRequestProtocolModel();
				req.leaderId = member.id;
				NetworkClient.SendQuery("group.leader", req);
				Destroy();
			}
		}
		
		public static void Show(int heroId, GroupPolicy policy, bool addLeader)
		{
			var form = Widget.Spawn<EditRankForm>();
			form.addLeader = addLeader;
			form.initRanks();
			form.setMember(heroId);
			form.setPolicy(policy);
		}
	}
}
