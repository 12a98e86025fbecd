using System.Collections.Generic;

using UnityEngine;
using Geom2d;
using Graphics;
using Color = UnityEngine.Color;
using Rect = Geom2d.Rect;

namespace Gui {
  /**
   * Interface to draw directly on screen. Is passed through the tree of static
   * geometry sources (StaticGeometryComposite and any widget currently). The
   * main idea is to get rid of many Rendering layers, that can't be batched
   * together, by making batching here.
   * There are a few implementations. Raw implementation StaticGeometryBuffer,
   * draws everything directly without batching. Graph nodes, like
   * StaticGeometryComposite and widgets passes commands to draw through
   * implementation until get to end if the StaticGeometryComposite (by passing
   * batcher to implementation). Graph leaf, implementation
   * BatcherStaticGeometryBatcher, accumulates commands in batches (by material)
   * and keeps global Z order.
   */
  public interface IStaticGeometryBuffer {
    void ClearGeometry();

    /// <summary>
    /// When clearList is true the caller's list is emptied after its contents are taken, so it can
    /// be refilled for the next frame.
    /// </summary>
    void Add(List<ImageRect> list, bool clearList);

    /// <summary>
    /// Same as the plain Add, but every rect is shifted by offset first.
    /// </summary>
    void Add(List<ImageRect> list, Vector offset, bool clearList);

    void AddFill(Rect rect, Color color);

    void AddImage(Rect rect, ITextureRect texture);

    void AddImage(Rect rect, ITextureRect texture, Rect uvRect);

    void AddImage(Rect rect, ITextureRect texture, Color color);

    void AddImage(Rect rect, ITextureRect texture, Rect uvRect, Color color);

    void AddImage(ImageRect imageRect);

    void AddImageFrame(Rect rect, Image image, Rect theTexRect, ScaleGrid scaleGrid);

    void AddImageFrame(Rect rect, Image image, Rect theTexRect, ScaleGrid scaleGrid, Color color);

    void AddImageFrame(Rect rect, Image image, Rect theTexRect, ScaleGrid scaleGrid, RotateDirection rotate, bool horzFlip, bool vertFlip);

    void AddImageFrame(Rect rect, Image image, Rect theTexRect, ScaleGrid scaleGrid, Color color, RotateDirection rotate, bool horzFlip, bool vertFlip);

    void SetImageRectList(List<ImageRect> list);

    /// <summary>
    /// Following commands go into the batch for this material, tinted with color.
    /// </summary>
    void SetMaterial(MaterialHolder material, Color color);

    /// <summary>
    /// Limits later drawing to clipRect in screen space.
    /// </summary>
    void Clip(Rect clipRect);

    Color GetColor();

    void SetColor(Color color);
  }

  /// <summary>
  /// Values start at 3, after ResourceAttribute's id, group and path (0 to 2), so the two enums
  /// share one index range.
  /// </summary>
  public enum SoundResourceAttribute {
    begin = 3,
    /// <summary>
    /// volume equals begin (3), so auto_upload is 4 and end is 5, one past the last attribute.
    /// </summary>
    volume = begin,
    auto_upload,
    end
  }
}
