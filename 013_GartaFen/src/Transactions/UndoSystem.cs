/*
 * Records actions as Transaction objects on an undo stack and a redo stack. Transactions arrive
 * through the static Transaction.SendTransaction event and are run by AddTransaction, which keeps
 * only those whose Do succeeds. Undo and Redo then move a transaction between the stacks by
 * calling its Undo or Do. CanUndoChanged and CanRedoChanged are raised whenever a stack may have
 * changed, even when its emptiness did not.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GartaFen.Core;

namespace GartaFen.Transactions
{
	public class UndoSystem
	{
		public event EventHandler CanUndoChanged;
		public event EventHandler CanRedoChanged;

		public UndoSystem()
		{
			Transaction.SendTransaction += new Transaction.SendTransactionEventHandler(AddTransaction);
		}

		~UndoSystem()
		{
			Clear(); 
		}
		public bool CanUndo
		{
			get { return _undoStack.Count > 0; }
		}

		public bool CanRedo
		{
			get { return _redoStack.Count > 0; }
		}

		private void AddTransaction(Transaction t)
		{
			if ( t.Do() )
			{
				//	clear redo list
				if (_redoStack.Count > 0)
				{
					// A newly done action ends the redo history: after undoing B and then doing C,
					// B can no longer be redone.
					_redoStack.Clear();
					if (CanRedoChanged != null)
					{
						CanRedoChanged( this, new EventArgs());
					}
				}

				//	add to undo list
				if (t.Undoable)
				{
					_undoStack.Push(t);		
				}
				else
				{
					// A transaction that cannot be undone empties the undo stack without calling
					// Dispose, so no earlier step can be undone past it.
					_undoStack.Clear();				
				}

				//	notify listeners
				if (CanUndoChanged != null)
				{
					CanUndoChanged( this, new EventArgs());
				}
			}
			else
			{
				Tracer.Error("New transaction '{0}' has failed. It will not be added to the undo list",t.Description);
			}
		}

		public void Undo()
		{
			if ( CanUndo )
			{
				Transaction t = (Transaction)_undoStack.Pop();
				if ( t.Undo() )
				{
					//	add to redo list
					_redoStack.Push(t);
					if (CanRedoChanged != null)
					{
						CanRedoChanged( this, new EventArgs());
					}
				}
				else
				{
					Tracer.Error("Can't undo transaction '{0}'. The undo list has been cleared",t.Description);
					// The failed transaction is already popped and is not kept, and everything
					// below it is dropped too.
					_undoStack.Clear();
				}


				//	notify listeners
				if (CanUndoChanged != null)
				{
					// Raised on both paths, because the stack lost at least the popped entry.
					CanUndoChanged( this, new EventArgs());
				}
			}
		}

		public void Redo()
		{
			if ( CanRedo )
			{
				Transaction t = (Transaction)_redoStack.Pop();
				if ( t.Do() )
				{
					_undoStack.Push(t);		
					if (CanUndoChanged != null)
					{
						CanUndoChanged( this, new EventArgs());
					}
				}
				else
				{
					Tracer.Error("Can't redo transaction '{0}'. The redo list has been cleared",t.Description);
					// As with a failed undo, the popped transaction and the rest of the redo stack
					// are dropped.
					_redoStack.Clear();
				}
				
				//	notify listeners
				if (CanRedoChanged != null)
				{
					CanRedoChanged( this, new EventArgs());
				}


			}
		}
		public string UndoDescription
		{
			get 
			{
				if (CanUndo)
				{
					Transaction t = (Transaction)_undoStack.Peek();
					return t.Description;
				}
				else
				{
					return "";
				}
			}
		}
		public string RedoDescription
		{
			get 
			{
				if (CanRedo)
				{
					Transaction t = (Transaction)_redoStack.Peek();
					return t.Description;
				}
				else
				{
					return "";
				}
			}
		}

		public void Clear()
		{
			// Unlike ClearUndoRedoLists, this disposes each held transaction before emptying the
			// stacks. Both events fire even if the stacks were already empty.
			foreach (Transaction t in _undoStack)
			{
				t.Dispose();
			}

			foreach (Transaction t in _redoStack)
			{
				t.Dispose();
			}

			_redoStack.Clear();
			_undoStack.Clear();

			if (CanRedoChanged != null)
			{
				CanRedoChanged( this, new EventArgs());
			}

			if (CanUndoChanged != null)
			{
				CanUndoChanged( this, new EventArgs());
			}
		}

		public void ClearUndoRedoLists()
		{
			_undoStack.Clear();
			_redoStack.Clear();

			if (CanRedoChanged != null)
			{
				CanRedoChanged( this, new EventArgs());
			}

			if (CanUndoChanged != null)
			{
				CanUndoChanged( this, new EventArgs());
			}
		}

		private Stack _undoStack = new Stack();
		private Stack _redoStack = new Stack();


	}
}
