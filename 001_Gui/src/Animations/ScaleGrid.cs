/*
 * Parses a scale-grid rectangle from four semicolon-separated floats in the order x0;x1;y0;y1, and
 * ToString writes them back in the same order. Void is a shared empty instance.
 */
namespace Animations {
public class ScaleGrid
{
	public static ScaleGrid Void = new ScaleGrid(null);
	
	public ScaleGrid(string text)
	{
		if (!string.IsNullOrEmpty(text)) {
			string[] values = text.Split(';');
			float x0, x1, y0, y1;
			// Any other input, such as three values or an unparsable number, leaves the grid
			// empty.
			if (values.Length == 4 && float.TryParse(values[0], out x0) && float.TryParse(values[1], out x1) && float.TryParse(values[2], out y0) && float.TryParse(values[3], out y1)) {
				mRect = new Geom2d.Rect(new Geom2d.Vector(x0, y0), new Geom2d.Vector(x1, y1));
				mIsEmpty = mRect.IsEmpty;
			}
		}
	}

	public override string ToString ()
	{
		return mIsEmpty ? string.Empty : mRect.pt00.x + ";" + mRect.pt11.x + ";" + mRect.pt00.y + ";" + mRect.pt11.y;
	}
	
	public bool IsEmpty {get{return mIsEmpty;}}
	public Geom2d.Rect InnerRect {get {return mRect;}}
	
	private bool mIsEmpty = true;
	private Geom2d.Rect mRect = Geom2d.Rect.Empty;
}
}
