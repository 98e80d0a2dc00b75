namespace GartaFen.Transactions
{
	using System;
	using System.Collections;

	/// <summary>
	/// A Transaction is a collection of edits that can be applied and reversed as a single action.   
	/// A transaction will either execute or reverse as a complete set of edits or not at all.
	/// All edits that change the state of the content must be added to a transaction through a 
	/// SourceModelTransactionScope instance.
	/// </summary>
	public class Transaction
	{
		/// <summary>
		/// Signature of the handlers of the SendTransaction event
		/// </summary>
		public delegate void SendTransactionEventHandler(Transaction t);

		/// <summary>
		/// Handlers of the SendTransaction event
		/// </summary>
		static SendTransactionEventHandler SendTransactionEvent;

        /// <summary>
        /// Raised when a transaction is 'posted' to the model.
        /// </summary>
        public static event SendTransactionEventHandler SendTransaction
        {
            // The event is static, so a handler stays attached until removed and hears every
            // transaction sent.
            add { SendTransactionEvent += value; }
            remove { SendTransactionEvent -= value; }
        }

		/// <summary>
		/// Signature of the handlers of the TransactionFailed event
		/// </summary>
		public delegate void TransactionFailedEventHandler(string transactionDescription, string errorMessage);

		/// <summary>
		/// Handlers of the TransactionFailed event
		/// </summary>
		static TransactionFailedEventHandler TransactionFailedEvent;

		/// <summary>
		/// Raised when a transaction fails then successfully rolled back.
		/// </summary>
		public static event TransactionFailedEventHandler TransactionFailed
		{
			add { TransactionFailedEvent += value; }
			remove { TransactionFailedEvent -= value; }
		}

		string _description;
        /// <summary>
        /// Finds the name property edit in a transaction.
        /// Won't ever be more than 1 name in a transaction.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public PropertyEdit GetPropertyEdit(string propertyName)
        {
            foreach (BaseEdit b in _edits)
            {
                if (b is PropertyEdit && ((PropertyEdit)b).PropertyName == propertyName)
                {
                    return (PropertyEdit)b;
                }
            }
            return null;
        }


		ArrayList _edits= new ArrayList();
		
		/// <summary>
		/// Constructor creates a transaction based on the source model
		/// </summary>
		/// <param name="description">A description of the changes that this transaction represents</param>
		public Transaction(string description)
		{
			_description = description;
		}

		/// <summary>
		/// A description of the changes that this transaction represents
		/// </summary>
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		/// <summary>
		/// Add an edit to the transaction.
		/// </summary>
		/// <param name="edit"></param>
		public void AddEdit(BaseEdit edit)
		{
			_edits.Add(edit);
		}

		/// <summary>
		/// Runs the edits in the order they were added. If one throws
		/// TransactionCancelledException, only the edits that had already finished are reversed and
		/// false is returned. Any other exception reaches the caller with no rollback.
		/// </summary>
		internal bool Do()
		{
			ArrayList a = new ArrayList();
			try
			{
				foreach (BaseEdit edit in _edits)
				{
					edit.Execute();
					// An edit is inserted at the front only after Execute succeeds. This keeps the
					// rollback list newest-first and leaves out the edit that failed.
					a.Insert(0, edit);
				}
				return true;
			}
			catch (TransactionCancelledException tce)
			{
				Core.Tracer.Warning("Doing transaction '{0}' failed. {1}", Description, tce.Message);
				foreach (BaseEdit edit in a)
				{
					try
					{
						Core.Tracer.Information("Rolling back edit '{0}'", edit.ToString());
						edit.Reverse();
					}
					catch (TransactionCancelledException tce2)
					{
						// A failed reverse is logged and the loop goes on, so later edits are
						// still rolled back.
						Core.Tracer.Error("Rolling back '{0}' failed. The system may be in an inconsistent state. {1}", edit.ToString(), tce2.Message);
					}
				}
				Core.Tracer.Information("Rollback complete");
				if (TransactionFailedEvent != null)
				{
					// Handlers hear about the failure only after the rollback has been tried.
					TransactionFailedEvent(Description, tce.Message);
				}
				return false;		//Transaction failed but has been rolled back.
			}
		}

		

		/// <summary>
		/// Reverses the edits from last to first, the mirror of Do. If a reverse is cancelled, the
		/// edits already reversed are executed again and false is returned.
		/// </summary>
		internal bool Undo()
		{
			ArrayList a = new ArrayList();
			try
			{
				for (int i = _edits.Count - 1; i >= 0; i--)
				{
					BaseEdit edit = (BaseEdit)_edits[i];
					edit.Reverse();
					// The loop runs from the end, and each edit is inserted at the front. The list
					// therefore ends up in original order, so re-execution repeats the Do order.
					a.Insert(0, (edit));
				}
				return true;
			}
			catch (TransactionCancelledException tce)
			{
				Core.Tracer.Warning("Undoing transaction '{0}' failed. {1}", Description, tce.Message);
				foreach (BaseEdit edit in a)
				{
					try
					{
						Core.Tracer.Information("Rolling back edit '{0}'", edit.ToString());
						edit.Execute();
					}
					catch (TransactionCancelledException tce2)
					{
						Core.Tracer.Error("Rolling back '{0}' failed. The system may be in an inconsistent state. {1}", edit.ToString(), tce2.Message);
					}
				}
				Core.Tracer.Information("Rollback complete");
				if (TransactionFailedEvent != null)
				{
					TransactionFailedEvent(Description, tce.Message);
				}
				return false;		//Transaction failed but has been rolled back.
			}
		}

		/// <summary>
		/// Every edit is disposed, whether or not it was executed or reversed.
		/// </summary>
		internal void Dispose()
		{
			foreach (BaseEdit edit in _edits)
			{
				edit.Dispose();
			}
		}


		/// <summary>
		/// Posts the transaction to the handlers of the SendTransaction event.
		/// </summary>
		public void Send()
		{
			// With no handlers attached, Send does nothing.
			if (SendTransactionEvent != null)
			{
				SendTransactionEvent(this);
			}
		}

		bool _undoable = true;
		/// <summary>
		/// A transaction can be undoable or not.   This can be set as the transaction can be 
		/// marked as undoable however it is undoable due to the nature of the edits 
		/// performed.   Undoing a complex transaction across multiple models can cause 
		/// the models to become desynchronised if everythings not undone properly. 
		/// </summary>
		public bool Undoable
		{
			get
			{
				return _undoable;
			}
			set
			{
				_undoable = value;
			}
		}
    }
}
