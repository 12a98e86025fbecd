/*
 * Indexes cached external resource files by id: the path relative to the cache root, lowercase,
 * with forward slashes and no extension. The dictionary is first filled from a directory scan
 * through parseNextItem, where a data file and its .crc companion meet in one Entry. The
 * downloader's tasks then change it through remove and add. Each Entry records whether both files
 * were seen (isCorrect) and whether the version data confirmed it (isChecked).
 * getIncorrectResources and getOldResources select entries by these flags.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace ExtResources
{

	public class ResourceList
	{
		public const string crcExt = ".crc";
		public const char pathToCrcSeparator = ';';
		public const string hdFolder = "hd/";
        public const string sdFolder = "sd/";
		public const string localizationFolder = "localization/";

		public class Entry
		{
			public readonly string resId;
			public readonly string resLocalPath;
			public string crc
			{
				get
				{
					return _crc;
				}
			}
			public bool isCorrect
			{
				get;
				private set;
			}
			public bool isChecked
			{
				get;
				private set;
			}
			public bool isTexture
			{
				get;
				protected set;
			}

			protected bool _setData;
			protected string _crc;

			public Entry(string id, string localPath)
			{
				resId = id;
				resLocalPath = localPath;
				isCorrect = false;
				isChecked = false;
			}

			/// <summary>
			/// Whichever of setData and setCrc runs second makes isCorrect true, provided both have
			/// run and the crc is not empty.
			/// </summary>
			public void setData()
			{
				_setData = true;
				isCorrect = !string.IsNullOrEmpty(_crc);
			}

			public void setCrc(string crc)
			{
				_crc = crc;
				isCorrect = _setData;
			}

			public void setChecked()
			{
				isChecked = true;
			}

			public virtual void Unload()
			{

			}
		}


		public class Texture : Entry
		{
			public Texture(string id, string localPath) :
				base(id, localPath)
			{
				isTexture = true;
				_texture = null;
			}

			public Texture2D getTexture()
			{
				return _texture;
			}

			public void setTexture(Texture2D texture)
			{
				_texture = texture;
			}

			/// <summary>
			/// Destroys the cached Texture2D and clears it, so the next getTexture decodes the file
			/// again.
			/// </summary>
			public override void Unload()
			{
				base.Unload();
				if (_texture != null)
				{
					UnityEngine.Object.DestroyImmediate(_texture);
					_texture = null;
				}
			}

			private Texture2D _texture;
		}


		public ResourceList(string rootResPath, int capacity)
		{
			this._rootResPath = rootResPath;
			_dict = new Dictionary<string, Entry>(capacity);
			isConstructed = false;
		}

		public bool isConstructed
		{
			get;
			private set;
		}

		public void setConstructed()
		{
			isConstructed = true;
		}

		/// <summary>
		/// Example: with root ".../extres", the file ".../extres/UI/Atlas.png.crc" becomes
		/// ".../extres/UI/Atlas.png" and then id "ui/atlas". The .crc contents become the entry's
		/// crc; a data file sets the data flag instead.
		/// </summary>
		public bool parseNextItem(string pathToFile)
		{
			if (string.IsNullOrEmpty(pathToFile))
				return false;

			bool isCrcFile = false;
			string withoutCrc;

			if (pathToFile.EndsWith(crcExt))
			{
				isCrcFile = true;
				withoutCrc = pathToFile.Substring(0, pathToFile.Length - crcExt.Length);
			}
			else
			{
				withoutCrc = pathToFile;
			}

			// Assumes the path begins with the root plus exactly one separator character.
			string extResId = withoutCrc.Substring(_rootResPath.Length + 1).Replace('\\', '/').ToLower();
			int extPos = extResId.LastIndexOf('.');
			if (extPos < 1)
			{
				Log.e("File extension not found: {0}", pathToFile);
				// Files without an extension are deleted from disk and never enter the list.
				_removeFile(pathToFile);
				return false;
			}

			//!!! Потеря имени файла и формата - не зависящие от актуальной информации для прикладного кода !!!

			extResId = extResId.Substring(0, extPos);

			Entry entry = null;
			if (!_dict.TryGetValue(extResId, out entry))
			{
                // The first file seen for an id decides its local path and whether it is a
                // Texture; a .crc file creates the entry under its data file's path.
                entry = withoutCrc.ToLower().EndsWith(".png") ? new Texture(extResId, withoutCrc) : new Entry(extResId, withoutCrc);
				_dict.Add(extResId, entry);
			}

            
			if (isCrcFile)
			{
				using (FileStream file = File.OpenRead(pathToFile))
				{
					byte[] crc = new byte[file.Length];
					file.Read(crc, 0, crc.Length);
					string crcString = Encoding.UTF8.GetString(crc).Trim();
					if (string.IsNullOrEmpty(crcString))
					{
						Log.e("Empty crc in file: {0}", pathToFile);
					}
					else
					{
						entry.setCrc(crcString);
					}
				}
			}
			else
			{
                entry.setData();
			}
			// Returns false on every path, so the enumeration that calls it never stops with an
			// error.
			return false;
		}

		private void _removeFile(string pathToFile)
		{
			try
			{
				File.Delete(pathToFile);
			} catch (Exception ex)
			{
				Log.e("Generate exception while remove file: {0}. Message: {1}", pathToFile, ex.Message);
			}
		}

		public List<Entry> getIncorrectResources()
		{
			List<Entry> incorrectResources = new List<Entry>();
			foreach (KeyValuePair<string, Entry> pair in _dict)
			{
				if (!pair.Value.isCorrect)
				{
					incorrectResources.Add(pair.Value);
				}
			}
			return incorrectResources;
		}

		public List<Entry> getOldResources()
		{
			List<Entry> oldResources = new List<Entry>();
			foreach (KeyValuePair<string, Entry> pair in _dict)
			{
				if (!pair.Value.isChecked)
				{
					oldResources.Add(pair.Value);
				}
			}
			return oldResources;
		}

		#region Dict Api

		public void remove(string resId)
		{
			_dict.Remove(resId);
		}

		public Entry getRes(string resId)
		{
			Entry res;
			_dict.TryGetValue(resId, out res);
			return res;
		}

		public void add(Entry res)
		{
			// Dictionary.Add throws on a duplicate id, so an existing entry must be removed first.
			_dict.Add(res.resId, res);
		}

		#endregion

		private Dictionary<string, Entry> _dict;
		private string _rootResPath;
    }
}
