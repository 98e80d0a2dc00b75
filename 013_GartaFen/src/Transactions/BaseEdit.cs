using System;

namespace GartaFen.Transactions
{
	/// <summary>
	/// Classes that implement this abstract class can be used by a particular edit manager
	/// Each edit type should have its own edit manager
	/// </summary>
	public abstract class BaseEdit
	{
		private GartaFen.Core.Interfaces.IScriptObject _item = null;

		public GartaFen.Core.Interfaces.IScriptObject Item
		{
			get
			{
				return _item;
			}
			set
			{
				_item = value;
			}
		}

		/// <summary>
		/// Disposes the attached script object when it implements IDisposable; otherwise there is
		/// nothing to release and the call does nothing.
		/// </summary>
		public virtual void Dispose()
		{
			if(this.Item is IDisposable)
			{
				((IDisposable)this.Item).Dispose();
			}
		}

		/// <summary>
		/// Execute and Reverse form a pair: Reverse must undo exactly what Execute did so an edit
		/// manager can step back and forth.
		/// </summary>
		public abstract void Execute();

		public abstract void Reverse();

		public abstract override string ToString();
	}
}
