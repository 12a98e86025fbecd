/*
 * Map cloud layer whose whole layout comes from the Map/CloudsWidget prototype.
 */
namespace Gui.Map
{
    [TypeName("CloudsWidget")]
    public sealed class CloudsWidget : Widget
    {
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Map/CloudsWidget");
        }
    }
}
