using System;

namespace NorneRel
{
    /// <summary>
    /// One step of an init sequence. A step reports through OnSequenceComplete; the manager then
    /// starts the successor set with SetSuccessor.
    /// </summary>
    public interface ISequenceHandler
    {
        event Action<ISequenceResult> OnSequenceComplete;

        string SequenceID { get; }

        void HandleSequence(SequenceInfo info);

        void SetSuccessor(ISequenceHandler successor);
    }
}
