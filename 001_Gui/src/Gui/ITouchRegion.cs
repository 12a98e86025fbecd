using Geom2d;
using Vector = Geom2d.Vector;

using UnityEngine;

using Graphics;

namespace Gui {
/**
 * Region with restricted borders used to query for a points belongness.
 */
public interface ITouchRegion {
	/**
	* Query for if the specified point belongs to the region.
	* @param touchPos point to check
	*/
	bool IsOpaque(Vector touchPos);

  /**
   * For solid knows nothing about translucent and returns 1. For translucent
   * returns value from an image.
   */
  byte ValueAt(Vector touchPos);
}
}
