/*
 * Reads a polygon outline from text of "x,y" pairs separated by semicolons and reports whether a
 * touch position falls inside it. The constructor fills the point list once. IsOpaque casts a ray
 * from the rounded touch point and counts how many outline edges Intersect reports as crossed,
 * where an odd count means inside. ValueAt turns that answer into 1 or 0.
 */
using System;
using System.Collections.Generic;
using Geom2d;

namespace Gui
{

  public class OutlineTouchRegion : ITouchRegion
  {
    private struct Point
    {
      public int x;
      public int y;
      public Point(int X, int Y)
      {
        x = X;
        y = Y;
      }
    }

    private List<Point> outline = new List<Point>();

    public OutlineTouchRegion(string outlineData)
    {
      if (outlineData != null)
      {
        string[] points = outlineData.Split(new char[]{';'});
        for (int i=0; i<points.Length; i++)
        {
          string[] data = points[i].Split(new char[]{','});
          // Entries without exactly two comma-separated parts, or with either part failing to
          // parse, are skipped, so "3,4;x,5;7,8" yields two points.
          if (data.Length == 2)
          {
            Point p = new Point();
            bool okx = int.TryParse(data[0], out p.x);
            bool oky = int.TryParse(data[1], out p.y);
            if (okx && oky)
            {
              outline.Add(p);
            }
          } // else, the point doesn't have valid data
        }
      }
    }

    // ITouchRegion
    public bool IsOpaque(Vector touchPos)
    {
      // Fewer than three points enclose no area, which also covers null or empty input.
      if (outline.Count < 3)
      {
        return false;
      }
      // raytest, look only to the right
      Point raystart = new Point((int)(touchPos.x + 0.5f), (int)(touchPos.y + 0.5f));
      // The extra unit of y tilts the ray slightly, so horizontal edges are not parallel to it.
      // Edges lying wholly more than 4096 units to the right are never counted.
      Point raystop = new Point(raystart.x + 4096, raystart.y + 1);
      int points = outline.Count;
      int crossings = 0;
      for (int i=0; i<points; i++)
      {
        // The modulo joins the last point back to the first, closing the outline.
        if (Intersect(outline[i], outline[(i+1) % points], raystart, raystop))
        {
          crossings++;
        }
      }
      return crossings % 2 == 1;
    }

    // ITouchRegion
    public byte ValueAt(Vector touchPos)
    {
      return IsOpaque(touchPos) ? (byte)1 : (byte)0;
    }

    private static bool Intersect(Point p11, Point p12,
                                  Point p21, Point p22)
    {
      // Make p11l the left point of the first segment
      Point p11l;
      Point p12r;
      if (p11.x <= p12.x)
      {
        p11l = p11;
        p12r = p12;
      } else
      {
        p11l = p12;
        p12r = p11;
      }
      // Make p21l the left point of the second segment
      Point p21l;
      Point p22r;
      if (p21.x <= p22.x)
      {
        p21l = p21;
        p22r = p22;
      } else
      {
        p21l = p22;
        p22r = p21;
      }
      double ka = 0.0; // line p11l-p12r
      double La = 0.0;
      double dx = p12r.x - p11l.x;
      if (Math.Abs(dx) > 0.0)
      {
        ka = (p12r.y - p11l.y) / dx;
      }

      double kb = 0.0; // line p21l-p22r
      double Lb = 0.0;
      dx = p22r.x - p21l.x;
      if (Math.Abs(dx) > 0.0)
      {
        kb = (p22r.y - p21l.y) / dx;
      }

      // A vertical first segment has no finite slope, so ka stays 0 and the second line is
      // evaluated at its x. If both segments are vertical, both slopes are 0 and the parallel
      // check returns false.
      if (p11l.x == p12r.x && p21l.x != p22r.x)
      {
        // vertical first segment: test the second line at its x
        double y = p21l.y + kb * (p11l.x - p21l.x);
        return p11l.x >= p21l.x && p11l.x <= p22r.x &&
               y >= Math.Min(p11l.y, p12r.y) && y <= Math.Max(p11l.y, p12r.y);
      }

      if (Math.Abs(ka - kb) < 1e-10)
      {
        return false; // parallel lines
      }

      La = p11l.y - ka*p11l.x;
      Lb = p21l.y - kb*p21l.x;
      // With ka=0, La=2, kb=1 and Lb=0, x=(0-2)/(0-1)=2, which is then range-checked against both
      // segments.
      double x = (Lb - La) / (ka - kb);
      // Check if intersection is on both segments
      if (x >= p11l.x && x <= p12r.x && x >= p21l.x && x <= p22r.x)
      {
        return true; // intersection inside both segments
      }
      return false;
    }
  }
}
