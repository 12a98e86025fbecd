namespace Gui
{
    public partial class WarCrowdWidget
    {
        /// <summary>
        /// Place of the member of the given rank in the crowd: the top fighter stands in front in
        /// the middle, the next ones behind him by pairs, left and right, smaller and darker.
        /// Position is the feet point and height the figure height, both in parts of the widget.
        /// </summary>
        private void _groupImage_getPositionHeightColor(int index, out Geom2d.Vector position, out float height, out UnityEngine.Color color)
        {
            int row = (index + 1) / 2;
            int side = index == 0 ? 0 : (index % 2 == 1 ? -1 : 1);

            position = new Geom2d.Vector(0.5f + side * row * 0.18f, 1.0f - row * 0.05f);
            height = 0.75f - row * 0.08f;

            float light = 1.0f - row * 0.2f;
            color = new UnityEngine.Color(light, light, light, 1.0f);
        }
    }
}
