using System.Collections.Generic;
using Logic;

namespace Gui
{
	/// <summary>
	/// The player's side of the war, one slot per member, each with a button to buy that member
	/// a defence. The portraits are the war screen's; this form only shows them.
	/// </summary>
	public sealed class WarBuySupportForm : DialogForm
	{
		[BindWidget("members")]
		private StackWidget _members;

		[BindWidget("button_close")]
		private ButtonWidget _closeButton;

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Group/War/WarBuySupportForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_closeButton != null)
				_closeButton.pressed += b => Destroy();
		}

		public static void show(WarInfoData warInfo, Dictionary<int, GeometrySnapshot> portraits)
		{
			if (warInfo == null)
				return;

			var form = Widget.Spawn<WarBuySupportForm>();
			if (form._members == null)
				return;

			foreach (GroupWarMemberData member in warInfo.yourMembers)
			{
				var slot = Widget.Spawn<WarMemberSupportSlotWidget>();
				GeometrySnapshot portrait = null;
				bool external = portraits != null && portraits.TryGetValue(member.id, out portrait);
				slot.initMemberData(member, warInfo, external);
				if (external)
					slot.setPortrait(portrait, false);
				slot.AttachTo(form._members);
			}
		}
	}
}
