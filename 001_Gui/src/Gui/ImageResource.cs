/*
 * Describes an image asset by id and path, plus a grid of columns and rows, and turns it into a
 * loaded Image. On HD screens it prefers the hd/ folder and falls back to sd/. The column and row
 * counts are also exposed through the ResourceBase attribute interface, so resource files can set
 * and read them by name or index. Both counts default to 1.
 */
using System;

using Graphics;

namespace Gui
{
	public class ImageResource : ResourceBase
	{
		#region Constructors
			/// <summary>
			/// Starts from Reset's defaults: empty strings, a null tag and a 1x1 grid.
			/// </summary>
			public ImageResource()
			{
				if (this is ImageResource)
					Reset();
			}
			
			/// <summary>
			/// The single-argument form uses the id as the path too.
			/// </summary>
			public ImageResource(string sId) 
            : this()
			{
	            Id = sId;
				Path = sId;
            }
			
			public ImageResource(string sId, string sPath) 
            : this()
			{
	            Id = sId;
				Path = sPath;
            }
		#endregion
		
		#region Public Interface
            public uint Rows
            {
                get { return mRows; }
                set { mRows = value; }
            }

            public uint Cols
            {
                get { return mCols; }
                set { mCols = value; }
            }

            /// <summary>
            /// Resolves by id only. On HD it tries hd/&lt;id&gt; and falls back to sd/&lt;id&gt; if
            /// that is missing or invalid; SD screens go straight to sd/. Returns null for a null
            /// or empty id, or when neither texture is valid.
            /// </summary>
            public static Image GetImage(string imageId)
            {
                if (string.IsNullOrEmpty(imageId))
                    return null;

                ITextureProvider textureProvider = null;
				if(GuiScreenInfo.IsHd())
               		textureProvider	= ReloadableLocalTextureProvider.Construct("hd/"+imageId);
				
				if(textureProvider == null || !textureProvider.IsValid)
               		textureProvider = ReloadableLocalTextureProvider.Construct("sd/"+imageId);
                if (!textureProvider.IsValid) return null;

                return new Image(textureProvider) { Id = imageId };
            }
            /// <summary>
            /// Loads by this resource's path and copies its grid onto the image; a failed load
            /// simply returns null.
            /// </summary>
            public Image GetImage()
            {
                Image image = GetImage(mPath);
                if (image != null)
                {
                    image.Cols = mCols;
                    image.Rows = mRows;
                }
                return image;
            }

            public static bool HasImage(string path)
            {
                return Resource.Exist<UnityEngine.Texture>(path);
            }
		#endregion

		#region ResourceBase
			public override void Reset()
			{
				mId = string.Empty;
				mGroup =  string.Empty;
				mPath =  string.Empty;
				mTag = null;
                mCols = 1;
                mRows = 1;
			}
			
			/// <summary>
			/// This resource holds nothing itself, so it always reports loaded and always unloads
			/// successfully.
			/// </summary>
			public override bool IsLoaded()
			{
				return true;
			}
			
			public override bool Unload()
			{
				return true;
			}
		
			/// <summary>
			/// This class's own names map after the base ones: cols gives 3 and rows gives 4. Any
			/// other name goes to the base class.
			/// </summary>
			public override int GetAttributeIndex(string theName)
			{	
				for (int i = 0; i < mAttrNames.Length; i++)
					if (mAttrNames[i] == theName)
						return i + 3;

				return base.GetAttributeIndex(theName);
			}
			
			/// <summary>
			/// Indices from begin up to end name this class's attributes, counted from begin in the
			/// order cols, rows.
			/// </summary>
			public override string GetAttributeName(int theIndex)
			{
				// If it is specified name base on index attributes have priority
				if (theIndex >= (int)ImageResourceAttribute.begin && theIndex < (int)ImageResourceAttribute.end)
					return mAttrNames[theIndex - (int)ImageResourceAttribute.begin];

				return base.GetAttributeName(theIndex);
			}
			
			public override int	GetAttrubuteCount()
			{
				return (int)ImageResourceAttribute.end;
			}
			
			/// <summary>
			/// The begin index is cols, matching the first entry of mAttrNames. Convert.ToUInt32
			/// throws on text that is not a number or is out of range.
			/// </summary>
			public override bool SetAttribute(int theIndex, string theValue)
			{
				switch ((ImageResourceAttribute)theIndex)
				{
					case ImageResourceAttribute.begin:
						mCols = Convert.ToUInt32(theValue);
						return true;
					case ImageResourceAttribute.rows:
						mRows = Convert.ToUInt32(theValue);
						return true;
					default:
						return base.SetAttribute(theIndex, theValue);
				}
			}
			
			public override bool GetAttribute(int theIndex, ref string theValue)
			{
				switch ((ImageResourceAttribute)theIndex)
				{
					case ImageResourceAttribute.begin:
						theValue = mCols.ToString();
						return true;
					case ImageResourceAttribute.rows:
						theValue = mRows.ToString();
						return true;
					default:
						return base.GetAttribute(theIndex, ref theValue);
				}
			}
		
			/// <summary>
			/// A value of 1 is the default for both, matching Reset.
			/// </summary>
			public override bool IsDefaultAttribute(int theIndex)
			{
				switch ((ImageResourceAttribute)theIndex)
				{
					case ImageResourceAttribute.begin:
						return mCols == 1;
					case ImageResourceAttribute.rows:
						return mRows == 1;
					default:
						return base.IsDefaultAttribute(theIndex);
				}
			}
		#endregion
		
		#region Data Storage
		    public uint						mRows = 1;
		    public uint						mCols = 1;

			protected string[]				mAttrNames = new string[] {"cols", "rows"};
		#endregion
	}
}
