namespace NorneRel
{
    /// <summary>
    /// What a finished sequence step reports: whether it handled the step, and the way to its
    /// successor.
    /// </summary>
    public interface ISequenceResult
    {
        SequenceInfo Info { get; }

        SequenceResult.Result ResultType { get; }

        string GetSequenceID();

        /// <summary>
        /// Starts the next step with the same info; false when this was the last step.
        /// </summary>
        bool StartSuccessor();
    }
}
