using System;
using Object = UnityEngine.Object;

/// <summary>
/// A loaded asset shared by reference count. It is made with one reference; AddRef adds one,
/// Release (or leaving a using block) takes one off, and each kind of resource decides in
/// _HandleRelease what to do once none is left.
/// </summary>
public abstract class Resource<T> : IDisposable
	where T : Object
{
	private readonly string _id;
	private readonly T _value;
	private int _counter = 1;

	protected Resource(string id, T value)
	{
		_id = id;
		_value = value;
	}

	protected int Counter
	{
		get { return _counter; }
	}

	public string Id()
	{
		return _id;
	}

	public T Value()
	{
		return _value;
	}

	public Resource<T> AddRef()
	{
		++_counter;
		_HandleAddRef();
		return this;
	}

	public void Release()
	{
		// Releasing more often than referenced does nothing more.
		if (_counter > 0)
		{
			--_counter;
			_HandleRelease();
		}
	}

	public void Dispose()
	{
		Release();
	}

	protected abstract void _HandleAddRef();
	protected abstract void _HandleRelease();
}
