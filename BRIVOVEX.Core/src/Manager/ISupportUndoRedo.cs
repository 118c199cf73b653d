/*
 * Exposes an UndoRedo chain together with undo and redo actions.
 */
using BRIVOVEX.Core.Utility.Undo;

namespace BRIVOVEX.Core.Manager
{
	public interface ISupportUndoRedo
	{
		UndoRedo UndoChain { get; }
		void DoUndo();
		void DoRedo();
	}
}
