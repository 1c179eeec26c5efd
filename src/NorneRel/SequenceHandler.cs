/*
 * Base class and value types for chained sequence steps. A handler stores the SequenceInfo in
 * HandleSequence. A subclass does its work and calls EndSequence. That call packs the id, the
 * outcome, the successor and the same info into a SequenceResult and raises OnSequenceComplete.
 * The receiver calls StartSuccessor on the result to pass the info to the next handler.
 */
using System;

namespace NorneRel
{
    public abstract class SequenceHandler: ISequenceHandler
    {
        #region ISequenceHandler implementation
        public event Action<ISequenceResult> OnSequenceComplete;
        public string SequenceID{ get; protected set; }
        #endregion
        
        private ISequenceHandler successor = null;
        private SequenceInfo info;

        public SequenceHandler()
        {
        }

        #region ISequenceHandler implementation
        /// <summary>
        /// Overrides must call this before EndSequence can run; otherwise the result carries a null
        /// info.
        /// </summary>
        public virtual void HandleSequence(SequenceInfo info)
        {
            this.info = info;
        }

        public void SetSuccessor(ISequenceHandler successor)
        {
            this.successor = successor;
        }
        #endregion

        protected void EndSequence(bool success)
        {
            // true maps to Handled and false to NotHandled.
            SequenceResult.Result result = success ? SequenceResult.Result.Handled : SequenceResult.Result.NotHandled;
            ISequenceResult sequenceResult = new SequenceResult(SequenceID, result, successor, info);
            // With no subscriber the result is dropped and the chain stops without any report.
            if (OnSequenceComplete != null)
            {
                OnSequenceComplete(sequenceResult);
            }
        }
    }

    public class SequenceInfo
    {
        public string GroupID{ get; protected set; }
        public Action<bool> OnCompleteCallback{ get; protected set; }
        public object[] Args{ get; protected set; }
        
        /// <summary>
        /// extraArgs defaults to null, so a handler that reads Args would then throw.
        /// </summary>
        public SequenceInfo(string groupID, Action<bool> onCompleteCallback, object[] extraArgs = null)
        {
            GroupID = groupID;
            OnCompleteCallback = onCompleteCallback;
            Args = extraArgs;
        }
    }
    
    public class SequenceResult: ISequenceResult
    {
        public enum Result
        {
            Handled,
            NotHandled
        }

        public SequenceInfo Info
        {
            get { return sequenceInfo; }
        }

        private string sequenceID;
        private Result result;
        private ISequenceHandler successor;
        private SequenceInfo sequenceInfo;
        public SequenceResult(string sequenceID, Result result, ISequenceHandler successor, SequenceInfo info)
        {
            this.sequenceID = sequenceID;
            this.result = result;
            this.successor = successor;
            this.sequenceInfo = info;
        }

        public string GetSequenceID()
        {
            return sequenceID;
        }

        /// <summary>
        /// Returns false when there is no successor, which the receiver treats as the end of the
        /// chain.
        /// </summary>
        public bool StartSuccessor()
        {
            if (successor != null)
            {
                successor.HandleSequence(sequenceInfo);
                return true;
            }
            return false;
        }
        
        #region ISequenceResult implementation
        public Result ResultType
        {
            get
            {
                return result;
            }
        }
        #endregion


    }
}
