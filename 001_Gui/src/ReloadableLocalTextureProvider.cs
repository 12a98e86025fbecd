/*
 * Serves textures bundled as Unity resources, one shared provider per path listed in the texture
 * metadata resources read when the class is first used. Construct looks up a lower-cased name and
 * returns either that shared provider or the void provider, and records every hit in each tracking
 * list opened by BeginRequestedProvidersTracking until StopRequestedProvidersTracking closes it.
 * Loading happens in DoReload, either from a finished asynchronous request or by a synchronous
 * Resources.Load, and DoUnload hands the asset back to Unity. The class also registers a "texinfo"
 * developer query that reports a texture's size, format and mip count.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ReloadableLocalTextureProvider : ReloadableTextureProvider
{
	#region Variables
	
	public abstract class ProviderList
	{
		protected ProviderList()
		{}
		
		public bool Finished
		{
			get { return mFinished; }
		}
		
		/// <summary>
		/// Calls the static WarmUp for each recorded name, which skips names absent from the table.
		/// </summary>
		public void WarmUp()
		{
			foreach (string aKey in mList)
			{
				ReloadableLocalTextureProvider.WarmUp(aKey);
			}
		}
		
		protected bool mFinished = false;
		protected HashSet<string> mList = new HashSet<string>();
	}
	
	class ProviderListImpl : ProviderList
	{
		public ProviderListImpl()
		{
		}
		
		public void AddProider(string providerName)
		{
			mList.Add(providerName);
		}
		
		/// <summary>
		/// Hides the read-only base property with a settable one, so only code holding the concrete
		/// list can mark it finished.
		/// </summary>
		new public bool Finished
		{
			get { return mFinished; }
			set { mFinished = value; }
		}
	}
	
	private static int mProviderId;
	private static Dictionary<string, ReloadableLocalTextureProvider> mTable = new Dictionary<string, ReloadableLocalTextureProvider>();
	private static List<ProviderListImpl> mActiveProviderAccumulators = new List<ProviderListImpl>();

	private Texture2D mResource;
	private ResourceRequest mResourceRequest;
	#endregion

	#region Constructors
	private ReloadableLocalTextureProvider(string resourceName, int width, int height): base(resourceName, width, height)
	{
		
	}
	
	static ReloadableLocalTextureProvider()
	{
		mProviderId = AcquireProviderId();

		// load metadata and check dependencies
		string[] resourceList = new string[]
		{
			Graphics.TextureResourceMetadataList.PrimaryTexturesDBName,
			"sd/" + Graphics.TextureResourceMetadataList.DerivativeTexturesDBName,
			"hd/" + Graphics.TextureResourceMetadataList.DerivativeTexturesDBName
		};

		// A metadata list that isn't present is skipped; a path listed in more than one list keeps
		// the provider from the last list read.
		foreach (var listName in resourceList)
		{
			var asset = Resources.Load<TextAsset>(listName);
			if (asset != null)
			{
				var metadataList = new Graphics.TextureResourceMetadataList(asset.text);
				metadataList.ForEach((info) =>
					{
						mTable[info.path] = new ReloadableLocalTextureProvider(info.path, info.width, info.height);
					}
				);
			}
		}

		DevStateManager.Instance.AddQuery("texinfo", sParams =>
		{
			if (sParams.Length != 1 || string.IsNullOrEmpty(sParams[0]))
			{
				return "Invalid params";
			}
			var provider = ReloadableLocalTextureProvider.Construct(sParams[0]);
			if (!provider.IsValid)
			{
				return "Invalid texture";
			}
			var t = provider.Texture as Texture2D;
			var str = string.Format("Texture[{0}]: size={1}x{2} format={3} mips={4}"
				, provider.Name, provider.Width, provider.Height, (TextureFormat)provider.Format
				, t == null ? 0 : t.mipmapCount);

			// The texture loaded to answer the query is unloaded and the reference released before
			// the string is returned.
			provider.Unload();
			provider.Release();
			return str;
		});
	}

	public static ITextureProvider Construct(string resourceName)
	{
		if (resourceName != null)
		{
			resourceName = resourceName.ToLower();
			
			ReloadableLocalTextureProvider aProvider = null;
			if (mTable.TryGetValue(resourceName, out aProvider))
			{
				int i = 0;
				int count = mActiveProviderAccumulators.Count;
				
				for (; i < count; ++i)
				{
					mActiveProviderAccumulators[i].AddProider(resourceName);
				}
				
				aProvider.WarmUp();
				return aProvider;
			}
		}
	
		return VoidTextureProvider.Instance;
	}
	
	private static void WarmUp(string resourceName)
	{
		ReloadableLocalTextureProvider aProvider = null;
		if (mTable.TryGetValue(resourceName, out aProvider))
		{
			aProvider.WarmUp();
		}
	}
		
	public static ProviderList BeginRequestedProvidersTracking()
	{
		ProviderListImpl aList = new ProviderListImpl();
		mActiveProviderAccumulators.Add(aList);
		
		return aList;
	}
	
	public static void StopRequestedProvidersTracking(ProviderList list)
	{
		ProviderListImpl aList = list as ProviderListImpl;
		if (aList != null)
		{
			mActiveProviderAccumulators.Remove(aList);
			aList.Finished = true;
		}
	}
	
	bool WarmUp()
	{
		return false;
	}
	#endregion
	
	#region ReloadableResource overrides
	protected override bool DoReload()
	{
		// If a request finished, load it
		if (mResourceRequest != null)
		{
			// A completed asynchronous request takes precedence; its asset is taken and the
			// request cleared so the next reload loads synchronously.
			mResource = mResourceRequest.asset as Texture2D;
			mResourceRequest = null;
		}
		else
		{
			mResource = Resources.Load<Texture2D>(mResourceName);
			
			// adding request to unload queue. it will be canceled on load complete.
			QueueToUnload(mProviderId);
		}
		
		SetTexture(mResource);
		
		return mResource != null;
	}

	protected override void DoUnload()
	{
		if (mResource != null)
		{
			mTexture = null;

			Resources.UnloadAsset(mResource);
			mResource = null;
		}
	}

	/// <summary>
	/// A pending request's asset is also unloaded before the base unload runs.
	/// </summary>
	public override void Unload()
	{
		if (mResourceRequest != null)
		{
			Resources.UnloadAsset(mResourceRequest.asset);
			mResourceRequest = null;
		}

		base.Unload();
	}
	#endregion
}
