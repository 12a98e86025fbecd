/*
 * Keeps data objects by positive integer id in a dictionary, with a doubly linked list ordering
 * them from most to least recently used. Reads through Get and inserts through add or parse put a
 * record at the head. When enough time has passed, refreshTimer trims records from the tail until
 * the count fits maxSize. Each record stores the Unity time it was created or last reparsed, which
 * getTime and isExpired read.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;

namespace GameUtils
{
  public class Cache: RegisteredObject
	{
		public const float DEFAULT_TIMEOUT = 60f;

		/// <summary>
		/// Node of the recency list: next points toward less recently used records, prev toward
		/// more recent ones.
		/// </summary>
		private class Record : RegisteredObject
		{
			public AbstractData data;
			public float creationTime;
			
			public Record next;
			public Record prev;

			public Record(AbstractData data)
			{
				this.data = data;
				this.creationTime = Time.time;
			}

			internal void clear()
			{
				if (data != null)
					data.clearHandlers();

				data = null;
				next = null;
				prev = null;
			}
		}

		int maxSize;
		float refreshTimeout;
		/// <summary>
		/// Zero means no trim has run yet, so the next refreshTimer call trims at once.
		/// </summary>
		float lastRefreshTime;
		/// <summary>
		/// Zero turns expiry off: isExpired then reports false for every stored id.
		/// </summary>
		float expiredTimeout;
		Record first;
		Record last;
		private Dictionary<int, Record> cache = new Dictionary<int, Record>();

		public Cache(int maxSize)
		{
			this.maxSize = maxSize;
			this.refreshTimeout = DEFAULT_TIMEOUT;
		}

    public void setExpiredTimeout(float time)
    {
      this.expiredTimeout = time;
    }

    public void setRefreshTimeout(float time)
    {
      this.refreshTimeout = time;
    }

		public int lenght
		{
			get
			{
				return cache.Count;
			}
		}

		public AbstractData Get(int id)
		{
			Record r = null;
			if (cache.TryGetValue(id, out r) && r != null)
			{
				moveFirst(r);
				return r.data;
			}
			return null;
    }

    public float getTime(int id)
    {
      Record r = null;
      cache.TryGetValue(id, out r);
      return r != null ? r.creationTime : 0.0f;
    }

    public bool isExpired(int id)
    {
      Record r = null;
      cache.TryGetValue(id, out r);

      float currentTime = Time.time;

      // Missing ids count as expired. Example: expiredTimeout 30 and a record created at 100 give
      // true at time 130 and false at 129.9.
      return r != null ? expiredTimeout != 0.0f ? currentTime - r.creationTime >= expiredTimeout : false : true;
    }
    
    public bool contains(int id)
		{
			Record r = null;
			return cache.TryGetValue(id, out r) && r != null;
		}

		public AbstractData add(int id, AbstractData data)
		{
			if (data == null)
				return null;
			Record record = null;
			cache.TryGetValue(id, out record);
			AbstractData oldData = record != null ? record.data : null;
			// An existing id keeps its record, and its old data is returned instead of the new
			// one. Ids of zero or below are never stored.
			if (id > 0 && record == null)
			{
				record = new Record(data);
				cache[id] = record;
				putFirst(record);
				return data;
			}
			return oldData;
		}

		public AbstractData remove(int id)
		{
			Record record = null;
			if (id > 0)
			{
				cache.TryGetValue(id, out record);
				if (record != null)
				{
					removeRec(record);
					cache.Remove(id);
				}
			}
			return record != null ? record.data : null;
	  }

		#region API для реализации дополнительной функциональности кэша
		private void putFirst(Record rec)
		{
			if (rec == null)
				return;
			if (first == null || last == null)
			{
				first = rec;
				last = rec;
				return;
			}
			first.prev = rec;
			rec.next = first;
			first = rec;
		}

		private void putLast(Record rec)
		{
			if (rec == null)
				return;
			if (first == null || last == null)
			{
				first = rec;
				last = rec;
				return;
			}
			last.next = rec;
			rec.prev = last;
			last = rec;
		}

		private void removeRec(Record rec)
		{
			if (rec == null)
				return;
			if (first == rec)
				first = rec.next;
			if (last == rec)
				last = rec.prev;
			if (rec.prev != null)
				rec.prev.next = rec.next;
			if (rec.next != null)
				rec.next.prev = rec.prev;
			rec.prev = null;
			rec.next = null;
		}

		private void moveFirst(Record rec)
		{
			if (rec == null || rec == first)
				return;
			removeRec(rec);
			putFirst(rec);
		}

		public void refreshTimer(float time)
		{
			// Example: refreshTimeout 60 and last trim at 10; a call at 70 does nothing, while one
			// at 70.5 trims and moves the mark to 70.5.
			if (lastRefreshTime == 0 || time > lastRefreshTime + refreshTimeout)
			{
				lastRefreshTime = time;
				checkMaxSize();
			}

		}

		private void checkMaxSize()
		{
			// Evicts from the tail by the id the data reports, so that id has to match its key.
			// For example, maxSize 100 with 103 entries drops the three least recently used.
			if (maxSize > 0 && lenght > maxSize)
				for (Record r = last; lenght > maxSize && r != null; r = last)
					remove(r.data.getId());
		}
		#endregion

		public T parse<T>(AbstractData obj, int id, bool notify, bool ignoreTargetInlines, bool warningUnknown = false) where T: AbstractData, new()
		{
			if (id <= 0)
				return null;
			Record record = null;
			cache.TryGetValue(id, out record);

			// A stored record whose data is not a T is treated as absent; add then keeps that
			// record, so the new T is returned without being cached.
			T newData = record != null ? record.data as T : null;
			if (newData == null)
			{
				newData = new T();
				// A first parse passes false for notify; only updates of a cached object honour it
				// and restart its age.
				newData.parse(obj, false, ignoreTargetInlines, warningUnknown);

				add(id, newData);
			}
			else
			{
				newData.parse(obj, notify, ignoreTargetInlines, warningUnknown);
				record.creationTime = Time.time;
			}

			return newData;
		}

		internal void clear()
		{
			if (cache == null)
				return;

			foreach (var pair in cache)
				pair.Value.clear();

			first = null;
			last = null;
			cache.Clear();
		}
	}
}
