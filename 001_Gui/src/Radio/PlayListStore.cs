/*
 * Persists four radio play lists and a version string in PlayerPrefs, using one numbered key per
 * entry starting at 1, with each entry stored as Base64 of its ASCII bytes. save wipes every list
 * first and writes the version last. load fills the caller's lists and returns the stored version
 * only when the coding marker, the version and all four lists are present and decode; otherwise it
 * wipes storage and returns null. _clear also writes the base64 coding marker, so storage wiped
 * here is read back with decoding.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Radio
{
    public class PlayListStore
    {
        /// <summary>
        /// Coding-marker value that makes _get decode entries; any other non-empty marker makes
        /// _get use entries as stored.
        /// </summary>
        private const string CODE_BASE64                    = "base64";
		
        private const string PLAY_LIST_VERSION              = "radio_ver";
        private const string PLAY_LIST_CLUB                 = "radio_club_";
        private const string PLAY_LIST_ROCK                 = "radio_rock_";
        private const string PLAY_LIST_URBAN                = "radio_urban_";
        private const string PLAY_LIST_KARAOKE              = "radio_karaoke_";
        private const string PLAY_LIST_CODE                 = "radio_coding";

        public static readonly PlayListStore instance       = new PlayListStore();

        public PlayListStore()
        {
        }

        /// <summary>
        /// array is indexed by RadioStationType, so it needs an entry at each of the four station
        /// indices, and each of those lists must be non-null. A list saved empty makes the next
        /// load fail, because _get requires at least one entry.
        /// </summary>
        public void    save(string version, List<string>[] array)
        {
            _clear();

            _save(PLAY_LIST_CLUB, array[(int)RadioStationType.CLUB]);
            _save(PLAY_LIST_ROCK, array[(int)RadioStationType.ROCK]);
            _save(PLAY_LIST_URBAN, array[(int)RadioStationType.URBAN]);
            _save(PLAY_LIST_KARAOKE, array[(int)RadioStationType.KARAOKE]);

            PlayerPrefs.SetString(PLAY_LIST_VERSION, version);
        }

        /**
         * return
         *  version - list is valid
         *  null - need update list
         */
        public string    load(List<string>[] array)
        {
            // The caller's lists are appended to, not cleared, and a failure partway through
            // leaves the lists read so far filled.
            string version      = null;

            string code         = PlayerPrefs.GetString(PLAY_LIST_CODE);

            if (String.IsNullOrEmpty(code))
            {
                _clear();
            }
            else
            {
                string storedVersion = PlayerPrefs.GetString(PLAY_LIST_VERSION, null);

                if (String.IsNullOrEmpty(storedVersion))
                {
                    _clear();
                }
                else
                {
                    // The chain stops at the first list that fails, and storage is then wiped.
                    if (!_get(PLAY_LIST_CLUB, array[(int)RadioStationType.CLUB], code))
                    {
                        _clear();
                    }
                    else if (!_get(PLAY_LIST_ROCK, array[(int)RadioStationType.ROCK], code))
                    {
                        _clear();
                    }
                    else if (!_get(PLAY_LIST_URBAN, array[(int)RadioStationType.URBAN], code))
                    {
                        _clear();
                    }
                    else if (!_get(PLAY_LIST_KARAOKE, array[(int)RadioStationType.KARAOKE], code))
                    {
                        _clear();
                    }
                    else
                    {
                        version = storedVersion;
                    }
                }
            }

            return version;
        }

		/// <summary>
		/// Reads keyPref1, keyPref2 and so on until the first missing key, so a gap ends the list.
		/// Example: radio_rock_1 and radio_rock_2 present but radio_rock_3 missing reads two
		/// entries. Empty values are skipped, one bad Base64 value abandons the list, and the final
		/// count includes anything the list already held.
		/// </summary>
		private bool _get(string keyPref, List<string> list, string code)
		{
			int index = 1;
			string key = keyPref + index;

			while(PlayerPrefs.HasKey(key))
			{
				string value = PlayerPrefs.GetString(key);
				
				if(!String.IsNullOrEmpty(value))
				{
                    if (CODE_BASE64.Equals(code))
                    {
                        try
                        {
                            // Text must be ASCII: Encoding.ASCII turns other characters into '?'
                            // when saving, so they do not round-trip.
                            value = System.Text.Encoding.ASCII.GetString(System.Convert.FromBase64String(value));
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }

					list.Add(value);
				}
				
				index++;
				key = keyPref + index;
			}
			
			return list.Count > 0;
		}

		/// <summary>
		/// Writes the coding marker, removes the version, then deletes each list's numbered keys.
		/// </summary>
		private void _clear()
		{
            PlayerPrefs.SetString(PLAY_LIST_CODE, CODE_BASE64);
			PlayerPrefs.DeleteKey(PLAY_LIST_VERSION);

            _clear(PLAY_LIST_CLUB);
            _clear(PLAY_LIST_ROCK);
            _clear(PLAY_LIST_URBAN);
            _clear(PLAY_LIST_KARAOKE);
		}

		/// <summary>
		/// Deletes only the contiguous run of keys from 1, the same run that _get reads.
		/// </summary>
		private void _clear(string keyPref)
		{
            int index = 1;
            string key = keyPref + index;

            while (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);

                index++;
                key = keyPref + index;
            }
		}

	    /// <summary>
	    /// Writes keys from 1 upward and deletes nothing, so save relies on _clear running first to
	    /// remove entries left over from a longer earlier list.
	    /// </summary>
	    private void _save(string keyPref, List<string> list)
	    {
			for(int i = 0; i < list.Count; i++)
			{
				string key = keyPref + (i+1).ToString();
				byte[] encoded = System.Text.Encoding.ASCII.GetBytes(list[i]);
				PlayerPrefs.SetString(key, System.Convert.ToBase64String(encoded));
            }
        }
    }
}
