/*
 * Geometry sources write into an IStaticGeometryBuffer under a Matrix2D transform; transform
 * sources change a caller's matrix in place through a ref parameter.
 */
using UnityEngine;
using Geom2d;
using Graphics;
using Logger = Common.Logger.Logger;
using IndexPath = System.Collections.Generic.LinkedList<int>;

using Animations;

namespace Gui {
  public interface IStaticGeometrySource {
    [NoUnity]
    void CreateGeometry(IStaticGeometryBuffer buffer,
        Matrix2D transform);
  }

  public interface ITransformSource {
    void ApplyTransform(ref Matrix2D userTransform);
  }
}
