using System.Collections.Generic;

namespace Common
{
	public class TextFile
	{
		//конструктор
		public TextFile()
		{
		}
		
		//хранит ссылку на текст
		public bool AddText(TextData theText)
		{
			// A text belongs to at most one file; a text already owned by another file is refused.
			if(theText.File != null)
				//это не наш текст - уже был добавлен в какой-то файл
				return false;
			
			mTexts.Add(theText);
			return true;
		}

		//массив ссылок на текст в нем
		protected List<TextData> mTexts = new List<TextData>();
		

	}
}
