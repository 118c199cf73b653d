using System;

namespace BRIVOVEX.Core.Utility.Undo
{
    /// <summary>
    /// The undo chain of an editor (ISupportUndoRedo): CancelTracker groups the changes it makes
    /// into one batch and asks the chain to skip its commit logic while it rolls back.
    /// </summary>
    public class UndoRedo : IDisposable
    {
        private int _batchDepth;

        public bool IgnoreCommitLogic { get; set; }

        public void StartBatch()
        {
            _batchDepth++;
        }

        public void EndBatch()
        {
            if (_batchDepth > 0)
                _batchDepth--;
        }

        public void Dispose()
        {
            _batchDepth = 0;
        }
    }
}
