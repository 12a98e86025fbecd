/*
 * Loads every registered prototype set in parallel: doWork copies each resource's XML text,
 * releases the resource, and spreads the texts over one background thread per core, where each
 * ProtoDataLoader parses its own text. update waits for all workers to decrement workingThreads,
 * then runs GameData.postInit and marks prototypes as initialised.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Logic
{
    public class LoadPrototypesTask : ResourceProcessingTask
    {
        int workingThreads = -1;

        public LoadPrototypesTask()
            : base(null)
        {
        }

        public override bool doWork()
        {
            // Returning true skips all loading when prototypes were already initialised.
            if (LogicSession.bProtoInited)
            {
                GameCore.logProgress("Рrototypes alredy loaded");
                return true;
            }

            var protos = GameData.protoDataList;
           
            List<KeyValuePair<ProtoDataLoader, string>> protoData = new List<KeyValuePair<ProtoDataLoader, string>>(protos.Count);

            foreach (var proto in protos)
            {
                Resource<TextAsset> resource = GameData.loadProtoData(proto.resourceName);
                if (resource != null)
                {
                    if (resource.Value() != null)
                        protoData.Add(new KeyValuePair<ProtoDataLoader, string>(proto, string.Copy(resource.Value().text)));
                    resource.Release();
                }
                
            }

            GameCore.logProgress("Load proto XMLs");

            protoData.Sort((l, r) => -l.Value.Length.CompareTo(r.Value.Length));

            var loadProgressCap = (1.0f - GameCore.Instance.getTotalProgress()) / 3.0f;
            // Progress steps count the registered loaders, and this stage gets only a third of the
            // remaining progress.
            GameCore.Instance.setStageProgressLimit(protos.Count, loadProgressCap);

            var cores = processorCount();
            workingThreads = cores;

            var tasks = new List<KeyValuePair<ProtoDataLoader, string>>[cores];
            var taskLen = new int[cores];

            for(int i = 0; i < cores; ++i)
            {
                tasks[i] = new List<KeyValuePair<ProtoDataLoader, string>>();
                taskLen[i] = 0;
            }

            // Each text, largest first, goes to the thread with the smallest character total so
            // far.
            for(int i = 0; i < protoData.Count; ++i)
            {
                var minInd = 0;
                for(int j = 1;j < cores; ++j)
                {
                    if(taskLen[minInd] > taskLen[j])
                    {
                        minInd = j;
                    }
                }
                tasks[minInd].Add(protoData[i]);
                taskLen[minInd] += protoData[i].Value.Length;
            }

            for (int i = 0; i < cores; ++i)
            {
                // Copied to a loop-local so each thread's delegate captures its own list.
                var task = tasks[i];
                new Thread(delegate()
                { 
                    LoadPrototypes(task); 
                }) { IsBackground = true }.Start();
            }

            return false;
        }

        void LoadPrototypes(List<KeyValuePair<ProtoDataLoader, string>> protoData)
        {
            // A null list gives zero iterations, and a failing loader is logged without stopping
            // the rest, so the decrement below is still reached.
            for (int i = 0, count = protoData != null ? protoData.Count : 0; i < count; i++)
            {
                try
                {
                    var pair = protoData[i];
                    pair.Key.loadPrototype(pair.Value);
                    GameCore.Instance.increaseStageLoadingProgress();
                }
                catch(Exception e)
                {
                    Log.wtf(e);
                }
            }
            lock (this)
            {
                workingThreads--;
            }
        }

        public override void update()
        {
            if (workingThreads == 0)
            {
                GameData.postInit();
                // Set before removal so a later run of this task returns early in doWork.
                LogicSession.bProtoInited = true;
                removeTask();
                workingThreads = -1;
                GameCore.logProgress("Finish load Prototypes");
            }
        }
    }
}
