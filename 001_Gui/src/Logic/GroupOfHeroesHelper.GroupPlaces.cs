namespace Logic {
	public partial class GroupOfHeroesHelper {
		const int GROUP_ROWS = 5;

		/// <summary>
		/// Place of the hero in the group picture: the first hero stands alone in front, the next
		/// rows hold two, three, four and five heroes (fifteen in all), each row further back,
		/// higher and smaller. The offset is the feet point and the height the figure height, both
		/// in parts of the place; the front row has the base height.
		/// </summary>
		void _GetPositionAndHeight(int index, out Geom2d.Vector offset, out float height) {
			int row = 0;
			int first = 0;
			while (row < GROUP_ROWS - 1 && index >= first + row + 1) {
				first += row + 1;
				++row;
			}
			int place = index - first;

			height = _baseHeight * (1f - row * 0.1f);
			offset = new Geom2d.Vector(0.5f + (place - row * 0.5f) * 0.17f, 1f - row * 0.06f);
		}
	}
}
