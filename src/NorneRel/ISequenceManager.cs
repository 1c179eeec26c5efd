using System;
using System.Collections.Generic;

namespace NorneRel
{
    /// <summary>
    /// Keeps named chains of sequence steps and runs a chain on request.
    /// </summary>
    public interface ISequenceManager
    {
        void AddInitSequence(string key, List<ISequenceHandler> initSequences);

        /// <summary>
        /// onComplete gets true when every step of the chain was handled, false at the first step
        /// that was not. extraArgs reach each step as SequenceInfo.Args.
        /// </summary>
        void Start(string key, Action<bool> onComplete = null, params object[] extraArgs);
    }
}
