/*
 * Exception carrying only a message, raised to signal that a transaction was cancelled.
 */
using System;

namespace GartaFen.Transactions
{
	/// <summary>
	/// internal exception thrown when transaction is cancelled
	/// only from GartaFen.Core
	/// </summary>
	public class TransactionCancelledException : Exception
	{
		public TransactionCancelledException(string message) : base(message)
		{
		}
	}
}
