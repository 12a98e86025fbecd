/*
 * Keeps debug counters and reference-count histories. Statistics holds named integer counters in
 * three dictionaries, one per ClearFlag bucket, and guards every access by locking the shared
 * array. Its mutators carry Conditional("DBG_STUFF"), so calls to them are dropped unless that
 * symbol is defined. RefCounter records each construct, add-ref and release with a stack trace,
 * and logs the first twenty records through Log.w when a count goes out of range or the object is
 * finalized with a nonzero count.
 */
using System.Diagnostics;
using System;
using System.Collections.Generic;
using System.Threading;



namespace DBG
{    
    [ThreadSafe]
    public static class Statistics
    {
        public enum ClearFlag
        {
            NEVER = 0,
            PER_FRAME,
            PER_SECOND,
            COUNT
        }

        // [Thread safe]
        private static Dictionary<string, int>[] vTable;

        static Statistics()
        {
            // One dictionary per bucket, indexed by the enum value; COUNT is the array size, not a
            // bucket.
            vTable = new Dictionary<string, int>[(int)ClearFlag.COUNT];
         
            for (int i=0; i<(int)ClearFlag.COUNT; ++i)
            {
                vTable[i] = new Dictionary<string, int>();
            }

         }
        
        /// <summary>
        /// Resets every value in the bucket to zero but keeps the keys, so they still appear with
        /// value zero.
        /// </summary>
        [Conditional("DBG_STUFF")]  
        [ThreadSafe]        
        public static void Clear(ClearFlag cFlag)
        {
            lock (vTable)
            {
                int nDstTable = (int)cFlag;
                int n = vTable[nDstTable].Count;
         
                // The keys are copied first so the writes below happen outside the dictionary's
                // enumeration.
                string[] keys = new string[n];
                int ixKey = 0;
                foreach (var pair in vTable[nDstTable])
                {
                    keys[ixKey++] = pair.Key;
                }
         
                for (ixKey=0; ixKey<n; ++ixKey)
                {
                    vTable[nDstTable][keys[ixKey]] = 0;
                }
            }
        }

        [Conditional("DBG_STUFF")]
        [ThreadSafe]
        public static void Inc(string sValueName, ClearFlag cFlag)
        {
            lock (vTable)
            {
                if (vTable[(int)cFlag].ContainsKey(sValueName))
                {
                    vTable[(int)cFlag][sValueName] = vTable[(int)cFlag][sValueName] + 1;
                }
                else
                {
                    vTable[(int)cFlag].Add(sValueName, 1);
                }
            }
        }

        [Conditional("DBG_STUFF")]
        [ThreadSafe]
        public static void Dec(string sValueName, ClearFlag cFlag)
        {
            lock (vTable)
            {
                if (vTable[(int)cFlag].ContainsKey(sValueName))
                {
                    vTable[(int)cFlag][sValueName] = vTable[(int)cFlag][sValueName] - 1;
                }
                else
                {
                    vTable[(int)cFlag].Add(sValueName, -1);
                }
            }
        }

        [Conditional("DBG_STUFF")]
        [ThreadSafe]
        public static void Change(string sValueName, int nChange, ClearFlag cFlag)
        {
            lock (vTable)
            {
                if (vTable[(int)cFlag].ContainsKey(sValueName))
                {
                    vTable[(int)cFlag][sValueName] = vTable[(int)cFlag][sValueName] + nChange;
                }
                else
                {
                    vTable[(int)cFlag].Add(sValueName, nChange);
                }
            }
        }

        [Conditional("DBG_STUFF")]
        [ThreadSafe]
        public static void Set(string sValueName, int nValue, ClearFlag cFlag)
        {
            lock (vTable)
            {
                if (vTable[(int)cFlag].ContainsKey(sValueName))
                {
                    vTable[(int)cFlag][sValueName] = nValue;
                }
                else
                {
                    vTable[(int)cFlag].Add(sValueName, nValue);
                }
            }
        }

        [ThreadSafe]
        public static string DumpStatistics()
        {
            string sRes;
            // One lock around all three dumps so the combined text is taken under a single hold of
            // the lock.
            lock (vTable)
            {
                sRes = "Global:\n" + DumpStatistics(ClearFlag.NEVER) + "\n" +
                        "Per second:\n" + DumpStatistics(ClearFlag.PER_SECOND) + "\n" +
                        "Per frame:\n" + DumpStatistics(ClearFlag.PER_FRAME);
            }
            return sRes;
        }

        [ThreadSafe]
        public static string DumpStatistics(ClearFlag cFlag)
        {
            return string.Empty;
        }

    }

    public class RefCounter
    {

        public RefCounter()
        {
            // GetFrame(1) is the method that called this constructor, and its declaring type is
            // kept as the allocation owner for the finalizer message.
            mFirstAllocStack = new StackTrace();
            firstAllocType = mFirstAllocStack.GetFrame(1).GetMethod().DeclaringType;
            mPoints.Add("Construct []\n"+new StackTrace());
        }

        public void IncRefCount(int afterIncRefCount)
        {
            lock (mLocker)
            {
                mPoints.Add("AddRef ["+afterIncRefCount+"]\n" + new StackTrace());
                // The caller passes the count after incrementing, so a value of 1 or less means
                // the count was at zero or below beforehand.
                if (afterIncRefCount <= 1)
                {
                    DumpLogs(20);
                }

                mRefCount = afterIncRefCount;
            }
        }

        public void DecRefCount(int afterDecRefCount)
        {
            lock (mLocker)
            {
                mPoints.Add("Release ["+afterDecRefCount+"]\n" + new StackTrace());
                // Only a negative count after a release triggers a dump; reaching zero is normal.
                if (afterDecRefCount < 0)
                {
                    DumpLogs(20);
                }
 
                mRefCount = afterDecRefCount;
            }
        }

        public void Revive()
        {
            lock (mLocker)
            {
                // Forces the count back to 1 regardless of its previous value.
                mRefCount = 1;
                mPoints.Add("AddRef* ["+(mRefCount + 1)+"]\n" + new StackTrace());
            }
        }
	
        /// <summary>
        /// Runs on the finalizer thread; a count left at anything other than zero is logged with
        /// the recorded history.
        /// </summary>
        ~RefCounter()
        {
            if (mRefCount != 0)
            {
                lock (mLocker)
                {				
                    Log.e("Ref count in DESTRUCTOR ["+firstAllocType+": '"+ToString()+"']  = " + mRefCount);
                    DumpLogs(20);
                }
            }
        }

        void DumpLogs(int maxCount)
        {
            // Writes only the oldest maxCount entries, so with 30 records and maxCount 20, the
            // last ten are not shown.
            int count = Math.Min(mPoints.Count, maxCount);
            for (int i = 0; i < count; ++i)
            {
                Log.w(mPoints[i]);
            }
        }
 
        string DumpStrLogs(int maxCount)
        {

            string result = string.Empty;

            int count = Math.Min(mPoints.Count, maxCount);
            for (int i = 0; i < count; ++i)
            {
                // Each entry is prefixed with a newline, so two entries give "\nA\nB".
                result += "\n" + mPoints[i];
            }
 
            return result;
        }

        StackTrace mFirstAllocStack;
        Type firstAllocType;
	
        List<string> mPoints = new List<string>();
        int mRefCount = 1;
        /// <summary>
        /// Static, so every RefCounter instance serializes on the same lock.
        /// </summary>
        static object mLocker = new object();
    }

}
