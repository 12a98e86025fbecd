/*
 * Hero intoxication widget that only builds its children from the "IntoxicationWidget" prototype
 * and adds no behaviour of its own.
 */
using Common;
using Logic;
using UnityEngine;
using Gui.Animation;

namespace Gui {
  [TypeName ("hero_intoxication")]
  public sealed class IntoxicationWidget : Widget {

    public IntoxicationWidget() : base () {
    }
    
		protected override void _ConstructHierarchy() {
			base._ConstructHierarchy();
			ApplyProto("IntoxicationWidget");
		}

		protected override void _OnConstructed() {
			base._OnConstructed();
		}
	}
}
