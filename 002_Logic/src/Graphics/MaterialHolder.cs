/*
 * Keeps a per-object copy of a Unity material whose property and texture changes are staged in
 * local lists and pushed to the engine material only when SetPass runs. Setters store each value
 * in a per-type list under a name-and-type key and mark it as pending. SetPass clones the base
 * material on first use, picks alpha keywords, applies pending values and textures, then binds the
 * pass. Every setter is ignored unless mInUse is set, and Free clears it before queueing the
 * holder, so DoFree later runs from DeferredProcessing.
 */
using System.Collections.Generic;
using Matrix4x4 = UnityEngine.Matrix4x4;
using Vector4 = UnityEngine.Vector4;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Color = UnityEngine.Color;
using Texture2D = UnityEngine.Texture2D;

namespace Graphics {
	/// <summary>
	///		Represent material, which stored in HAL
	/// </summary>
	public abstract class MaterialHolder {
		/// <summary>
		/// Reference taken by the public SetupMaterialAlpha; consumed and released by the next
		/// SetPass, or released by ResetTextures.
		/// </summary>
		private ITextureRect mTextureForAlphaSetup = null;
		/// <summary>
		/// Gates every setter, GetColor, SetPass and HasProperty; Free only ever clears it, so a
		/// derived class has to set it.
		/// </summary>
		protected bool mInUse = false;
		/// <summary>
		/// Created from mBaseMaterial on the first SetPass; until then ResetTextures has no engine
		/// slots to clear.
		/// </summary>
		private UnityEngine.Material mMaterial = null;
		private UnityEngine.Material mBaseMaterial;
		/// <summary>
		/// Static state shared by all holders: the terminal material is bound to break a repeated
		/// activation of the same shader after DeactivateCurrentShader.
		/// </summary>
		static private UnityEngine.Material mTerminalMaterial = null;
		static private bool mNeedToDeactivateCurrentShader = false;
		static private string mCurrentShaderName = null;

		private string mShaderName;

		private enum ParamType {
			FLOAT,
			COLOR,
			VECTOR,
			MATRIX
		};

		/// <summary>
		/// Acts as its own comparer, so a default instance is passed to both dictionaries; a null
		/// name hashes to the type alone.
		/// </summary>
		private struct ParamKey : IEqualityComparer<ParamKey> {
			public ParamType type;
			public string name;

			public bool Equals(ParamKey x, ParamKey y) {
				return (x.type == y.type && x.name == y.name);
			}

			public int GetHashCode(ParamKey obj) {
				if (obj.name == null)
					return (int) obj.type;
				return obj.name.GetHashCode() ^ (int) obj.type;
			}
		};

		/// <summary>
		/// Maps each key to an index in the list for its type; entries are never removed, so
		/// indexes stay valid. mUpdatedParams holds the keys still to push. The same name set as
		/// COLOR and as FLOAT gives two separate keys.
		/// </summary>
		private Dictionary<ParamKey, int> mParams = new Dictionary<ParamKey, int>(new ParamKey());
		private Dictionary<ParamKey, int> mUpdatedParams = new Dictionary<ParamKey, int>(new ParamKey());
		private List<float> mFloatParams = new List<float>();
		private List<Color> mColorParams = new List<Color>();
		private List<Vector4> mVectorParams = new List<Vector4>();
		private List<Matrix4x4> mMatrixParams = new List<Matrix4x4>();

		/// <summary>
		/// mTextureNames[i] names mTextures[i]; mUpdatedTextures holds the indexes SetPass still
		/// has to copy to the engine material.
		/// </summary>
		private HashSet<int> mUpdatedTextures = new HashSet<int>();
		private List<string> mTextureNames = new List<string>();
		private List<ITextureProvider> mTextures = new List<ITextureProvider>();

		protected MaterialHolder(UnityEngine.Material baseMaterial) {
			mBaseMaterial = baseMaterial;
			// A null base material leaves an empty shader name, and RefreshMaterial cannot build a
			// clone from it.
			mShaderName = mBaseMaterial != null ? mBaseMaterial.shader.name : string.Empty;
		}

		static private Texture2D mAlphaTexMask = null;
		/// <summary>
		/// Double buffer: Free adds to mListToFree under the lock, and DeferredProcessing swaps the
		/// two lists so DoFree runs outside the lock.
		/// </summary>
		static private List<MaterialHolder> mListToFree = new List<MaterialHolder>();
		static private List<MaterialHolder> mListToFreeShadow = new List<MaterialHolder>();
		static private readonly object mListToFreeLock = new object();

