/*
 * Serves downloaded external resources from the local cache, looking them up by id in a
 * ResourceList. The manager starts locked, and every getter fails until setResourcesList supplies
 * a list and unlocks it. ResourceDownloader's constructor calls GameCore.ExtResources.setLock, and
 * its final task passes the finished list to GameCore.ExtResources.setResourcesList. setLock also
 * increments generation, so a value read before a re-lock differs from one read after it. Textures
 * are decoded on first request and cached on their ResourceList.Texture entry until ReleaseTexture
 * unloads them, while text and binary resources are read from disk on every call.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace ExtResources
{

	public class Manager
    {
        /// <summary>
        /// Counts setLock calls and is never reset, so it only grows while this instance lives.
        /// </summary>
        private int _generation = 0;
        /// <summary>
        /// Starts true, so any lookup made before the first setResourcesList logs "locked" and
        /// fails.
        /// </summary>
        private bool _lock = true;
        /// <summary>
        /// Null until setResourcesList; every read of it sits behind the _lock check.
        /// </summary>
        private ResourceList _resList;

        public Manager()
        {
        }

        #region Texture getter

        /// <summary>
        /// Returns false when locked, for an empty id, for an unknown id or for a non-texture
        /// entry; it neither checks that the file exists nor loads anything.
        /// </summary>
        public bool hasTexture(string resId)
        {
            if (!_lock && !String.IsNullOrEmpty(resId))
            {
                ResourceList.Entry res = _resList.getRes(resId);
                if (res != null && res.isTexture)
                {
                    return true;
                }
            }
            return false;
        }

        //!!!Временно - через public, для загрузки версии локализованных атласов текстур
        public Texture2D getTexture(string resId, bool quiet)
        {
            // Checks run in a fixed order: lock, empty id, known id, file on disk, then texture
            // type. The first one that fails logs (unless quiet) and leaves null as the result. On
            // success the decoded texture is cached on the entry, so later calls return the same
            // Texture2D object without reading the file again.
            Texture2D outValue = null;

            if (_lock)
            {
                if (!quiet)
                {
                    Log.e("External resources manager locked.");
                }
            }
            else
            {
                if (String.IsNullOrEmpty(resId))
                {
                    if (!quiet)
                    {
                        Log.e("External resources manager: Empty resource id for texture.");
                    }
                }
                else
                {
                    ResourceList.Entry res = _resList.getRes(resId);
                    if (res == null)
                    {
                        if (!quiet)
                        {
                            Log.e("External resources manager: Texture with resource id: {0}, not found.", resId);
                        }
                    }
                    else
                    {
                        if (!File.Exists(res.resLocalPath))
                        {
                            if (!quiet)
                            {
                                Log.e("External resources manager: Texture file for resource not found, resId: {0}, local path: {1}", resId, res.resLocalPath);
                            }
                        }
                        else
                        {
                            if (!res.isTexture)
                            {
                                if (!quiet)
                                {
                                    Log.e("External resources manager: Requested resource should be texture, resId: {0}", resId);
                                }
                            }
                            else
                            {
                                // In the shown code only the ResourceList.Texture constructor sets
                                // isTexture, so an entry that passed the check above is a Texture
                                // instance.
                                ResourceList.Texture texRes = res as ResourceList.Texture;
                                // Decoding happens only while nothing is cached; after
                                // ReleaseTexture clears the cache, the next call decodes the file
                                // again.
                                if (null == texRes.getTexture())
                                {
                                    byte[] binResFile;
                                    if (!loadBinaryFile(texRes.resLocalPath, out binResFile))
                                    {
                                        if (!quiet)
                                        {
                                            Log.e("External resources manager: Error loading texture file, resId: {0}, local path: {1}", resId, texRes.resLocalPath);
                                        }
                                    }
                                    else
                                    {
                                        // The 2x2 size is only a starting value, because LoadImage
                                        // resizes the texture to the dimensions of the decoded
                                        // image.
                                        Texture2D newTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false, false);
                                        // On a decode failure nothing is cached, so the next call
                                        // reads and decodes the file again.
                                        if (!newTexture.LoadImage(binResFile))
                                        {
                                            if (!quiet)
                                            {
                                                Log.e("External resources manager: Data for 'texture {0}' is invalid", texRes.resLocalPath);
                                            }
                                        }
                                        else
                                        {
                                            texRes.setTexture(newTexture);
                                        }
                                    }
                                }
                                // Returns null here when the load or the decode failed, because
                                // getTexture still has nothing cached.
                                outValue = texRes.getTexture();
                            }
                        }
                    }
                }
            }
            return outValue;
        }

        /// <summary>
        /// Calls Unload on whatever entry the id names without checking isTexture. For a Texture
        /// entry this destroys the cached Texture2D, so any reference a caller still holds points
        /// to a destroyed object. For a plain Entry it does nothing.
        /// </summary>
        public void ReleaseTexture(string resId, bool quiet)
        {
            if (_lock)
            {
                if (!quiet)
                {
                    Log.e("External resources manager locked.");
                }
            }
            else
            {
                if (String.IsNullOrEmpty(resId))
                {
                    if (!quiet)
                    {
                        Log.e("External resources manager: Empty resource id for texture.");
                    }
                }
                else
                {
                    ResourceList.Entry res = _resList.getRes(resId);
                    if (res == null)
                    {
                        if (!quiet)
                        {
                            Log.e("External resources manager: Texture with resource id: {0}, not found.", resId);
                        }
                    }
                    else
                    {
                        res.Unload();
                    }
                }
            }
        }

        #endregion

        #region Text getter

        /// <summary>
        /// Returns false with outData null in every case where getBinaryResource fails.
        /// Encoding.UTF8.GetString keeps a leading byte-order mark as U+FEFF at the start of the
        /// string.
        /// </summary>
        public bool getTextResource(string resId, out string outData)
        {
            bool outValue = false;
            outData = null;

            byte[] arrayText;
            if (getBinaryResource(resId, out arrayText))
            {
                outData = Encoding.UTF8.GetString(arrayText);
                outValue = true;
            }

            return outValue;
        }

        /// <summary>
        /// Follows the same checks as getTexture but has no quiet flag, so every failure is logged,
        /// and it returns false with outData null.
        /// </summary>
        public bool getBinaryResource(string resId, out byte[] outData)
        {
            bool outValue = false;
            outData = null;

            if (_lock)
            {
                Log.e("External resources manager locked.");
            }
            else
            {
                if (String.IsNullOrEmpty(resId))
                {
                    Log.e("External resources manager: Empty resource id.");
                }
                else
                {
                    ResourceList.Entry entry = _resList.getRes(resId);
                    if (entry == null)
                    {
                        Log.e("External resources manager: Resource id: {0}, not found.", resId);
                    }
                    else
                    {
                        // This existence check gives a resource-specific error message;
                        // loadBinaryFile checks the path again on its own.
                        if (!File.Exists(entry.resLocalPath))
                        {
                            Log.e("External resources manager: File for resource not found, resId: {0}, local path: {1}", resId, entry.resLocalPath);
                        }
                        else
                        {
                            outValue = loadBinaryFile(entry.resLocalPath, out outData);
                        }
                    }
                }
            }

            return outValue;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Static, so it can be used without a manager instance. It returns false with null data
        /// for an empty or missing path. Otherwise it sizes the array from the file length and
        /// reads the file in one Read call. Exceptions from opening the file are not caught here.
        /// </summary>
        public static bool loadBinaryFile(string path, out byte[] outData)
        {
            outData = null;
            bool result = false;
            if (!String.IsNullOrEmpty(path) && File.Exists(path))
            {
                using (FileStream file = File.OpenRead(path))
                {
                    outData = new byte[file.Length];
                    file.Read(outData, 0, outData.Length);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Lists every .txt file, recursively, under extres/&lt;compact locale&gt; in the temporary
        /// cache. CompareResourcesTask stores localized resources in that folder after stripping
        /// the localization/ prefix. It returns null rather than an empty queue when the folder is
        /// missing or empty, and it works even while the manager is locked.
        /// </summary>
        public Queue<string> getLocalizationsFileName()
        {
            Queue<string> outValue = null;
            string to = Path.Combine(Application.temporaryCachePath, "extres");
            to = Path.Combine(to, GameCore.getLocaleCompact());
            if (Directory.Exists(to))
            {
                string[] xmlFilesName = Directory.GetFiles(to, "*.txt", SearchOption.AllDirectories);
                if (xmlFilesName != null && xmlFilesName.Length > 0)
                {
                    outValue = new Queue<string>(xmlFilesName);
                }
            }
            return outValue;
        }

        #endregion

        #region Management API

        /// <summary>
        /// Also increments generation, which lets code compare generations to detect that the list
        /// was replaced.
        /// </summary>
        public void setLock()
        {
            _generation += 1;
            _lock = true;
        }

        /// <summary>
        /// Unlocks without checking the list, and leaves generation unchanged.
        /// </summary>
        public void setResourcesList(ResourceList list)
        {
            _resList = list;
            _lock = false;
        }

        #endregion

        public int generation
        {
            get
            {
                return _generation;
            }
        }

    }

}
