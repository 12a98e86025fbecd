/*
 * Loads animation data in parallel: doWork splits the AnimationsXML text assets into three
 * transformation files and a set of database blobs, spreads the blobs over one background thread
 * per processor core, and meanwhile loads transformations and images on the calling thread. Each
 * worker decrements workingThreads when it ends, and update, polling that counter, prepares the
 * database and removes the task once it reaches zero.
 */
using Animations;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Logic
{
    public class LoadAnimationsTask : ResourceProcessingTask
    {
        /// <summary>
        /// -1 means no workers are pending, so update does nothing before doWork starts threads or
        /// after it has finished.
        /// </summary>
        int workingThreads = -1;

        public LoadAnimationsTask()
            : base(null)
        {
        }

        public override bool doWork()
        {
            Resource<TextAsset>[] resources = Resource.GetAll<TextAsset>("AnimationsXML");

            if (resources != null)
            {
                try
                {
                    TextAsset[] transformations = new TextAsset[3];

                    List<byte[]> dbBytes = new List<byte[]>();

                    for (int i = 0; i < resources.Length; i++)
                    {
                        TextAsset ta = resources[i].Value();
                        if (ta.name.Contains("transformations"))
                        {
                            // The slot comes from the last character of the asset name read as a
                            // digit, so a name ending in '1' fills transformations[1].
                            transformations[ta.name[ta.name.Length - 1] - '0'] = ta;
                        }
                        else
                        {
                            dbBytes.Add(ta.bytes);
                        }
                    }

                    // Sorted by descending byte length so the greedy split below places the
                    // biggest blobs first.
                    dbBytes.Sort((l, r) => -l.Length.CompareTo(r.Length));

                    var loadProgressCap = 1.0f - GameCore.Instance.getTotalProgress();
                    // One progress step per blob plus two for transformations and images, sharing
                    // whatever progress remains.
                    GameCore.Instance.setStageProgressLimit(dbBytes.Count + 2, loadProgressCap);

                    var cores = processorCount();
                    workingThreads = cores;

                    var tasks = new List<byte[]>[cores];
                    var taskLen = new int[cores];

                    for(int i = 0; i < cores; ++i)
                    {
                        tasks[i] = new List<byte[]>();
                        taskLen[i] = 0;
                    }

                    // Each blob goes to the thread with the smallest byte total so far, the lowest
                    // index on ties: sizes 50, 40, 30, 20 on two cores give 50+20 and 40+30, 70
                    // each.
                    for (int i = 0; i < dbBytes.Count; ++i)
                    {
                        var minInd = 0;
                        for (int j = 1; j < cores; ++j)
                        {
                            if (taskLen[minInd] > taskLen[j])
                            {
                                minInd = j;
                            }
                        }
                        tasks[minInd].Add(dbBytes[i]);
                        taskLen[minInd] += dbBytes[i].Length;
                    }

                    for (int i = 0; i < cores; ++i)
                    {
                        // Declared inside the loop so each thread's delegate captures its own
                        // list; the cloned arrays stay usable after the resources are released in
                        // finally.
                        var bytes = new List<byte[]>(tasks[i].Count);
                        for (int j = 0; j < tasks[i].Count; ++j)
                        {
                            bytes.Add(tasks[i][j] != null ? tasks[i][j].Clone() as byte[] : null);
                        }
                        new Thread(delegate()
                        {
                            LoadAnimations(bytes);
                        }) { IsBackground = true }.Start();
                    }

                    GameCore.logProgress("Load AnimationsXML");

                    TransformsDB.LoadFromData(transformations[0].text, transformations[1].text, transformations[2].text);
                    GameCore.Instance.increaseStageLoadingProgress();
                    GameCore.logProgress("AnimationTrnasformations loaded");

                    AnimationImagesDB.Instance.LoadAnimationImages("AnimationImages");
                    GameCore.Instance.increaseStageLoadingProgress();
                    GameCore.logProgress("Load Animation images");
                }
                finally
                {
                    foreach (Resource<TextAsset> resource in resources)
                    {
                        resource.Release();
                    }
                    resources = null;
                }
            }

            // Always false; the task ends when update calls removeTask.
            return false;
        }

        void LoadAnimations(List<byte[]> bytes)
        {
            for (int i = 0; i < bytes.Count; i++)
            {
                try
                {
                    var tmpBytes = bytes[i];

                    AnimationsDB.LoadDB(tmpBytes, null);
                    GameCore.Instance.increaseStageLoadingProgress();
                }
                catch (Exception e)
                {
                    Log.wtf(e);
                }
            }
            // Reached after every blob, failed or not, since each load catches its own exceptions.
            lock (this)
            {
                workingThreads--;
            }
        }

        public override void update()
        {
            if (workingThreads == 0)
            {
                AnimationsDB.PrepareDB();
                removeTask();
                // Reset so this block runs only once.
                workingThreads = -1;
                GameCore.logProgress("Finish load Animations");         
                GameCore._isAnimationLoaded = true;
            }
        }
    }
}