		static MaterialHolder() {
			DeferredWorkCollector.Registrate(DeferredProcessing);

			mTerminalMaterial = new UnityEngine.Material(UnityEngine.Shader.Find("Diffuse"));
			mNeedToDeactivateCurrentShader = false;
			mCurrentShaderName = null;
		}

		/// <summary>
		/// Each round swaps the lists under the lock and frees the shadow list outside it, so a
		/// Free made during DoFree goes to the other list and is handled in a later round. The loop
		/// stops after 10 rounds; whatever is still queued waits for the next call.
		/// </summary>
		private static void DeferredProcessing() {
			int attempts = 0;
			while (true) {
				lock (mListToFreeLock) {
					if (mListToFree.Count == 0 || ++attempts > 10) {
						break;
					}
					
					var t = mListToFree;
					mListToFree = mListToFreeShadow;
					mListToFreeShadow = t;
				}

				for (int i = 0, cnt = mListToFreeShadow.Count; i < cnt; i++) {
					mListToFreeShadow[i].DoFree();
				}
				mListToFreeShadow.Clear();
			}
		}

		/// <summary>
		/// Use this method to return the material to free pool
		/// </summary>
		[NoUnity]
		public void Free() {
			// Only the first Free after use queues the holder, so it is never added twice.
			if (mInUse) {
				mInUse = false;
				lock (mListToFreeLock) {
					mListToFree.Add(this);
				}
			}
		}

		protected abstract void DoFree();

		/// <summary>
		/// Undoes the AddRef and Lock that SetTexture took on each stored texture and clears the
		/// matching engine slots.
		/// </summary>
		protected void ResetTextures() {
			for (int i = 0, size = mTextures.Count; i < size; i++) {
				if (mMaterial != null) {
					mMaterial.SetTexture(mTextureNames[i], null);
				}
				var texture = mTextures[i];
				if (texture != null) {
					texture.Unlock();
					texture.Release();
				}
			}
			mTextures.Clear();
			mTextureNames.Clear();
			mUpdatedTextures.Clear();

			if (mTextureForAlphaSetup != null) {
				mTextureForAlphaSetup.Release();
				mTextureForAlphaSetup = null;
			}
		}

		private void RefreshMaterial() {
			if (mMaterial == null) {
				mMaterial = new UnityEngine.Material(mBaseMaterial);
			}
		}

