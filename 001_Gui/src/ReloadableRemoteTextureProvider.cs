/*
 * Serves textures from GameCore.ExtResources, caching one provider per lower-cased name. Construct
 * discards a cached provider that is invalid or was made under an older ExtResources generation,
 * and creates a new one only if ExtResources has that texture, otherwise returning the void
 * provider.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ReloadableRemoteTextureProvider : ReloadableTextureProvider
{
	#region Variables
	private static int mProviderId;
	private static Dictionary<string, ReloadableRemoteTextureProvider> mTable = new Dictionary<string, ReloadableRemoteTextureProvider>();
	private int mExtResourceManagerGeneration;
	#endregion

	#region Constructors
	private ReloadableRemoteTextureProvider(string resourceName)
		: base(resourceName)
	{
		mExtResourceManagerGeneration = GameCore.ExtResources.generation;
	}
	
	static ReloadableRemoteTextureProvider()
	{
		mProviderId = AcquireProviderId();
	}
	
	public static ITextureProvider Construct(string resourceName)
	{
		ReloadableRemoteTextureProvider provider = null;
		if (resourceName != null)
		{
			resourceName = resourceName.ToLower();

			if (mTable.TryGetValue(resourceName, out provider))
			{
				// A generation different from the one recorded at construction makes the entry
				// stale even while it is still valid.
				if (!provider.IsValid || provider.mExtResourceManagerGeneration != GameCore.ExtResources.generation)
				{
					mTable.Remove(resourceName);
					provider = null;
				}
			}

			if (provider == null)
			{
				if (GameCore.ExtResources.hasTexture(resourceName))
				{
					provider = new ReloadableRemoteTextureProvider(resourceName);
					mTable.Add(resourceName, provider);
				}
			}
		}

		return provider != null ? (ITextureProvider)provider : VoidTextureProvider.Instance;
	}

	#endregion

	#region ReloadableResource overrides
	protected override bool DoReload()
	{
		var texture2d = GameCore.ExtResources.getTexture(mResourceName, false);

		SetTexture(texture2d);

		// adding request to unload queue. it will be canceled on load complete.
		QueueToUnload(mProviderId);
		return texture2d != null;
	}

	/// <summary>
	/// Each unload releases the texture back to ExtResources by name, pairing with the getTexture
	/// call in DoReload.
	/// </summary>
	protected override void DoUnload()
	{
		mTexture = null;
		GameCore.ExtResources.ReleaseTexture(mResourceName, false);
	}
	#endregion
}
