/*
 * Keeps a saved, rolling list of message ids the player has already complained about, so a caller
 * can check contains before sending a duplicate complaint. The ids are held twice, as a List and
 * as a semicolon-joined string that mirrors it, and that string is written to PlayerPrefs together
 * with the time of the last complaint. The constructor loads the stored list, and wipes it if it
 * is missing, unreadable or more than 24 hours old. add clears the list once 24 hours have passed
 * since the previous add, and it trims the list to the 25 newest ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

namespace Chat
{
    /// <summary>
    /// Class which implements storage for the sended complains's id
    /// and provides it for the futher compare to remove duplicates 
    /// </summary>
    public class ComplainMessageCache
    {
        // PlayerPrefs keys
        private const string COMPLAIN_LIST = "complain_list";
        private const string LAST_COMPLAIN = "last_complain";
        private const int MAX_COMPLAIN_LIST_SIZE = 25;
        private const int COMPLAIN_RESET_TIMEOUT = 24; // hours

        private const Char DELIMITER = ';';

        private List<int> _cache = new List<int>();
        /// <summary>
        /// Mirrors _cache in the same order with ids joined by DELIMITER, so the oldest id is
        /// always the text before the first delimiter.
        /// </summary>
        private string _cacheStr = String.Empty;

        /// <summary>
        /// Starts at the current time, so a fresh cache is not cleared on its first add; _init
        /// replaces it only when a valid stored list is loaded.
        /// </summary>
        private DateTime _lastComplainTime = DateTime.UtcNow;

        public ComplainMessageCache()
        {
            _init();
        }

        public bool contains(int messageId)
        {
            return _cache.Contains(messageId);
        }

        public void add(int messageId)
        {
            if (_cache.Contains(messageId))
                return;

            // The window runs from the previous add, not from the oldest id: complaints 23 hours
            // apart keep the list alive indefinitely.
            if (DateTime.UtcNow >= _lastComplainTime.AddHours(COMPLAIN_RESET_TIMEOUT))
            {
                _cache.Clear();
                _cacheStr = String.Empty;
            }

            _lastComplainTime = DateTime.UtcNow;

            // Count is checked before Add, so only non-first ids get a leading delimiter.
            if (_cache.Count > 0)
                _cacheStr += DELIMITER;
            _cacheStr += messageId.ToString();

            _cache.Add(messageId);

            // check is id overflow max amount of stored id
            while (_cache.Count > MAX_COMPLAIN_LIST_SIZE)
            {
                // remove it
                int next = _cacheStr.IndexOf(DELIMITER);
                // Cutting through the first delimiter drops the oldest id from the string in step
                // with RemoveAt(0), e.g. "1;2;…;26" becomes "2;…;26".
                _cacheStr = _cacheStr.Substring(next + 1);

                _cache.RemoveAt(0);
            }

            PlayerPrefs.SetString(COMPLAIN_LIST, _cacheStr);
            // Stored as the text of DateTime.ToBinary so _init can read it back with
            // Int64.TryParse and DateTime.FromBinary.
            PlayerPrefs.SetString(LAST_COMPLAIN, _lastComplainTime.ToBinary().ToString());

            PlayerPrefs.Save();
        }


        // -------------------
        // Private methods
        // -------------------
        private void _init()
        {
            // Every failed check calls _reset, which blanks the stored list and stamps the current
            // time, leaving the in-memory cache empty.
            if (!PlayerPrefs.HasKey(COMPLAIN_LIST) || !PlayerPrefs.HasKey(LAST_COMPLAIN))
            {
                _reset();
                return;
            }

            // first check when we last complained
            string last = PlayerPrefs.GetString(LAST_COMPLAIN);
            if (String.IsNullOrEmpty(last))
            {
                _reset();
                return;
            }

            long value;
            if (!Int64.TryParse(last, out value))
            {
                _reset();
                return;
            }

            if (DateTime.UtcNow >= DateTime.FromBinary(value).AddHours(COMPLAIN_RESET_TIMEOUT))
            {
                _reset();
                return;
            }

            string complains = PlayerPrefs.GetString(COMPLAIN_LIST);
            if (String.IsNullOrEmpty(complains))
            {
                _reset();
                return;
            }

            string[] complainlList = complains.Split(DELIMITER);
            if (complainlList == null || complainlList.Length == 0)
            {
                _reset();
                return;
            }

            int startId = 0;
            // Keeps only the newest entries: with 30 stored ids, reading starts at index 5.
            if (complainlList.Length > MAX_COMPLAIN_LIST_SIZE)
                startId = complainlList.Length - MAX_COMPLAIN_LIST_SIZE;

            StringBuilder stBuilder = new StringBuilder();
            for (int i = startId; i < complainlList.Length; i++)
            {
                int messageId;
                // Entries that are not integers are skipped, and the string is rebuilt from the
                // valid ones only.
                if (Int32.TryParse(complainlList[i], out messageId))
                {
                    if (_cache.Count > 0)
                        stBuilder.Append(DELIMITER);
                    stBuilder.Append(complainlList[i]);

                    _cache.Add(messageId);
                }
            }

            if (_cache.Count == 0)
            {
                _reset();
                return;
            }

            _lastComplainTime = DateTime.FromBinary(value);
            _cacheStr = stBuilder.ToString();

            // Writes back the cleaned list; the stored last-complaint time is left as it was.
            PlayerPrefs.SetString(COMPLAIN_LIST, _cacheStr);
            PlayerPrefs.Save();
        }

        private void _reset()
        {
            PlayerPrefs.SetString(COMPLAIN_LIST, String.Empty);
            PlayerPrefs.SetString(LAST_COMPLAIN, DateTime.UtcNow.ToBinary().ToString());

            PlayerPrefs.Save();
        }
    }
}
