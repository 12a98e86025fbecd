/*
 * Holds a chat blacklist of names, each with the time it was added, kept sorted oldest first. It
 * is loaded from a bracketed "name=seconds" string, or grown with add, which stamps the current
 * local time. contains and del look names up by exact match, and isFull reports reaching the size
 * cap.
 */
using System;
using System.Collections.Generic;


namespace Chat
{
  using Logic;
  
  public class BlackList
  {
    public const int    BLACK_LIST_MAX_SIZE    = 1000;
    private const char  INIT_DATA_ITEMS_DELIMITER  = ',';
    private const char  INIT_DATA_ITEM_DELIMITER   = '=';
    
    public class Item
    {
      public string name;
      public DateTime date;
      private Item(string name, DateTime date)
      {
        this.name = name;
        this.date = date;
      }
      /// <summary>
      /// Returns null for an empty name or a DateTime.MinValue date, so callers skip such entries.
      /// </summary>
      static public Item create(string name, DateTime date)
      {
        Item item = null;
        if (!string.IsNullOrEmpty(name) && date > DateTime.MinValue)
        {
          item = new Item(name, date);
        }
        return item;
      }
      static public int compare (Item x, Item y)
      {
        return x.date.CompareTo(y.date);
      }
    }

    private List<Item> _list;
    
    public BlackList()
    {
    }

    //  [uid1=date1, uid2=date2, ...   uid5=date5] where date is number of seconds from the Epoch
    public void init ( string data )
    {
      // Input of two characters or fewer, such as "[]", leaves the list unchanged. Otherwise the
      // first and last characters are stripped as brackets.
      if (data.Length <= 2)
        return;
      data = data.Substring(1, data.Length-2);
      string[] items = data.Split(INIT_DATA_ITEMS_DELIMITER);
      if (items != null && items.Length > 0)
      {
        _list = new List<Item>(items.Length);
        foreach (string text in items)
        {
          string[] pair = text.Split(INIT_DATA_ITEM_DELIMITER);
          // The seconds are scaled by 1000 before conversion; "a=60" becomes 60000.0.
          double sec = int.Parse(pair[1]) * 1000.0;
          DateTime date = LogicSession.UnixTimeToDateTime(sec);
          // Names are trimmed, so "[a=1, b=2]" yields "a" and "b".
          Item item = Item.create(pair[0].Trim(), date.ToLocalTime());
          if (item != null)
          {
            _list.Add(item);
          }
        }
        _list.Sort(Item.compare);
      }
    }

    public List<Item> getList ()
    {
      return _list;
    }
  
    public bool isFull ()
    {
      return (_list != null && _list.Count >= BLACK_LIST_MAX_SIZE);
    }

    public bool contains (string name)
    {
      bool result = false;
      if (!string.IsNullOrEmpty(name) && _list != null)
      {
        result = (null != _find(name));
      }
      return result;
    }
    
    /// <summary>
    /// Neither the cap nor duplicates are checked, so a name added twice appears twice. The list is
    /// re-sorted so the newest entry sits last.
    /// </summary>
    public void add ( string name )
    {
      if (string.IsNullOrEmpty(name))
        return;
      Item item = Item.create(name, DateTime.Now);
      if (item != null)
      {
        if (_list == null)
          _list = new List<Item>();
        _list.Add(item);
        _list.Sort(Item.compare);
      }
    }
    
    //               uid name // remove first occurrence
    public void del (string name)
    {
      if (string.IsNullOrEmpty(name))
        return;
      if (_list != null)
      {
        Item item = _find(name);
        if (item != null)
        {
          _list.Remove(item);
        }
      }
    }

    private Item _find(string name)
    {
      // Exact, case-sensitive match; returns the earliest-dated entry with that name, or null.
      return _list.Find(i => name == i.name);
    }
  }
}
