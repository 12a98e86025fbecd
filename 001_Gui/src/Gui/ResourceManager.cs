/*
 * Keeps the GUI's images, atlases, fonts, font aliases and sounds in dictionaries filled from XML
 * resource lists and atlas folders, and answers lookups with fallbacks. Read hands each resources
 * element to ReadResources, which routes children to ReadImage, ReadFont and ReadSound; ReadFonts
 * and ReadAtlases load fonts and atlases separately. Images are tried as a remote texture, then HD
 * atlases on HD screens, then SD atlases, then ImageResource. Fonts go through aliases and fall
 * back to "default".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Common;

using Audio;
using Graphics;
using UnityEngine;

using Font = Graphics.Font;

namespace Gui
{
	class ResourceManager : ResourcePool
	{
		public bool IsImageResourcesLoaded = false;

		public static readonly ResourceManager Singleton = new ResourceManager();

		protected Dictionary<string, AtlasResource> _atlases = new Dictionary<string, AtlasResource>();
		protected Dictionary<string, AtlasResource> _atlasesHd = new Dictionary<string, AtlasResource>();
		protected Dictionary<string, ImageResource> _images = new Dictionary<string, ImageResource>();
		protected Dictionary<string, FontResource> _fonts = new Dictionary<string, FontResource>();
		protected Dictionary<string, SoundResource> _sounds = new Dictionary<string, SoundResource>();
		/// <summary>
		/// Maps an alias to its FontAliasInfo, which gives the real font name in _fonts and whether
		/// the border is switched off.
		/// </summary>
		protected Dictionary<string, FontAliasInfo> mFontAliases = new Dictionary<string, FontAliasInfo>();

		/// <summary>
		/// An id listed in _images is first replaced by its path. Atlases are matched in lower
		/// case, with HD atlases checked only on HD screens, and the last check goes to
		/// ImageResource with the unchanged id.
		/// </summary>
		public bool HasImage(string theId)
		{
			string path = theId;
			ImageResource imageResource;
			if (_images.TryGetValue(theId, out imageResource))
			{
				path = imageResource.Path;
			}

			path = path.ToLower();

			if (GuiScreenInfo.IsHd())
			{
				foreach (var pair in _atlasesHd)
				{
					if ((pair.Value.Atlas.ContainImage(path)) == true)
					{
						return true;
					}
				}
			}

			foreach (var pair in _atlases)
			{
				if ((pair.Value.Atlas.ContainImage(path)) == true)
				{
					return true;
				}
			}

			return ImageResource.HasImage(theId);
		}

		/// <summary>
		/// Returns the first image from any atlas that both contains the lower-cased id and gives a
		/// valid Image. Dictionary enumeration order decides between atlases that hold the same
		/// name.
		/// </summary>
		private static Image _FindImage(
			Dictionary<string, AtlasResource> atlasContainer, string imageId)
		{
			if (atlasContainer == null)
			{
				return null;
			}

			if (string.IsNullOrEmpty(imageId))
			{
				return null;
			}

			imageId = imageId.ToLower();

			foreach (var pair in atlasContainer)
			{
				if (pair.Value.Atlas.ContainImage(imageId) == false)
				{
					continue;
				}

				Image image = pair.Value.Atlas.GetImage(imageId);
				if (image != null && image.IsValid)
				{
					return image;
				}
			}
			return null;
		}

		public Image GetImage(string imageId)
		{
			Image image = null;

			ImageResource imageResource;
			if (_images.TryGetValue(imageId, out imageResource))
			{
				imageId = imageResource.Path;
			}

			// A remote texture provider built from the id takes priority over atlases whenever it
			// reports IsValid.
			var textureProvider = ReloadableRemoteTextureProvider.Construct(imageId);
			if (textureProvider.IsValid)
			{
				image = new Image(textureProvider);
			}
			else if (GuiScreenInfo.IsHd())
			{
				image = _FindImage(_atlasesHd, imageId) ?? _FindImage(_atlases, imageId);
			}
			else
			{
				image = _FindImage(_atlases, imageId);
			}

			if (image != null)
			{
				if (imageResource != null)
				{
					image.Cols = imageResource.Cols;
					image.Rows = imageResource.Rows;
				}
				return image;
			}

			if (imageResource != null)
			{
				image = imageResource.GetImage();
			}
			else
			{
				image = ImageResource.GetImage(imageId);
			}

			if (image != null)
			{
				return image;
			}

			Log.e("Image \"" + imageId + "\" not found!");
			// A missing image is logged and replaced by the "textures/default" image.
			return ImageResource.GetImage("textures/default");
		}

		public Font GetFont(string theId)
		{
			return GetFont(theId, true);
		}
		/// <summary>
		/// An empty id means the "default" font, or null when returnDefault is false. An alias
		/// swaps the id for its font name and may turn the border off. An unknown font falls back
		/// to "default" once, and a missing "default" yields null, which ends the recursion. The
		/// returned ShallowClone carries the requested id as AliasName.
		/// </summary>
		public Font GetFont(string theId, bool returnDefault)
		{
			FontResource fontResource = null;
			bool isBorderDisabled = false;
			if (theId == string.Empty)
			{
				if (!returnDefault)
				{
					return null;
				}
				else
				{
					theId = "default";
				}
			}
			string fontName = theId;
			if (mFontAliases.ContainsKey(theId))
			{
				FontAliasInfo mFontAliasInfo = mFontAliases[theId];
				fontName = mFontAliasInfo.Name;
				isBorderDisabled = mFontAliasInfo.DisableBorder;
			}
			_fonts.TryGetValue(fontName, out fontResource);

			if (fontResource == null && theId != "default")
			{
				if (!returnDefault)
				{
					return null;
				}
				var defaultFont = this.GetFont("default");
				return defaultFont;
			}
			if (fontResource == null)
			{
				return null;
			}

			Font font = fontResource.Font.ShallowClone();
			if (isBorderDisabled)
			{
				font.BorderWidth = 0;
			}
			font.AliasName = theId;
			return font;
		}

		/// <summary>
		/// Scans every alias and skips any whose DisableBorder equals border, whose font isn't in
		/// _fonts, whose boldness differs, or, unless ignoreFamily, whose family differs. An exact
		/// size stops the scan unless ignoreSize; otherwise the smallest size gap wins and ties
		/// keep the first one seen. Example: asking for 14 with fonts of 12 and 18 gives gaps 2 and
		/// 4, so 12 is chosen.
		/// </summary>
		private FontResource _GetFont(
			string fontFamily,
			int size,
			bool bold,
			bool border,
			bool ignoreFamily,
			bool ignoreSize)
		{
			FontResource bestFont = null;
			int bestSizeDifference = 10000;
			bool disableBorder = false;
			foreach (KeyValuePair<string, FontAliasInfo> p in mFontAliases)
			{
				FontAliasInfo fontAliasInfo = p.Value;
				disableBorder = fontAliasInfo.DisableBorder;
				if (disableBorder == border)
				{
					continue;
				}

				FontResource fontResource = this._tryGetFontByName(fontAliasInfo.Name);
				if (fontResource == null)
				{
					continue;
				}

				bool fontBold = fontResource.Font.IsBold;

				if (bold != fontBold)
				{
					continue;
				}

				string fontResourceFontFamily = fontResource.Font.Family;
				if (!ignoreFamily)
				{
					if (!(fontFamily == fontResourceFontFamily))
					{
						continue;
					}
				}

				if (!ignoreSize && size == fontResource.Font.Size)
				{
					bestFont = fontResource;
					break;
				}
				var sizeDiff = Math.Abs(size - fontResource.Font.Size);
				if (bestSizeDifference > sizeDiff)
				{
					bestSizeDifference = sizeDiff;
					bestFont = fontResource;
				}
			}
			return bestFont;
		}

		private FontResource _tryGetFontByName(string name)
		{
			FontResource fr = null;
			_fonts.TryGetValue(name, out fr);
			return fr;
		}

		/// <summary>
		/// Four passes loosen the match in turn: family and size, any family, family with size
		/// ignored, then neither. If all four fail, GetFont("default") is returned. Otherwise the
		/// clone of the match has its border zeroed when border is false.
		/// </summary>
		public Font GetFont(string fontFamily, int size, bool bold, bool border)
		{
			FontResource bestFont = this._GetFont(fontFamily, size, bold, border, false, false);

			// fallback
			bestFont = (bestFont != null) ?
				bestFont : this._GetFont(fontFamily, size, bold, border, true, false);

			// fallback
			bestFont = (bestFont != null) ?
				bestFont : this._GetFont(fontFamily, size, bold, border, false, true);

			// fallback
			bestFont = (bestFont != null) ?
				bestFont : this._GetFont(fontFamily, size, bold, border, true, true);

			if (bestFont == null)
			{
				return GetFont("default");
			}

			/// Clone font for set any attributes
			Font font = bestFont.Font.ShallowClone();
			if (!border)
			{
				font.BorderWidth = 0;
			}

			return font;
		}

		public static bool CompareFonts(Font font1, Font font2)
		{
			if ((font1 == null) && (font2 == null))
				return true;
			else if ((font1 == null) || (font2 == null))
				return false;

			// Two fonts match when they share both Tag and BorderWidth. Two nulls count as equal;
			// one null counts as different.
			return (font1.Tag == font2.Tag) && (font1.BorderWidth == font2.BorderWidth);
		}

		/// <summary>
		/// An id that was never listed is registered on the spot, using the id as its path. If
		/// loading fails, the "default" sound is loaded instead, and the result is null when no
		/// such entry exists.
		/// </summary>
		public Sound GetSound(string theId)
		{
			SoundResource sndResource;
			if (!_sounds.TryGetValue(theId, out sndResource))
			{
				sndResource = new SoundResource(theId, theId);
				_AddResource(_sounds, sndResource);
			}

			if (!sndResource.Load())
			{
				_sounds.TryGetValue("default", out sndResource);
				if (sndResource == null)
					return null;
				sndResource.Load();
			}

			return sndResource.Sound;
		}

		public bool UnloadSoundResource(string theId)
		{
			SoundResource sndResource;
			if (_sounds.TryGetValue(theId, out sndResource))
			{
				sndResource.Unload();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Keys the resource by Id when that key is free. Otherwise it uses Path, if Path differs
		/// from Id and is free. A duplicate leaves the first entry in place and returns false.
		/// </summary>
		private static bool _AddResource<TResource>(
			Dictionary<string,TResource> vResourcesList
			, TResource resource) where TResource : ResourceBase
		{
			bool wasAdded = false;
			if (resource != null)
			{
				if (resource.Id != null && !vResourcesList.ContainsKey(resource.Id))
				{
					vResourcesList.Add(resource.Id, resource);
					wasAdded = true;
				}
				else if (resource.Path != null && resource.Path != resource.Id && !vResourcesList.ContainsKey(resource.Path))
				{
					vResourcesList.Add(resource.Path, resource);
					wasAdded = true;
				}
			}
			return wasAdded;
		}

		/// <summary>
		/// Each resource is Reset before its dictionary is emptied. mFontAliases and
		/// IsImageResourcesLoaded are left as they are.
		/// </summary>
		public void ClearAll()
		{
			foreach (ImageResource imageResource in _images.Values)
			{
				imageResource.Reset();
			}
			_images.Clear();

			foreach (FontResource fontResource in _fonts.Values)
			{
				fontResource.Reset();
			}
			_fonts.Clear();

			foreach (SoundResource sndResource in _sounds.Values)
			{
				sndResource.Reset();
			}
			_sounds.Clear();

			foreach (AtlasResource atlasResource in _atlases.Values)
			{
				if (atlasResource != null)
					atlasResource.Reset();
			}
			_atlases.Clear();

			foreach (AtlasResource atlasResource in _atlasesHd.Values)
			{
				if (atlasResource != null)
					atlasResource.Reset();
			}
			_atlasesHd.Clear();
		}

		/// <summary>
		/// Each text asset under path/layouts names one atlas, keyed by that name: its layout loads
		/// from layouts/&lt;name&gt; and its texture from textures/&lt;name&gt;. The container is
		/// replaced even when nothing loads, and the text assets are released once all atlases are
		/// built.
		/// </summary>
		private static void _ReadAtlases(string path,
			out Dictionary<string, AtlasResource> atlasContainer)
		{
			path = path.TrimEnd(new char[] { '/', '\\' });
			atlasContainer = new Dictionary<string, AtlasResource>();
			var textAssets = Resource.GetAll<TextAsset>(path + "/layouts");
			if (textAssets == null)
			{
				Log.d(string.Format("Error. Can't load atlases from '{0}'", path));
				return;
			}
			foreach (Resource<TextAsset> textAssetResource in textAssets)
			{
				if (textAssetResource == null)
				{
					continue;
				}
				string atlasKey = textAssetResource.Value().name;
				string atlasInfoPath = path + "/layouts/" + textAssetResource.Value().name;
				string atlasImagePath = path + "/textures/" + textAssetResource.Value().name;

				AtlasResource atlas = new AtlasResource(atlasKey);
				atlas.Atlas.Load(atlasInfoPath, atlasImagePath);
				_AddResource(atlasContainer, atlas);
			}
			foreach (Resource<TextAsset> textAssetResource in textAssets)
			{
				if (textAssetResource != null)
					textAssetResource.Release();
			}
		}

		/// <summary>
		/// SD and HD atlases are read from the same relative path under "sd/" and "hd/", and each
		/// call replaces both sets.
		/// </summary>
		public void ReadAtlases(string path)
		{
			_ReadAtlases("sd/" + path, out _atlases);
			_ReadAtlases("hd/" + path, out _atlasesHd);
		}

		/// <summary>
		/// Each font element in the file, at any depth, becomes a FontResource loaded from the
		/// reader. A missing asset returns false. XmlResolver is null, so no external resources are
		/// fetched.
		/// </summary>
		public bool ReadFonts(string path)
		{
			byte[] bytes = null;
			using (var textAssetResource = Resource.Get<TextAsset>(path))
			{
				if (textAssetResource != null)
					bytes = textAssetResource.Value().bytes;
			}
			if (bytes == null)
			{
				return false;
			}

			XmlTextReader r = new XmlTextReader(new MemoryStream(bytes, false));
			r.XmlResolver = null;
			r.WhitespaceHandling = WhitespaceHandling.None;
			while (r.Read())
			{
				if (r.NodeType == XmlNodeType.Element && r.Name == "font")
				{
					FontResource fontResource = new FontResource(path);
					fontResource.Load(r);
					_AddResource(_fonts, fontResource);
				}
			}
			r.Close();
			return true;
		}

		public bool Read(string path)
		{
			byte[] bytes = null;
			using (var textAssetResource = Resource.Get<TextAsset>(path))
			{
				if (textAssetResource != null)
					bytes = textAssetResource.Value().bytes;
			}
			if (bytes == null)
			{
				return false;
			}

			XmlTextReader r = null;
			try
			{
				r = new XmlTextReader(new MemoryStream(bytes, false));
				r.XmlResolver = null;
				r.WhitespaceHandling = WhitespaceHandling.None;
				while (r.Read())
				{
					if (r.NodeType != XmlNodeType.Element)
						continue;
					this.ReadResources(r);
				}
			}
			finally
			{
				if (r != null)
				{
					r.Close();
				}
			}

			return true;
		}

		/// <summary>
		/// Reads the children of a resources element until the reader climbs back to that element's
		/// depth. Each child element is offered to all three readers, and each reader acts only on
		/// its own element name. An empty element has no children, so it returns at once.
		/// </summary>
		public bool ReadResources(XmlTextReader theReader)
		{
			if (theReader.Name != "resources")
				return false;

			if (theReader.IsEmptyElement)
				return true;

			var d = theReader.Depth;
			while (theReader.Read())
			{
				if (d >= theReader.Depth)
					break;
				if (theReader.NodeType != XmlNodeType.Element)
					continue;

				this.ReadImage(theReader);
				this.ReadFont(theReader);
				this.ReadSound(theReader);
			}

			return true;
		}

		public bool ReadImage(XmlTextReader theReader)
		{
			if (theReader.Name != "image")
				return false;

			ImageResource resource = new ImageResource();
			XmlAttributes.ReadAttributes(theReader, resource);
			bool result = _AddResource(_images, resource);
			return result;
		}

		public bool ReadFont(XmlTextReader theReader)
		{
			if (theReader.Name != "font")
				return false;

			FontAliasInfo fontAliasInfo = new FontAliasInfo();
			fontAliasInfo.Read(theReader);
			// An invalid alias is dropped. A repeated alias is logged, and the later definition
			// replaces the earlier one.
			if (!fontAliasInfo.IsValid)
			{
				Log.e("Incorrect font alias");
				return false;
			}
			if (mFontAliases.ContainsKey(fontAliasInfo.Alias))
			{
				Log.e("Font alias redefinition: '" + fontAliasInfo.Alias + "'");
			}
			mFontAliases[fontAliasInfo.Alias] = fontAliasInfo;
			return true;
		}

		public bool ReadSound(XmlTextReader theReader)
		{
			if (theReader.Name != "sound")
				return false;

			SoundResource resource = new SoundResource();
			XmlAttributes.ReadAttributes(theReader, resource);
			bool result = _AddResource(_sounds, resource);
			return result;
		}

		/// <summary>
		/// Only sounds whose Sound has a RefCount of zero are unloaded; images, fonts and atlases
		/// stay loaded.
		/// </summary>
		public override void Clear()
		{
			foreach (SoundResource soundResource in _sounds.Values)
			{
				if (soundResource.Sound != null && soundResource.Sound.RefCount == 0)
					soundResource.Unload();
			}
		}

		public override bool GetReservedMemory(out int cpuMem, out int gpuMem)
		{
			return base.GetReservedMemory(out cpuMem, out gpuMem);
		}
	}
}
