/*
 * Holds a pooled set of named values keyed by string. Create takes an instance from ObjectsPool.
 * PrepareForCollection clears the data and marks the instance collected, and
 * RestoreAfterCollection clears the mark when it is reused.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Logic
{
    public class IDataParams : ObjectsPool<IDataParams>.ICollectable
    {
        private bool mCollected = false;
        private Dictionary<string, object> mData = new Dictionary<string, object>();

        public IDataParams() { }

        public static IDataParams Create
        {
            get
            {
                IDataParams instance = ObjectsPool<IDataParams>.Instance.Allocate();
                return instance;
            }
        }

        public void RestoreAfterCollection() { mCollected = false; }
        public void PrepareForCollection()
        {
            mData.Clear();
            mCollected = true;
        }
        public bool IsCollected { get { return mCollected; } }

        public int Length { get { return mData.Count; } }

        /// <summary>
        /// Returns this so calls can be chained. Dictionary.Add throws if the name is already
        /// present.
        /// </summary>
        public IDataParams Add(string paramName, object paramValue)
        {
            mData.Add(paramName, paramValue);
            return this;
        }
        /// <summary>
        /// Returns null for a missing name, so a missing name and a stored null look the same.
        /// </summary>
        public object Get(string paramName)
        {
            object obj = null;
            if (!mData.TryGetValue(paramName, out obj))
            { }
            return obj;
        }
        public object Get(string paramName, object def)
        {
            object obj = null;
            if (!mData.TryGetValue(paramName, out obj))
            {
                obj = def;
            }
            return obj;
        }
        public bool TryGet(string paramName, out object val)
        {
            val = null;
            return mData.TryGetValue(paramName, out val);
        }
        /// <summary>
        /// Treats a missing name, null, or zero bool, int, float or double as false. Any other
        /// value type also gives false, even when it is non-zero.
        /// </summary>
        public bool If(string paramName)
        {
            object obj = null;
            if (!mData.TryGetValue(paramName, out obj))
                return false;
            if (obj == null)
                return false;
            if (obj is bool)
                return (bool)obj;
            if (obj is int)
                return ((int)obj) == 0 ? false : true;
            if (obj is float)
                return ((float)obj) == 0.0f ? false : true;
            if (obj is double)
                return ((double)obj) == 0.0d ? false : true;
            return false;
        }

        [Conditional("CHECK_FOR_USAGE")]
        private void Check() { }
    }
}
