/*
 * Models a blended map colour as weighted colour ids plus the id and colour it came from. The
 * constructors merge duplicate ids by summing their weights and then sort the entries by weight,
 * largest first. Dist compares two instances as squared distance between their weight vectors, Mix
 * averages real colours by weight, and Simplify folds the smallest entry into the largest.
 * SerializeTo and SerializeFrom convert to and from a flat int list, which PalletteInfo uses for
 * its table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Animations;
using UnityEngine;
using Color32 = UnityEngine.Color32;

namespace MapSurface
{
    public class Pallette
    {
        public Color32 originalColor = new Color32();
        public byte original = 0;
        /// <summary>
        /// Each pair holds a colour id (first) and its accumulated weight (second). Ids are used as
        /// indexes into the arrays passed to Dist and Mix.
        /// </summary>
        private List<Pair<int, int>> data = new List<Pair<int, int>>();

        private Pallette() { }

        /// <summary>
        /// powers must have at least as many items as vicinity. Example: vicinity {3,5,3} with
        /// powers {2,1,4} gives {3:6, 5:1}.
        /// </summary>
        public Pallette(byte[] vicinity, int[] powers, byte origId, Color32 color)
        {
            this.originalColor = color;
            this.original = origId;
            for (int i = 0; i < vicinity.Length; i++)
            {
                bool found = false;
                for (int j = 0; j < data.Count; j++)
                {
                    if (data[j].first == vicinity[i])
                    {
                        data[j].second += powers[i];
                        found = true;
                        break;
                    }
                }
                if (!found)
                    data.Add(new Pair<int, int>(vicinity[i], powers[i]));
            }
            Sort();
        }

        /// <summary>
        /// The original id and colour come from list[0], so the list must not be empty. Example:
        /// {3:6,5:1} merged with {5:2} gives {3:6,5:3}.
        /// </summary>
        public Pallette(Pallette[] list)
        {
            originalColor = list[0].originalColor;
            original = list[0].original;
            for (int i = 0; i < list.Length; i++)
            {
                for (int j = 0; j < list[i].data.Count; j++)
                {
                    bool found = false;
                    for (int k = 0; k < data.Count; k++)
                    {
                        if (data[k].first == list[i].data[j].first)
                        {
                            data[k].second += list[i].data[j].second;
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        data.Add(new Pair<int, int>(list[i].data[j].first, list[i].data[j].second));
                }
            }
            Sort();
        }


        /// <summary>
        /// Scratch buffer shared by every Dist call. It is reallocated only when the requested size
        /// changes.
        /// </summary>
        private static int[] mTmpList = null;

        private void Sort()
        {
            // Orders by weight descending, and breaks ties by id descending. Equal contents
            // therefore always end up in the same order, which Equals and GetHashCode compare
            // position by position.
            data.Sort(delegate(Pair<int, int> left, Pair<int, int> right)
            {
                if (left.second < right.second)
                    return 1;
                if (left.second > right.second)
                    return -1;
                if (left.first < right.first)
                    return 1;
                if (left.first > right.first)
                    return -1;
                return 0;
            });
        }

        public static int Dist(Pallette p1, Pallette p2, int palletteSize)
        {
            // Every id in both instances must be below palletteSize, or indexing the buffer
            // throws.
            if (mTmpList == null || mTmpList.Length != palletteSize)
                mTmpList = new int[palletteSize];
            else
                for (int i = 0; i < palletteSize; i++)
                    mTmpList[i] = 0;
            for (int i = 0; i < p1.data.Count; i++)
                mTmpList[p1.data[i].first] += p1.data[i].second;
            for (int i = 0; i < p2.data.Count; i++)
                mTmpList[p2.data[i].first] -= p2.data[i].second;
            int sum = 0;
            // Example: {3:6,5:1} against {3:4,7:2} leaves differences 2, 1 and −2, giving a sum of
            // 4+1+4 = 9.
            for (int i = 0; i < palletteSize; i++)
                sum += mTmpList[i] * mTmpList[i];
            return sum;
        }

        /// <summary>
        /// Weighted mean of pallette[id] over all entries. Example: red with weight 3 and blue with
        /// weight 1 gives r 0.75 and b 0.25.
        /// </summary>
        public Color Mix(Color[] pallette)
        {
            Color ret = new Color();
            int size = 0;
            for (int j = 0; j < data.Count; j++)
            {
                int wt = data[j].second;
                size += wt;
                Color clr = pallette[data[j].first];
                ret.r += clr.r * wt;
                ret.g += clr.g * wt;
                ret.b += clr.b * wt;
                ret.a += clr.a * wt;
            }
            ret.r /= size;
            ret.g /= size;
            ret.b /= size;
            ret.a /= size;
            return ret;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is Pallette))
                return false;
            Pallette p = (Pallette)obj;
            // Entries are compared in stored order, so two instances are equal only when their ids
            // and weights match position by position and their originals match.
            if (original != p.original)
                return false;
            if (data.Count != p.data.Count)
                return false;
            for (int i = 0; i < data.Count; i++)
                if (data[i].first != p.data[i].first || data[i].second != p.data[i].second)
                    return false;
            return true;
        }

        public override int GetHashCode()
        {
            int ret = 0;
            for (int i = 0; i < data.Count; i++)
            {
                // Each entry shifts the hash left by 14 bits in total, so with more than two or
                // three entries the earliest ones are shifted out. Equal lists still hash the
                // same.
                ret <<= 7;
                ret += data[i].first;
                ret <<= 7;
                ret += data[i].second;
            }
            return ret;
        }

        public override string ToString()
        {
            string s = "{";
            for (int i = 0; i < data.Count; i++)
            {
                s += data[i].first + "-" + data[i].second;
                if (i + 1 != data.Count)
                    s += ", ";
            }
            return s + " (" + original + ")}";
        }

        /// <summary>
        /// After a sorting constructor, the last entry has the smallest weight and the first the
        /// largest. Example: {3:6,5:3,7:1} becomes {3:7,5:3}. A single entry cannot be reduced, so
        /// the method returns null.
        /// </summary>
        public Pallette Simplify()
        {
            if (data.Count == 1)
                return null;
            Pallette ret = new Pallette();
            ret.originalColor = originalColor;
            ret.original = original;
            ret.data = new List<Pair<int, int>>();
            for (int i = 0; i < data.Count - 1; i++)
                ret.data.Add(new Pair<int, int>(data[i].first, data[i].second));
            ret.data[0].second += data[data.Count - 1].second;
            return ret;
        }

        public Pallette Clone()
        {
            Pallette ret = new Pallette();
            ret.original = original;
            ret.data = new List<Pair<int, int>>();
            for (int i = 0; i < data.Count; i++)
                ret.data.Add(new Pair<int, int>(data[i].first, data[i].second));
            return ret;
        }

        /// <summary>
        /// Layout: original, entry count, then an id and weight pair for each entry. SerializeFrom
        /// reads the same layout.
        /// </summary>
        public void SerializeTo(List<int> list)
        {
            list.Add(original);
            list.Add(data.Count);
            for (int i = 0; i < data.Count; i++)
            {
                list.Add(data[i].first);
                list.Add(data[i].second);
            }
        }

        /// <summary>
        /// Advances pos past 2 + 2×count ints, so consecutive instances can be read from one array.
        /// The stored order is kept and not sorted again.
        /// </summary>
        public static Pallette SerializeFrom(int[] list, ref int pos)
        {
            Pallette ret = new Pallette();
            ret.original = (byte)list[pos++];
            int size = list[pos++];
            ret.data = new List<Pair<int, int>>();
            for (int i = 0; i < size; i++)
            {
                int a = list[pos++];
                int b = list[pos++];
                ret.data.Add(new Pair<int, int>(a, b));
            }
            return ret;
        }
    }
}