		/// <summary>
		/// _MainTex param
		/// </summary>
		[NoUnity]
		public ITextureProvider mainTexture {
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		/// <summary>
		/// _Color param
		/// </summary>
		[NoUnity]
		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		/// <summary>
		/// A new key appends its value and records the index, and a known key overwrites in place.
		/// The key is always marked pending, so SetPass pushes it again even when the value is
		/// unchanged.
		/// </summary>
		private void ChangeProp<T>(string propName, ParamType propType, T propValue, List<T> propsList) {
			var key = new ParamKey();
			key.name = propName;
			key.type = propType;

			int paramId;
			if (mParams.TryGetValue(key, out paramId) == false) {
				paramId = propsList.Count;
				propsList.Add(propValue);

				mParams.Add(key, paramId);
			}
			else {
				propsList[paramId] = propValue;
			}
			mUpdatedParams[key] = paramId;
		}

		[NoUnity]
		public void SetColor(string propertyName, Color color) {
			if (mInUse) {
				ChangeProp(propertyName, ParamType.COLOR, color, mColorParams);
			}
		}

		[NoUnity]
		public void SetFloat(string propertyName, float value) {
			if (mInUse) {
				ChangeProp(propertyName, ParamType.FLOAT, value, mFloatParams);
			}
		}

		[NoUnity]
		public void SetTexture(string propertyName, ITextureProvider texture) {
			// The new texture is referenced and locked before the old one is released, so setting
			// the same texture twice never lets its count drop to zero in between. A null texture
			// is stored, and SetPass then clears that slot.
			if (mInUse) {
                if (texture != null)
                {
                    texture.AddRef();
                    texture.Lock();
                }
				bool found = false;
				for (int i = 0, size = mTextures.Count; i < size; i++) {
					if (mTextureNames[i] == propertyName) {
						if (mTextures[i] != null) {
							mTextures[i].Unlock();
							mTextures[i].Release();
						}

						mTextures[i] = texture;
						mUpdatedTextures.Add(i);
						found = true;
						break;
					}
				}
				if (!found) {
					mTextureNames.Add(propertyName);
					mTextures.Add(texture);
					mUpdatedTextures.Add(mTextures.Count - 1);
				}
			}
		}

		[NoUnity]
		public void SetMatrix(string propertyName, Matrix4x4 matrix) {
			if (mInUse) {
				ChangeProp(propertyName, ParamType.MATRIX, matrix, mMatrixParams);
			}
		}

		[NoUnity]
		public void SetVector(string propertyName, Vector2 vector) {
			if (mInUse) {
				ChangeProp(propertyName, ParamType.VECTOR, (Vector4) vector, mVectorParams);
			}
		}

		[NoUnity]
		public void SetVector(string propertyName, Vector3 vector) {
			if (mInUse) {
				ChangeProp(propertyName, ParamType.VECTOR, (Vector4)vector, mVectorParams);
			}
		}

		[NoUnity]
		public void SetVector(string propertyName, Vector4 vector) {
			if (mInUse) {
				ChangeProp(propertyName, ParamType.VECTOR, vector, mVectorParams);
			}
		}

		/// <summary>
		/// Reads the staged value, not the engine material; returns transparent black when the
		/// holder is not in use or the color was never set.
		/// </summary>
		[NoUnity]
		public Color GetColor(string propertyName) {
			if (mInUse) {
				var key = new ParamKey();
				key.name = propertyName;
				key.type = ParamType.COLOR;

				int colorID;
				if (mParams.TryGetValue(key, out colorID)) {
					return mColorParams[colorID];
				}
			}
			return new Color(0, 0, 0, 0);
		}

		[NoUnity]
		public bool CopyPropertiesFromMaterial(MaterialHolder src) {
			// Copies only when both holders are in use. Values go through ChangeProp and are
			// marked pending; textures go through SetTexture, which takes its own references.
			if (mInUse && src.mInUse) {
				foreach (var param in src.mParams) {
					ParamType type = param.Key.type;
					string paramName = param.Key.name;
					int paramID = param.Value;
					switch (type) {
						case ParamType.FLOAT:
							ChangeProp(paramName, type, src.mFloatParams[paramID], mFloatParams);
							break;
						case ParamType.COLOR:
							ChangeProp(paramName, type, src.mColorParams[paramID], mColorParams);
							break;
						case ParamType.VECTOR:
							ChangeProp(paramName, type, src.mVectorParams[paramID], mVectorParams);
							break;
						case ParamType.MATRIX:
							ChangeProp(paramName, type, src.mMatrixParams[paramID], mMatrixParams);
							break;
					}
				}
				for (int i = 0, cnt = src.mTextures.Count; i < cnt; i++) {
					SetTexture(src.mTextureNames[i], src.mTextures[i]);
				}
				return true;
			}
			return false;
		}

		[NoUnity]
		public ITextureProvider GetTexture(string propertyName) {
			for (int i = 0, size = mTextures.Count; i < size; i++) {
				if (mTextureNames[i] == propertyName) {
					return mTextures[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Static flag that the next SetPass of any holder consumes.
		/// </summary>
		public static void DeactivateCurrentShader() {
			mNeedToDeactivateCurrentShader = true;
		}

		/// <summary>
		/// Call this method before any actual drawing made
		/// </summary>
		/// <param name="pass">Which pass to use for drawing (materials can have more 
		/// than one pass, for example used for borders)</param>
		public void SetPass(int pass) {
			// Alpha setup comes first because it creates mMaterial, which the later steps write
			// to.
			if (mInUse) {
				SetupMaterialAlpha();
				foreach (var kvp in mUpdatedParams) {
					var paramID = kvp.Value;
					var paramName = kvp.Key.name;

					switch (kvp.Key.type) {
						case ParamType.FLOAT:
							mMaterial.SetFloat(paramName, mFloatParams[paramID]);
							break;
						case ParamType.COLOR:
							mMaterial.SetColor(paramName, mColorParams[paramID]);
							break;
						case ParamType.VECTOR:
							mMaterial.SetVector(paramName, mVectorParams[paramID]);
							break;
						case ParamType.MATRIX:
							mMaterial.SetMatrix(paramName, mMatrixParams[paramID]);
							break;
					}
				}
				mUpdatedParams.Clear();

				foreach (int i in mUpdatedTextures) {
					var texture = mTextures[i];
					mMaterial.SetTexture(mTextureNames[i], (texture == null) ? null : texture.Texture);
				}
				mUpdatedTextures.Clear();

				// If this holder's shader matches the last recorded one, the terminal material is
				// bound first; otherwise the name is recorded. mCurrentShaderName changes only in
				// this branch.
				if (mNeedToDeactivateCurrentShader) {
					if (mCurrentShaderName == mShaderName) {
						mTerminalMaterial.SetPass(0);
					}
					else {
						mCurrentShaderName = mShaderName;
					}
					mNeedToDeactivateCurrentShader = false;
				}

				// Textures are refreshed only after the pass is bound.
				mMaterial.SetPass(pass);
				for (int i = 0, siz = mTextures.Count; i < siz; i++) {
					if (mTextures[i] != null) {
						mTextures[i].Refresh();
					}
				}
			}
		}

		/// <summary>
		/// Checks the base material, not the clone.
		/// </summary>
		public bool HasProperty(string propertyName) {
			return mInUse && mBaseMaterial.HasProperty(propertyName);
		}

		#region Alpha texture masking

		[NoUnity]
		public void SetupMaterialAlpha(ITextureRect mainTexture) {
			if (mInUse) {
				if (mTextureForAlphaSetup != null) {
					mTextureForAlphaSetup.Release();
				}
				mTextureForAlphaSetup = (mainTexture == null) ? null : mainTexture.AddRef();
			}
		}

		/// <summary>
		/// Checks mainTexture (the _MainTex slot), not the alpha texture. If _MainTex is unset,
		/// NO_ALPHA stays on. A texture with no alpha gives NO_ALPHA. Alpha taken from the main
		/// texture, or from a separate Alpha8 channel that is not a render target, gives
		/// SIMPLE_ALPHA. Any other case gives COMPRESSED_ALPHA.
		/// </summary>
		private void SetupMaterialAlpha() {
			RefreshMaterial();
			if (mTextureForAlphaSetup != null) {
				var keyword = "NO_ALPHA";
				mMaterial.DisableKeyword("NO_ALPHA");
				mMaterial.DisableKeyword("SIMPLE_ALPHA");
				mMaterial.DisableKeyword("COMPRESSED_ALPHA");

				if (mainTexture != null) {
					var hasSeparateChannelA = true;
					var alpha = mTextureForAlphaSetup.TextureAChannel;
					if (alpha == null) {
						alpha = mTextureForAlphaSetup.Texture;
						hasSeparateChannelA = false;
					}

					if (alpha == null || !TextureFormatInfo.HasAlpha(alpha)) {
						keyword = "NO_ALPHA";
					}
					else if (!hasSeparateChannelA || (!alpha.IsRenderTarget && alpha.Format == (int)UnityEngine.TextureFormat.Alpha8)) {
						keyword = "SIMPLE_ALPHA";
					}
					else {
						keyword = "COMPRESSED_ALPHA";
					}
				}
				mMaterial.EnableKeyword(keyword);

				if (mainTexture != null && keyword == "COMPRESSED_ALPHA") {
					// Built once and shared by all holders as a 2x2 point-filtered, clamped
					// texture.
					if (mAlphaTexMask == null) {
						mAlphaTexMask = new Texture2D(2, 2, UnityEngine.TextureFormat.RGBA32, false);
						mAlphaTexMask.wrapMode = UnityEngine.TextureWrapMode.Clamp;
						mAlphaTexMask.filterMode = UnityEngine.FilterMode.Point;
						Color[] pixels = new Color[] {
							new Color(0, 0, 1, 0),
							new Color(0, 0, 0, 1),
							new Color(1, 0, 0, 0),
							new Color(0, 1, 0, 0)
						};
						mAlphaTexMask.SetPixels(pixels);
						mAlphaTexMask.Apply();
					}
					mMaterial.SetTexture("_Mask", mAlphaTexMask);
				}

				// Released here so later passes keep the chosen keyword until the next
				// SetupMaterialAlpha call.
				mTextureForAlphaSetup.Release();
				mTextureForAlphaSetup = null;
			}
		}
		#endregion
	}
}
