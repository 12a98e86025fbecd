/*
 * Base dialog that adds a DimPlane child when built and undims it when destroyed, and uses the
 * kick-in and kick-out effects as its IFancyForm appear and conceal animations.
 */
namespace Gui {
	public abstract class DialogForm : SimpleDialogForm, IFancyForm {
		private DimPlane dimPlane;

		protected DialogForm() { }

		System.Action<System.Action> IFancyForm.CreateAppearEffect() {
			return delegate(System.Action callback) {
				Fx_KickIn(callback);
			};
		}
		System.Action<System.Action> IFancyForm.CreateConcealEffect() {
			return delegate(System.Action callback) {
				Fx_KickOut(callback);
			};
		}

		protected override void _ConstructHierarchy() {
			base._ConstructHierarchy();

			dimPlane = SpawnChild<DimPlane>();
		}

		protected override void _OnDestroying() {
			base._OnDestroying();

			if (null != dimPlane) {
				dimPlane.Undim();
			}
		}
	}
}
