/*
 * Holds the table of Pallette entries together with two header values, a water id limit and a
 * count of original colours, and round-trips all of it through a Base64 string of packed ints.
 * Entries are added as clones through Registrate or read from the string, and are looked up by
 * their position in the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MapSurface;

public class PalletteInfo
{
    private int mMaxWaterId;
    private int mOriginalColorsNumber;
    private List<Pallette> mTable = new List<Pallette>();

    public PalletteInfo(int maxWater, int colorsNumber)
    {
        mMaxWaterId = maxWater;
        mOriginalColorsNumber = colorsNumber;
    }

    public void Registrate(Pallette pallete)
    {
        // Stores a copy, so later changes to the caller's instance do not alter the table.
        mTable.Add(pallete.Clone());
    }

    public int MaxWater
    {
        get
        {
            return mMaxWaterId;
        }
    }

    public int OriginalColorsNumber
    {
        get
        {
            return mOriginalColorsNumber;
        }
    }

    /// <summary>
    /// The number of entries in the table.
    /// </summary>
    public int PalletteSize
    {
        get
        {
            return mTable.Count;
        }
    }

    public Pallette At(int id)
    {
        // The id is a table position, and the List indexer throws when it is out of range.
        return mTable[id];
    }

    public static PalletteInfo FromBase64(String sData)
    {
        int[] vData = Base64.Unpack<int>(sData);
        int pos = 0;
        // Input with two or fewer ints returns null. Otherwise the layout is maxWater,
        // colorsNumber, entry count, and then each Pallette in its SerializeTo layout.
        if (vData.Length > 2)
        {
            var maxWater = vData[pos++];
            var colorsNumber = vData[pos++];
            PalletteInfo ret = new PalletteInfo(maxWater, colorsNumber);
            int size = vData[pos++];
            for (int i = 0; i < size; i++)
            {
                Pallette p = Pallette.SerializeFrom(vData, ref pos);
                ret.mTable.Add(p);
            }
            return ret;
        }
        else
            return null;
    }

	public string ToBase64()
	{
		// Example: one entry with original 2 and data {3:6} packs as [maxWater, colours, 1, 2, 1,
		// 3, 6].
		List<int> data = new List<int>();
		
        data.Add(mMaxWaterId);
        data.Add(mOriginalColorsNumber);
        data.Add(mTable.Count);
        for (int i = 0; i < mTable.Count; i++)
        {
            mTable[i].SerializeTo(data);
        }
        return Base64.Pack(data.ToArray());			
	}
}
