/*
 * Keeps a registry of named string properties and named string queries, shared through the static
 * Instance and created lazily on first lookup. SetProp stores a value and notifies that property's
 * listeners only when the value changes. GetProp, subscribing and unsubscribing go through the
 * same lazy lookup, so merely reading or subscribing to an unknown name creates its entry. Queries
 * map a name to a function over string parameters, and the constructor registers two built-in
 * queries that list the known property and query names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Logic;
using Common;
using Common.Logger;

partial class DevStateManager
{
    private static Logger logger = Logger.Get(typeof(DevStateManager));
    public  static DevStateManager Instance = new DevStateManager();

    private Dictionary<string, PropInfo> mPropList = new Dictionary<string, PropInfo>();
    private Dictionary<string, QueryInfo> mQueryList = new Dictionary<string, QueryInfo>();
    
    /// <summary>
    /// Returns the entry for name, adding one on first use; a null name makes the Dictionary throw
    /// ArgumentNullException.
    /// </summary>
    private PropInfo GetPropInfo(string name)
    {
        PropInfo info = null;

        if (!mPropList.TryGetValue(name, out info))
        {
            info = new PropInfo(name);
            mPropList.Add(name, info);
        }

        return info;
    }

    public void SetProp(string name, string value)
    {
        PropInfo info = GetPropInfo(name);
       
        // Plain string equality, so setting the same value again notifies nobody; listeners
        // receive the property name and the new value.
        if (info.value != value)
        {
            info.value = value;

            if (info.onChange != null)
                info.onChange(name, value);
        }
    }

    public string GetProp(string name)
    {
        PropInfo info = GetPropInfo(name);

        return info.value;
    }

    public void AddOnPropChangeEvent(string name, Action<string, string> action)
    {
        PropInfo info = GetPropInfo(name);

        // Adding the same action twice subscribes it twice, and it is then called twice per
        // change.
        if (info.onChange == null)
            info.onChange = action;
        else
            info.onChange += action;
    }

    public void RemoveOnPropChangeEvent(string name, Action<string, string> action)
    {
        PropInfo info = GetPropInfo(name);

        // Removes the last matching subscription; removing the only one leaves onChange null, and
        // an action that was never added is ignored.
        if (info.onChange != null)
            info.onChange -= action;
    }

    class PropInfo
    {
        public string value;
        public Action<string, string> onChange;

        public PropInfo(string value)
        {
            this.value = value;
            this.onChange = null;
        }
    }

    private QueryInfo GetQueryInfo(string name)
    {
        QueryInfo info = null;

        if (!mQueryList.TryGetValue(name, out info))
        {
            info = new QueryInfo();
            mQueryList.Add(name, info);
        }

        return info;
    }

    /// <summary>
    /// An unregistered name yields an error text rather than an exception, and the lookup leaves an
    /// empty entry that then appears in querylist.
    /// </summary>
    public string InvokeQuery(string name, string[] sParams)
    {
        QueryInfo info = GetQueryInfo(name);

        string ret;

        if (info.query != null)
        {
            ret = info.query(sParams);
        }
        else
        {
            ret = "Unknow query '" + name + "'";
        }

        return ret;
    }

    /// <summary>
    /// Registering an existing name replaces its function.
    /// </summary>
    public void AddQuery(string name, Func<string[], string> query)
    {
        QueryInfo info = GetQueryInfo(name);

        info.query = query;
    }

    class QueryInfo
    {
        public Func<string[], string> query;
    }
}

partial class DevStateManager
{
    public DevStateManager()
    {
        AddQuery("proplist", (paramList) =>
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // One name per line; paramList is not used.
            foreach(KeyValuePair<string, PropInfo> info in mPropList)
            {
                sb.AppendLine(info.Key);
            }

            return sb.ToString();
        });
        
        AddQuery("querylist", (paramList) =>
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // The list also includes proplist and querylist themselves.
            foreach(KeyValuePair<string, QueryInfo> info in mQueryList)
            {
                sb.AppendLine(info.Key);
            }

            return sb.ToString();
        });
    }
}
