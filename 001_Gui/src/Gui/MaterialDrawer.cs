/*
 * Draws with a shader material that is named and configured by bound attributes. After
 * construction, the shader's material is registered with UnityMaterialPool if needed, and an
 * instance is taken from the pool. The params string is then parsed into named values and pushed
 * onto that instance. Setting Parameters parses again and invalidates the view. On destroy the
 * material is freed and the images loaded for tex parameters are released.
 */
using System;
using System.Collections.Generic;
using Logic;
using UnityEngine;

namespace Gui
{
	[Gui.TypeName("material")]
	public class MaterialDrawer : CanvasElementWidget, IStaticGeometrySource
	{
		protected Graphics.MaterialHolder mMaterial;

		[BindAttribute("shader")]
		protected string mShaderName = String.Empty;

		[BindAttribute("params")]
		protected string mParams = String.Empty;

		void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer geometry, Animations.Matrix2D transform)
		{
			geometry.SetMaterial(mMaterial, Color.white);
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			// If the shader cannot be found, construction stops here, so mMaterial stays null and
			// no parameters are applied.
			if (!Graphics.UnityMaterialPool.IsRegistrated(mShaderName))
			{
				Shader shader = Shader.Find(mShaderName);
				if (shader == null)
				{
					return;
				}
				
				Material material = new Material(shader);
				Graphics.UnityMaterialPool.RegistrateMaterial(material);
			}
			
			mMaterial = Graphics.UnityMaterialPool.Create(mShaderName);
			
			RefreshParameters();
		}
		
		/// <summary>
		/// Setting this parses the string again at once and applies it to mMaterial, so mMaterial
		/// must exist when the setter is used.
		/// </summary>
		public string Parameters
		{
			get { return mParams; }
			set
			{
				mParams = value;
				RefreshParameters();
			}
		}
		
		protected override void _OnDestroy()
		{
			if (mMaterial != null)
			{
				mMaterial.Free();
				mMaterial = null;
			}
			
			for (int i = 0; i < _params.Count; ++i)
			{
				// Images from tex entries were taken from ResourceManager while parsing, so they
				// are released here.
				if (_params[i].Value is Graphics.Image)
				{
					Graphics.Image tex = _params[i].Value as Graphics.Image;
					tex.Release();
				}
			}
			
			_params.Clear();
			
			base._OnDestroy();
		}

		private List<KeyValuePair<string, object > > _params = new List<KeyValuePair<string, object > >();
		
		/// <summary>
		/// Parses "type@name=data" entries split by ';'. The supported types are tex, float,
		/// float2, float3, float4 and color. Entries with the wrong shape, unknown types or failed
		/// parses are dropped. The values that remain are set on mMaterial, and the view is
		/// invalidated.
		/// </summary>
		private void RefreshParameters()
		{
			_params.Clear();
			
			if (!string.IsNullOrEmpty(mParams))
			{
				string[] split_0 = mParams.Split(';');
				for (int i = 0; i < split_0.Length; ++i)
				{
					string[] split = split_0[i].Split('=');
					if (split != null && split.Length == 2)
					{
						string[] type_name = split[0].Split('@');
						if (type_name != null && type_name.Length == 2)
						{
							string type = type_name[0];
							string name = type_name[1];
							string data = split[1];
							
							object param = null;
							
							if (type == "tex")
							{
								Graphics.Image t = ResourceManager.Singleton.GetImage(data);
								param = t;
							}
							else if (type == "float")
							{
								float x;
								if (float.TryParse(data, out x))
								{
									param = x;
								}
							}
							else if (type == "float2" || type == "float3" || type == "float4" || type == "color")
							{
								// The component count comes from the type's last character, so
								// float3 gives 3, and color always gives 4. For example,
								// "float3@Offset=1,2,3" becomes Vector3(1,2,3).
								int c = type == "color" ? 4 : (type[5] - '0');
								float[] val = new float[c];
								string[] cc = data.Split(',');
								// A value with the wrong number of components is dropped. A
								// component that fails to parse becomes 0.
								if (cc.Length == c)
								{
									for (int jj = 0; jj < c; ++jj)
									{
										float.TryParse(cc[jj], out val[jj]);
									}

									switch (c)
									{
									case 2: param = new Vector2(val[0], val[1]); break;
									case 3: param = new Vector3(val[0], val[1], val[2]); break;
									case 4:
										if (type == "color") param = new Color(val[0], val[1], val[2], val[3]);
										else param = new Vector4(val[0], val[1], val[2], val[3]);
										break;
									}
								}
							}
							
							if (param != null)
							{
								KeyValuePair<string, object> p  = new KeyValuePair<string, object>(name, param);
								_params.Add(p);
							}
						}
					}
				}
			}
			
			for (int i = 0; i < _params.Count; ++i)
			{
				if (_params[i].Value is Graphics.Image)
				{
					Graphics.Image t = _params[i].Value as Graphics.Image;
					mMaterial.SetTexture(_params[i].Key, t.Texture);
					
					if (t.TextureAChannel != null)
					{
						// An image that has a separate alpha texture also sets <name>_alpha.
						mMaterial.SetTexture(_params[i].Key + "_alpha", t.TextureAChannel);
					}

					Rect textrue_st = Graphics.ImageRect.GetEngineTexRect(t, Geom2d.Vector.Zero, Geom2d.Vector.One);
					// <name>_coord packs the image's texture rectangle as (width, height, xMin,
					// yMin).
					mMaterial.SetVector(_params[i].Key + "_coord", new Vector4(textrue_st.width, textrue_st.height, textrue_st.xMin, textrue_st.yMin));
				}
				else if (_params[i].Value is float)
				{
					float val = (float) _params[i].Value;
					mMaterial.SetFloat(_params[i].Key, val);
				}
				else if (_params[i].Value is Vector2)
				{
					Vector2 val = (Vector2) _params[i].Value;
					mMaterial.SetVector(_params[i].Key, val);
				}
				else if (_params[i].Value is Vector3)
				{
					Vector3 val = (Vector3) _params[i].Value;
					mMaterial.SetVector(_params[i].Key, val);
				}
				else if (_params[i].Value is Vector4)
				{
					Vector4 val = (Vector4) _params[i].Value;
					mMaterial.SetVector(_params[i].Key, val);
				}
				else if (_params[i].Value is Color)
				{
					Color val = (Color) _params[i].Value;
					mMaterial.SetColor(_params[i].Key, val);
				}
			}
			
			InvalidateView();
		}
	}
}
