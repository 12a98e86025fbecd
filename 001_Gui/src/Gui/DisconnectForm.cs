/*
 * Modal error form built from the "DisconnectForm" proto, titled "ERROR_TITLE" in white and black,
 * playing the "message" sound when shown. Escape does nothing; Find returns an open instance only
 * once it is fully constructed.
 */
namespace Gui {
	public sealed class DisconnectForm : MessageForm {
		public DisconnectForm() { }

		static public  DisconnectForm Show() {
			return Widget.Spawn<DisconnectForm>();
		}

		static public DisconnectForm Find() {
			return Form.Query(delegate(Form form){ return form is DisconnectForm && Widget.Age.Constructed == form.GetAge(); }) as DisconnectForm;
		}

		protected override void _Construct() {
			base._Construct();
			FormType = Type.Modal;
			_messageType = MessageType.CustomForm;
		}

		/// <summary>
		/// Replaces the base hierarchy instead of extending it, because base._ConstructHierarchy is
		/// not called.
		/// </summary>
		protected override void _ConstructHierarchy() {
			ApplyProto("DisconnectForm");
		}

		protected override void _OnConstructed() {
			base._OnConstructed();
			setTitleText("ERROR_TITLE");
			setTitleColor(UnityEngine.Color.white, UnityEngine.Color.black);
            Audio.SoundManager.PlaySoundCoroutine("message");
		}

		protected sealed override void OnEscape() { }
	}
}
