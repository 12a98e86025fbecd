/*
 * Loads localized key=value texts for one language from resource text files, stores them by key,
 * and serves them with optional case modifiers written after '|' in the key. Load reads from
 * ResourcePath plus the compact locale, so ResourcePath must be set first. ParseAndFormat expands
 * [key], [$] and [?] insets and {context} placeholders recursively. A stack of keys already being
 * expanded keeps a text from including itself. TextHelper and other code reach this class through
 * the shared Singleton.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

using UnityEngine;


namespace Common
{
	//загружает, управляет и предоставляет тексты
	public class TextManager
	{
		public enum TagFormat : int
		{
			None = 0,
			FirstUp = 1,
			UpperCase = 2,
			LowerCase = 3
		}

		/// <summary>
		/// Separates a key from its modifiers. The first modifier is read as a TagFormat number, so
		/// "TITLE|2" returns the TITLE text in upper case.
		/// </summary>
		private static char _tagModifiersSeparator = '|';

		//для справки
		public static int numEmtyTags = 0;

		public static readonly TextManager Singleton = new TextManager();

		public string ResourcePath
		{
			get{ return mResourcePath; }
			set{ mResourcePath = value; }
		}

		/// <summary>
		/// Same as GetText, so an unknown key comes back as "[key]".
		/// </summary>
		public string this[string theKey]{			
			get{ return GetText(theKey);}
		}

		public TextManager()
		{
			_loadReplacements();
		}

		private bool _loadReplacements()
		{
			// Escaped newlines ("\n" written in the file) in values become "<br>" tags; applied to every loaded value.
			mReplacement.Add("\\n", "<br>");
			return true;
		}

		/// <summary>
		/// Turns "en_US" into "enUS" and appends it to ResourcePath. Texts and files are cleared
		/// before the folder is checked, so a language with no assets leaves the manager empty and
		/// returns false. Every asset found is released in finally, even if parsing throws.
		/// </summary>
		public bool Load(string theLang)
		{
			theLang = LanguageIds.getLocaleCompact(theLang);
		
			string path = mResourcePath + theLang;
		
			mTexts.Clear();
			mFiles.Clear();
			
			Resource<TextAsset>[] assets = Resource.GetAll<TextAsset>(path);
			if(assets == null || assets.Length < 1)
				return false;
			
			try
			{
				foreach(Resource<TextAsset> asset in assets)
					LoadTextFile(asset.Value(), true);
			}
			finally
			{
				foreach(Resource<TextAsset> asset in assets)
					asset.Release();
				
				assets = null;
			}
			
			return true;
		}

		protected bool LoadTextFile(TextAsset theAsset, bool bLoadEmptyTags)
		{
			return LoadTextFile(theAsset.name, theAsset.text, bLoadEmptyTags, false);
		}

		/// <summary>
		/// Reads line by line, skipping blank lines and lines starting with "//". Each line is
		/// split at its first '=', key and value are trimmed, and the replacements are applied, so
		/// "HELLO = Hi\nthere" gives key HELLO with "Hi&lt;br&gt;there". With bLoadEmptyTags, a
		/// line without '=' becomes a key with empty text and is counted in numEmtyTags. A repeated
		/// key is logged and keeps its first value unless overrideTag is set.
		/// </summary>
		protected bool LoadTextFile(string filename, string text, bool bLoadEmptyTags, bool overrideTag)
		{
			StringReader sr = new StringReader(text);
			if(!mFiles.ContainsKey(filename))
				mFiles[filename] = new TextFile();
			
			TextFile file = mFiles[filename];
			
			string line = sr.ReadLine();
			if(line != null)
			{
				// Only the first line can carry the BOM, so only it is checked.
				if(line != string.Empty && line[0] == 0xfeff) // Byte Order Mark (BOM)
				{
					line = line.Remove(0, 1);
				}
			}

			while (line != null)
			{
				if (line.Length == 0)
				{
					line = sr.ReadLine();
					continue;
				}

				line = line.Trim();
				if (line.StartsWith("//"))
				{
					line = sr.ReadLine();
					continue;
				}
				
				int idx = line.IndexOf("=");
				int valIdx = idx + 1;
				
				if (idx == -1 && bLoadEmptyTags)
				{
					idx = line.Length;
					valIdx = -1;
					numEmtyTags++;
				} 

				string key = line.Substring(0, idx).Trim();
				if(!string.IsNullOrEmpty(key))
				{
					string content = (valIdx == -1) ? string.Empty : line.Substring(valIdx).Trim();
					foreach (KeyValuePair<string, string> rep in mReplacement)
					{
						content = content.Replace(rep.Key, rep.Value);
					}

					if(!mTexts.ContainsKey(key) || overrideTag)
                    {
						mTexts[key] = new TextData (content, file);
                    }
                    else
                    {
						Log.e(String.Format("Duplicate aText key={0}, file={1}", key, filename));
					}
				}
				line = sr.ReadLine();
			}
			sr.Close();
			return true;
		}
		
		public string GetText(string theKey)
		{
		
			return GetText(theKey, true);
		}
		
		/// <summary>
		/// An empty key gives an empty string. An unknown key gives "[key]" with its modifiers
		/// removed, or an empty string when errorLabel is false. A known text is then recased
		/// according to the modifier.
		/// </summary>
		public string GetText(string theKey, bool errorLabel)
		{
			if(string.IsNullOrEmpty(theKey)) {
				return string.Empty;
			}

			TagFormat format = TagFormat.None;
			if(!IsText(ref theKey, out format)) {
				if(errorLabel) {
					return string.Format("[{0}]", theKey);
				} else {
					return string.Empty;
				}
			}

			string result = mTexts[theKey].Text;
			switch(format) {
				case TagFormat.UpperCase:
					result = result.ToUpperInvariant();
					break;
				case TagFormat.LowerCase:
					result = result.ToLowerInvariant();
					break;
				case TagFormat.FirstUp:
					if(result.Length > 0) {
						result = result.Substring(0, 1).ToUpper() + result.Substring(1, result.Length - 1);
					}
					break;
			}
			
			return result;
		}
		
		public bool IsText(string theKey)
		{
			TagFormat format =  TagFormat.None;
			return IsText(ref theKey, out format);
		}
		
		/// <summary>
		/// Strips the modifiers from theKey in place, through ref, before checking it. A
		/// non-numeric first modifier leaves the format at None. A number that is not one of the
		/// listed TagFormat values passes through GetText's switch with no change.
		/// </summary>
		public bool IsText(ref string theKey, out TagFormat format)
		{
			format = TagFormat.None;
			if(string.IsNullOrEmpty(theKey)) {
				return false;
			}

			string[] modifiers = null;
			theKey = _extractTagModifiers(theKey, ref modifiers);
			if(modifiers != null && modifiers.Length >= 1) {
				int f;
				if(Int32.TryParse(modifiers[0], out f)) {
					format = (TagFormat)f;
				}
			}

			return mTexts.ContainsKey(theKey);
		}

		/// <summary>
		/// Everything after the first '|' is split into modifiers, and the key keeps only the part
		/// before it.
		/// </summary>
		private static string _extractTagModifiers(string theKey, ref string[] modifiers)
		{
			int sepInd = theKey.IndexOf(_tagModifiersSeparator);
			if(sepInd >= 0) {
				modifiers = theKey.Substring(sepInd + 1).Split(_tagModifiersSeparator);
				theKey = theKey.Substring(0, sepInd);
			}

			return theKey;
		}

		/// <summary>
		/// Changes only keys that already exist and returns false for unknown keys.
		/// </summary>
		public bool SetText(string theKey, string theText)
		{
			if(!mTexts.ContainsKey(theKey))
				return false;
			
			mTexts[theKey].Text = theText;
			return true;
		}

		/// <summary>
		/// Refuses an existing key rather than overwriting it, and creates the named file entry if
		/// it is not there yet.
		/// </summary>
		public bool AddText(string theKey, string theText, string theFileName)
		{	
			if(mTexts.ContainsKey(theKey))
				return false;

			if(!mFiles.ContainsKey(theFileName))
				mFiles[theFileName] = new TextFile();
		
			mTexts[theKey] = new TextData(theText, mFiles[theFileName]);
			return true;
		}
	
		/// <summary>
		/// Handles the inset starting at theIndex and returns how many characters it consumed. Any
		/// other character is copied and counts as 1. A bracket or brace with no closing partner is
		/// also copied as one character.
		/// </summary>
		protected int ParseInset(string theText, int theIndex, StringBuilder theTextInsert, Stack<string> theIgnores, object[] theArgs, ref int theArgIndex, ContextKeyResolver theContext)
		{
			char c = theText[theIndex];
			if(c == '[')
			{
				int nextIdx = theText.IndexOf(']', theIndex);
				if(nextIdx >= 0)
				{
					string key = theText.Substring(theIndex + 1, nextIdx - theIndex - 1);
					string val = string.Empty;
					// A known key has its text expanded recursively. [$] takes the next argument
					// as a key and expands that key's text. [?] inserts the next argument as text.
					if(IsText(key))
					{
						val = GetText(key);
					}
					else if(key == "$")
					{
						if (theArgs == null || theArgIndex >= theArgs.Length) // пропускаем эмуляцию, если аргументов нет или их кончились
						{
							theTextInsert.Append(theText.Substring(theIndex, (nextIdx - theIndex) + 1));
							return nextIdx - theIndex + 1;
						}
						
						// A null argument is not consumed and the key stays "$", so the same
						// argument slot is seen again by the next inset.
						if (theArgs[theArgIndex] != null)
						{
							key = theArgs[theArgIndex++].ToString();
						}
						
						val = GetText(key);
					}
					else if(key == "?")
					{
						if (theArgs == null || theArgIndex >= theArgs.Length) // пропускаем эмуляцию, если аргументов нет или их кончились
						{
							theTextInsert.Append(theText.Substring(theIndex, (nextIdx - theIndex) + 1));
							return nextIdx - theIndex + 1;
						}
						
						if (theArgs[theArgIndex] != null)
						{
							val = theArgs[theArgIndex++].ToString();
						}
						else
						{
							val = key;
						}
						
						key = string.Empty;
					}
					else
					{
						// Unknown bracket contents are copied verbatim with their brackets.
						theTextInsert.Append(theText.Substring(theIndex, (nextIdx - theIndex) + 1));
						return nextIdx - theIndex + 1;
					}
					
					// If the key is already on the stack, being expanded further up, nothing is
					// inserted. This ends self-reference, so A = "x[A]" expands to "x".
					foreach(string p in theIgnores)
						if(p == key)
							return nextIdx - theIndex + 1;
					
					// Pushing before the recursion and popping after it keeps the stack equal to
					// the chain of keys now being expanded.
					theIgnores.Push(key);
					ParseAndFormat(val, theIgnores, theArgs, ref theArgIndex, theContext, theTextInsert);
					theIgnores.Pop();
					
					return nextIdx - theIndex + 1;
				}
			} else if(c == '{')
			{
				int nextIdx = theText.IndexOf('}', theIndex);
				if(nextIdx >= 0)
				{
					int beginIdx = theIndex + 1;
					// Looks for the ':' only between the braces, so {key:else} gives the fallback
					// text after the colon.
					int idx = theText.IndexOf(":", beginIdx, nextIdx - beginIdx);
					bool hasElseCase = idx >= beginIdx;
					
					string key;
					if(hasElseCase)
					{
						key = theText.Substring(beginIdx, idx - beginIdx);
					}
					else
					{
						key = theText.Substring(beginIdx, nextIdx - beginIdx);
					}
					
					// With no resolver, the else text is used when present; otherwise the
					// placeholder is copied as it stands.
					if(theContext == null)
					{
						if(hasElseCase)
						{
							int valIdx = idx + 1;
							theTextInsert.Append(theText.Substring(valIdx, nextIdx - valIdx));
						}
						else
						{
							theTextInsert.Append(theText.Substring(theIndex, (nextIdx - theIndex) + 1));
						}
					}
					else
					{
						bool prContext = false;
						string val = string.Empty;
						theContext(key, ref val, ref prContext);
						// The resolved value is expanded only if the resolver says it handled the
						// key and the value does not contain the same placeholder, which would
						// otherwise recurse without end.
						if(prContext && !val.Contains("{" + key + "}"))
						{
							ParseAndFormat(val, theIgnores, theArgs, ref theArgIndex, theContext, theTextInsert);
						} 
						else if(hasElseCase) 
						{
							int valIdx = idx + 1;
							theTextInsert.Append(theText.Substring(valIdx, nextIdx - valIdx));
						}
						else 
						{
							theTextInsert.Append(theText.Substring(theIndex, (nextIdx - theIndex) + 1));
						}
					}
					
					return nextIdx - theIndex + 1;
				}
			}
				
			theTextInsert.Append(c);
			return 1;
		}
		
		/// <summary>
		/// Appends to outText. theArgIndex is shared by ref, so arguments are used in order across
		/// nested expansions.
		/// </summary>
		public void ParseAndFormat(string theText, Stack<string> theIgnores, object[] theArgs, ref int theArgIndex, ContextKeyResolver theContext, StringBuilder outText)
		{
			
				int idx = 0;
				while(idx < theText.Length)
					idx +=  ParseInset(theText, idx, outText, theIgnores, theArgs, ref theArgIndex, theContext );
		
		}

		/// <summary>
		/// A null text is logged and treated as empty. The buffer is sized to twice the input
		/// length plus one.
		/// </summary>
		public string ParseAndFormat(string theText, Stack<string> theIgnores,  object[] theArgs, ref int theArgIndex, ContextKeyResolver theContext)
		{
			int txtLen = 0;
			if(theText == null) {
				Log.e("theText is null !");
				theText = string.Empty;
			} else {
				txtLen = theText.Length;
			}
			StringBuilder newText = new StringBuilder(String.Empty, txtLen * 2 + 1);
			
			ParseAndFormat(theText, theIgnores, theArgs, ref theArgIndex, theContext, newText);
			
			return newText.ToString();
		}

		public string ParseAndFormat(string theText, Stack<string> theIgnores, ContextKeyResolver theContext)
		{
			int idx = 0;
			return ParseAndFormat(theText, theIgnores, null, ref idx, theContext);
		}
		
		/// <summary>
		/// Seeds the ignore stack with the key so its text cannot include itself. An unknown key is
		/// not empty: it comes back as "[key]", which the parser copies unchanged.
		/// </summary>
		public string ParseAndFormat(string theTextKey)
		{
			string key = GetText(theTextKey);
			if(key == string.Empty)
				return string.Empty;

			Stack<string> ignores = new Stack<string>();
			ignores.Push(theTextKey);
			int idx = 0;
			return ParseAndFormat(key, ignores, null, ref idx, null);
		}

		public string ParseAndFormat(string theTextKey, ContextKeyResolver theContext)
		{
			string key = GetText(theTextKey);
			if(key == string.Empty)
				return string.Empty;

			Stack<string> ignores = new Stack<string>();
			ignores.Push(theTextKey);
			int idx = 0;
			return ParseAndFormat(key, ignores, null, ref idx, theContext);
		}

		public string ParseAndFormat(string theTextKey, ContextKeyResolver theContext, params object[] theArgs)
		{
			string key = GetText(theTextKey);
			if(key == string.Empty)
				return string.Empty;

			Stack<string> ignores = new Stack<string>();
			ignores.Push(theTextKey);
			int idx = 0;
			return ParseAndFormat(key, ignores, theArgs, ref idx, theContext);
		}

		public string ParseAndFormat(string theTextKey, params object[] theArgs)
		{
			string key = GetText(theTextKey);
			if(key == string.Empty)
				return string.Empty;

			Stack<string> ignores = new Stack<string>();
			ignores.Push(theTextKey);
			int idx = 0;
			return ParseAndFormat(key, ignores, theArgs, ref idx, null);
		}

		/// <summary>
		/// Merges into the loaded texts without clearing them. Keys in the new data replace
		/// existing ones, and lines without '=' are kept as empty texts.
		/// </summary>
		public void loadExternalLocalization(string path, string textData)
		{
			LoadTextFile(path, textData, true, true);
		}

		/// <summary>
		/// Pairs of search and replace strings applied to every loaded value.
		/// </summary>
		protected Dictionary<string, string> mReplacement = new Dictionary<string, string>();

		protected string mResourcePath = string.Empty;

		protected Dictionary<string, TextData> mTexts = new Dictionary<string, TextData> ();
		/// <summary>
		/// Maps each file name to the TextFile that groups its texts; entries are created on first
		/// use.
		/// </summary>
		protected Dictionary<string, TextFile> mFiles = new Dictionary<string, TextFile>();
	}
}
