/*
 * Holds one list of playlist strings per HeroStyle, indexed by the enum's integer value, in a
 * single instance created by the static constructor. init first deletes obsolete PlayerPrefs keys,
 * then unpacks a zip archive into a fresh array. It swaps that array in only when the Club,
 * Karaoke, Rock and Urban lists are all non-empty; otherwise the previous lists stay. getStations
 * reads whatever array is current, which before a successful init holds empty lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Ionic.Zip;
using Logic;
using UnityEngine;
using System.Linq;
 
namespace Radio
{
    public class StationCache
    {
 
        private static StationCache _instance;
        private List<string>[] _cache;
        private bool _isInit;
 
        private StationCache()
        {
            _cache = _createArray();
        }
        static StationCache()
        {
            _instance = new StationCache();
        }
 
        public static StationCache instance
        {
            get
            {
                return _instance;
            }
        }
 
        public List<string> getStations(HeroStyle style)
        {
            if (!_isInit)
            {
                Log.e("Station cache not inited");
            }
            // Logs but still returns the current list, which is empty before a successful init;
            // indexing by (int)style requires the enum values to run from 0 to the number of
            // values minus one.
            return _cache[(int)style];
        }
 
        public void init(byte[] data)
        {
            // Obsolete keys are cleared even when data turns out empty or invalid.
            _clearObsoleteData();
            if (data == null || data.Length == 0)
            {
                Log.e("Radio playlist is empty.");
                return;
            }
            Predicate<List<string>> notEmpty = (list) =>
            {
                return list != null && list.Count > 0;
            };
 
            List<string>[] unpacked = _unpack(data);
            // A failed unpack or any empty style list leaves _cache and _isInit unchanged, so an
            // earlier successful load survives a later bad one.
            if (unpacked != null && notEmpty(unpacked[(int)HeroStyle.Club]) && notEmpty(unpacked[(int)HeroStyle.Karaoke]) && notEmpty(unpacked[(int)HeroStyle.Rock]) && notEmpty(unpacked[(int)HeroStyle.Urban]))
            {
                _cache = unpacked;
                _isInit = true;
            }
        }
 
        private List<string>[] _createArray()
        {
            // One slot per enum value, each with its own empty list, so callers never receive null
            // for a valid style.
            int length = Enum.GetValues(typeof(HeroStyle)).Length;
            List<string>[] result = new List<string>[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = new List<string>();
            }
            return result;
        }
 
        private List<string>[] _unpack(byte[] data)
        {
            string CLUB = HeroStyle.Club.ToString();
            string ROCK = HeroStyle.Rock.ToString();
            string URBAN = HeroStyle.Urban.ToString();
            string KARAOKE = HeroStyle.Karaoke.ToString();
            // Maps an entry name to a style list by case-insensitive prefix under the invariant
            // culture, checked in the order Club, Rock, Urban, Karaoke. An entry named "rock_1"
            // goes to Rock, and a name that matches no style returns null and is skipped.
            Func<string, List<string>[], List<string>> selector = (fileName, array) =>
                {
                    if (fileName.StartsWith(CLUB, true, CultureInfo.InvariantCulture))
                    {
                        return array[(int)HeroStyle.Club];
                    }
                    else if (fileName.StartsWith(ROCK, true, CultureInfo.InvariantCulture))
                    {
                        return array[(int)HeroStyle.Rock];
                    }
                    else if (fileName.StartsWith(URBAN, true, CultureInfo.InvariantCulture))
                    {
                        return array[(int) HeroStyle.Urban];
                    }
                    else if (fileName.StartsWith(KARAOKE, true, CultureInfo.InvariantCulture))
                    {
                        return array[(int) HeroStyle.Karaoke];
                    }
                    return null;
                };
 
            List<string>[] array = _createArray();
 
            try
            {
                using (var zipStream = new MemoryStream(data))
                using (var zipfile = ZipFile.Read(zipStream))
                {
                    foreach (ZipEntry file in zipfile)
                    {
                        if (file.IsDirectory) {
                            continue;
                        }
                        List<string> list = selector(file.FileName, array);
                        if (list == null) {
                            continue;
                        }
                        using (MemoryStream stream = new MemoryStream())
                        { 
                            file.Extract(stream);
                            stream.Position = 0;
                            // The whole entry becomes one string, decoded as ASCII; empty entries
                            // are skipped, and strings are added in archive order.
                            string url = System.Text.Encoding.ASCII.GetString(stream.ToArray());
                            if (string.IsNullOrEmpty(url))
                            {
                                continue;
                            }
                            list.Add(url);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.e("Can't extract 'radio play list'{0}{1}", Environment.NewLine, e);
                // Any read or extract error discards everything gathered so far, and init then
                // keeps the old cache.
                array = null;
            }
 
            return array;
        }
 
        private void _clearObsoleteData()
        {
            PlayerPrefs.DeleteKey("OLD_CLIENT_CONFIG");
            PlayerPrefs.DeleteKey("OLD_SHARED_CONFIG");
            PlayerPrefs.DeleteKey("radio_coding");
            PlayerPrefs.DeleteKey("radio_ver");
            _clear("radio_club_");
            _clear("radio_rock_");
            _clear("radio_urban_");
            _clear("radio_karaoke_");
        }
 
        /// <summary>
        /// Deletes keyPref followed by 1, 2 and so on, stopping at the first missing number. With
        /// radio_rock_1, radio_rock_2 and radio_rock_4 stored, 1 and 2 are deleted and 4 remains.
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
    }
}
