/*
 * Pairs a text string with the TextFile that lists it, so a loaded text knows which file it came
 * from.
 */
namespace Common
{
	//текст и файл, в котором он хранится
	public class TextData
	{
		public TextData(string theText, TextFile theFile)
		{
			mText = theText;
			// mFile is still null at this point, so TextFile.AddText accepts the text, adds it to
			// the file's list, and the file is recorded.
			if(theFile.AddText(this))
				mFile = theFile;
		}

		public override string ToString()
		{
			return mText;
		}

		public TextFile File
		{
			get{ return mFile; }
		}

		public string Text
		{
			get{ return mText; }
			set{ mText = value; }
		}

		protected TextFile mFile;
		protected string mText = string.Empty;
	}
}
