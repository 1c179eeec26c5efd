/*
 * Stores named chains of sequence handlers and runs them. AddInitSequence links each handler to
 * the next one through SetSuccessor and subscribes the manager to every handler's completion
 * event. Start passes a SequenceInfo that holds the caller's callback and arguments to the first
 * handler. Each completion comes back to HandleOnSequenceComplete. That method either starts the
 * successor or reports to the callback, at the end of the chain or on the first failure. Dispose
 * unsubscribes from every handler and drops the table.
 */
using System;
using System.Collections.Generic;

namespace NorneRel
{
    public class InitSequenceManager : ISequenceManager
    {
        /// <summary>
        /// Maps a key to its handlers in run order; index 0 is the one Start invokes.
        /// </summary>
        private Dictionary<string, List<ISequenceHandler>> initSequenceList;

        public InitSequenceManager()
        {
            initSequenceList = new Dictionary<string, List<ISequenceHandler>>();
        }

        #region ISequenceManager implementation
        public void AddInitSequence(string key, List<ISequenceHandler> initSequences)
        {
            // On a duplicate key the first registration is kept, and the handlers in the second
            // list are neither linked nor subscribed.
            if (initSequenceList.ContainsKey(key))
            {
                UnityEngine.Debug.LogError("InitSequenceManager.AddInitSequence | Sequence '" + key + "' already registered");
                return;
            }
            // An empty list still registers the key; Start then reports false for it.
            initSequenceList.Add(key, new List<ISequenceHandler>());
            
            for (int i = 0; i < initSequences.Count; i++)
            {
                initSequences[i].OnSequenceComplete += HandleOnSequenceComplete;
                // Each handler after the first becomes the successor of the previous one; for a
                // list [A, B, C] this gives A→B and B→C, and C has none.
                if (initSequenceList[key].Count > 0)
                {
                    initSequenceList[key][initSequenceList[key].Count - 1].SetSuccessor(initSequences[i]);
                }
                initSequenceList[key].Add(initSequences[i]);
            }
        }
        
        public void Start(string key, Action<bool> onComplete = null, params object[] extraArgs)
        {
            if (!initSequenceList.ContainsKey(key))
            {
                UnityEngine.Debug.LogError("InitSequenceManager.Start | No sequence with key '" + key + "' not registered.");
                if (onComplete != null)
                {
                    onComplete(false);
                }
                return; 
            }
            if (initSequenceList[key].Count <= 0)
            {
                UnityEngine.Debug.LogError("InitSequenceManager.Start | Sequence with key '" + key + "' contains no successors.");
                if (onComplete != null)
                {
                    onComplete(false);
                }
                return;
            }
            // This one SequenceInfo goes through the whole chain, because each SequenceResult
            // passes it on to the successor, so every handler reads the same Args.
            initSequenceList[key][0].HandleSequence(new SequenceInfo(key, onComplete, extraArgs));
        }

        public void Dispose()
        {
            if (initSequenceList != null)
            {
                foreach (KeyValuePair<string, List<ISequenceHandler>> keyValuePair in initSequenceList)
                {
                    for (int i = 0; i < keyValuePair.Value.Count; i++)
                    {
                        keyValuePair.Value[i].OnSequenceComplete -= HandleOnSequenceComplete;
                    }
                }
                initSequenceList.Clear();
                initSequenceList = null;
            }
        }
        #endregion

        private void HandleOnSequenceComplete(ISequenceResult result)
        {
            UnityEngine.Debug.Log(result.GetSequenceID() + " " + result.ResultType);
            // The callback fires once: with true when the last handler succeeds, or with false at
            // the first failure, after which no later handler runs.
            if (result.ResultType == SequenceResult.Result.Handled)
            {
                if (!result.StartSuccessor())
                {
                    if (result.Info.OnCompleteCallback != null)
                    {
                        result.Info.OnCompleteCallback(true);
                    }
                }
            }
            else
            {
                if (result.Info.OnCompleteCallback != null)
                {
                    result.Info.OnCompleteCallback(false);
                }
            }
        }
    }
}
