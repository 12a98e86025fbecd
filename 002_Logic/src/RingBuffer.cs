/// <summary>
/// A fixed-size circular array with one cursor. Write stores at the cursor and advances it, while
/// Read and Seek take offsets from the cursor that wrap both ways.
/// </summary>
public class RingBuffer<T>
{
	public readonly int Capacity;
	T[] Buffer;
	
	public RingBuffer (int Capacity)
	{
		Buffer = new T[Capacity];
		this.Capacity = Capacity;
	}
	
	public int Cursor
	{
		get;
		private set;
	}
	
	public void Seek (int Offset)
	{
		Cursor = RepeatIndex(Cursor + Offset);
	}
	
	public T Read (int Offset)
	{
		var Index = RepeatIndex(Cursor + Offset);
		return Buffer[Index];
	}

	public void Write(T Value)
	{
		var Index = Cursor;
		Buffer[Index] = Value;
		Seek(1);
	}

	public void Clear()
	{
		Clear(default(T));
	}

	public void Clear(T Default)
	{
		Cursor = 0;
		for (int i = 0; i < Capacity; i++)
		{
			Buffer[i] = Default;
		}
	}
	
	/// <summary>
	/// Negative values wrap too: with capacity 4, -1 becomes 3.
	/// </summary>
	int RepeatIndex (int Index)
	{
		Index %= Capacity;
		if (Index < 0) Index += Capacity;
		return Index;
	}
}
