/*
 * A dialog for writing a message. The OK handler reads the edit box and, if it holds text, sends
 * it as a create-topic request on the "group.bb_msg" query, with network bars shown and a
 * 15-second timeout. Both close and OK destroy the form. The IFancyForm members hand back the
 * kick-in and kick-out effects as delegates.
 */
using System;

using Geom2d;
using Gui;
using Common;
using Logic.ProtocolModels;
using Logic;
using static GameCore;
using Graphics;

namespace Gui
{
	public sealed class CreateMsgForm : Form, IFancyForm
	{
		[BindWidget("editbox_msg")]
		private EditBoxWidget _editMsg;
		[BindWidget("button_close")]
		private ButtonWidget _btnClose;
		[BindWidget("button_ok")]
		private ButtonWidget _btnOk;
		
		public static void Show()
		{
			CreateMsgForm form = Widget.Spawn<CreateMsgForm>();
		}

		/// <summary>
		/// The effect is returned as a delegate rather than played here, so the caller decides when
		/// to run it and passes the callback that runs after it.
		/// </summary>
		Action<Action> IFancyForm.CreateAppearEffect()
		{
			return delegate(Action callback)
			{
				this.Fx_KickIn(callback);
			};
		}

		Action<Action> IFancyForm.CreateConcealEffect()
		{
			return delegate(Action callback)
			{
				this.Fx_KickOut(callback);
			};
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Group/CreateMsgForm");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			_btnClose.pressed += _btnClose_pressed;
			_btnOk.pressed += _btnOk_pressed;
		}
		
		private void _btnClose_pressed(ButtonWidget button)
		{
			Destroy();
		}
		
		private void _btnOk_pressed(ButtonWidget button) 
		{
			string text = _editMsg.EditWidget.Text;
			if (!string.IsNullOrEmpty(text))
			{
				GroupForumCreateTopicRequestProtocolModel req = new GroupForumCreateTopicRequestProtocolModel();
				req.message = text;
				NetworkClient.SendQuery(
					"group.bb_msg",
					req,
					showNetworkBars: true,
					timeoutInSeconds: 15f
				);
			}
			
			// The form closes even when the text is empty, so OK with nothing typed works like
			// close and sends nothing.
			Destroy();
		}
	}
}
