/*
 * Tab button whose prototype name is its Hint followed by "TabButton". The prototype is chosen
 * from whatever Hint holds when the hierarchy is built.
 */
using Logic;
using Common;

namespace Gui
{
    [TypeName("TabButton")]
    public class TabButtonWidget: ButtonWidget
    {
		private const string TYPENAME = "TabButton";

        public TabButtonWidget()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto(Hint + TYPENAME);
        }
    }
}
