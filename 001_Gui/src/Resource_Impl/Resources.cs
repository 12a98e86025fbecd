/*
 * Looks up resources by id, trying BundledResource first and falling back to InternalResource,
 * with variants that log on failure and a level-of-detail lookup; RuntimeResource wraps an object
 * created at run time so that releasing its last reference destroys it.
 */
using Object = UnityEngine.Object;

using Resource_Impl;

public static class Resource
{
	public const string HD_PREFIX = "hd/";
	public const string SD_PREFIX = "sd/";

	/// <summary>
	/// Tries BundledResource before InternalResource; returns false, without logging, only when
	/// neither finds the id.
	/// </summary>
	public static bool Get<T>(string id, out Resource<T> resource)
		where T : Object
	{
		try
		{
			resource = BundledResource<T>.Get(id);
			if (resource == null) resource = InternalResource<T>.Get(id);
			return resource != null;
		}
		finally
		{
		}
	}

	public static Resource<T> Get<T>(string id)
		where T : Object
	{
		Resource<T> resource = null;
		if (!Get(id, out resource))
			Log.e("Failed to get Resource<{0}> by id \"{1}\".", typeof(T).Name, id);
		return resource;
	}

	/// <summary>
	/// On an HD screen, id 'icons/a' is tried as 'hd/icons/a' and then 'sd/icons/a'; otherwise only
	/// 'sd/icons/a' is tried. Only a miss on every try is logged.
	/// </summary>
	public static Resource<T> GetLod<T>(string id)
		where T : Object
	{
		var resource = (Resource<T>)null;
		if (GuiScreenInfo.IsHd())
			Get(HD_PREFIX + id, out resource);
		if (resource == null)
			Get(SD_PREFIX + id, out resource);
		if (resource == null)
    		Log.e("Failed to get Resource<{0}> by id \"{1}\"", typeof(T).Name, id);
		return resource;
    }

	public static bool GetAll<T>(string path, out Resource<T>[] resources)
		where T : Object
	{
		try
		{
			resources = BundledResource<T>.GetAll(path);
			if (resources == null) resources = InternalResource<T>.GetAll(path);
			return resources != null;
		}
		finally
		{
		}
	}

	public static Resource<T>[] GetAll<T>(string path)
		where T : Object
	{
		Resource<T>[] resources = null;
		if (!GetAll(path, out resources))
			Log.e("Failed to get Resource<{0}>[] at path \"{1}\".", typeof(T).Name, path);
		return resources;
	}

	public static bool Exist<T>(string id)
		where T : Object
	{
		return BundledResource<T>.Exist(id) || InternalResource<T>.Exist(id);
	}
}

namespace Resource_Impl
{
	public class RuntimeResource<T> : Resource<T>
		where T : Object
	{
		public RuntimeResource(T value)
			: base(string.Empty, value)
		{
		}

		protected override void _HandleAddRef()
		{
		}

		protected override void _HandleRelease()
		{
			// Destroys the wrapped object once the counter reaches zero; passing true to
			// DestroyImmediate also allows destroying assets.
			if (Counter == 0) Object.DestroyImmediate(Value(), true);
		}
	}
}
