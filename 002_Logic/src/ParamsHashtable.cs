/*
 * A dictionary with object keys and values whose Add, Remove, Clear and indexer can optionally
 * take a per-instance lock, and whose indexer returns null for a missing key instead of throwing.
 * Locking stays off until Synchronized gives the table a lock object. After that, each wrapper
 * holds Monitor on that object while it calls the base member; without it, the base is called
 * directly. The members are hidden with new rather than overridden, so calls made through a
 * Dictionary<object,object> reference reach the base members, without the lock.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParamsHashtable : Dictionary<object,object>
{
    
	private object _lockObject;
    public ParamsHashtable() : base() {
	}
	
	//make access to this object thread-safe
	public static ParamsHashtable Synchronized(ParamsHashtable table)
	{
		// Turns locking on for this same instance rather than wrapping it in a new one; a null
		// table is returned as null.
		if (table != null) table._lockObject = new object();
		return(table);
	}

	//overrirde public methods to be thread-safe if needed
	public new void Add(object key, object value)
	{
        // base.Add throws on a duplicate key, unlike the indexer setter, which replaces the value.
        if (this._lockObject != null) {
			object syncRoot = this._lockObject;
			System.Threading.Monitor.Enter( syncRoot );
			try {base.Add(key, value);}
			finally {System.Threading.Monitor.Exit( syncRoot );}
        } else {
		    base.Add(key, value);
        }
	}
	
	
	
	   public object GetParameter(object key) {
        object parameter=null;

        if (this._lockObject != null) {
			object syncRoot = this._lockObject;
			System.Threading.Monitor.Enter( syncRoot );
			// On a miss, TryGetValue leaves parameter null, and that null is returned.
			try {this.TryGetValue(key,out parameter);}
			finally {System.Threading.Monitor.Exit( syncRoot );}
        } else {
		    this.TryGetValue(key,out parameter);
        }

        return parameter;
    }


    public void SetVariable(object key, object value) {
       

        if (this._lockObject != null) {
			object syncRoot = this._lockObject;
			System.Threading.Monitor.Enter( syncRoot );
			try {this._setVariable(key,value);}
			finally {System.Threading.Monitor.Exit( syncRoot );}
        } else {
		    this._setVariable(key,value);
        }
    }
    /// <summary>
    /// Adds or replaces the value; when locking is on, the caller already holds the lock. Writing
    /// through base[key] uses Dictionary's indexer, not the hidden one, which would call
    /// SetVariable again.
    /// </summary>
    private void _setVariable(object key,object value) {
        if (this.ContainsKey(key)) {
            base[key] = value;
        } else {
            base.Add(key, value);
        }
    }

	
	
	
	
	
   public new bool Remove(object key) {
        bool b=false;
        if (this._lockObject != null) {
			object syncRoot = this._lockObject;
			System.Threading.Monitor.Enter( syncRoot );
			try {b=base.Remove(key);}
			finally {System.Threading.Monitor.Exit( syncRoot );}
        } else {
		    b=base.Remove(key);
        }
        return b;
    }
    public new void Clear() {
       if (this._lockObject != null) {
			object syncRoot = this._lockObject;
			System.Threading.Monitor.Enter( syncRoot );
			try {base.Clear();}
			finally {System.Threading.Monitor.Exit( syncRoot );}
        } else {
		    base.Clear();
        }
    }


    //Override the default behavior of accessing a HashTable via key.
    //If a value isn't found, `null` is returned
    new public object this[object key] {
        // A missing key reads as null, and assigning to an existing key replaces its value without
        // throwing.
        get{ return this.GetParameter(key); }
        set { this.SetVariable(key,value); }
    }
}
