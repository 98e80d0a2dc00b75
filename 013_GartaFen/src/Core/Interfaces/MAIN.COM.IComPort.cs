namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// A serial COM port connection.
	/// </summary>
	public interface IComPort : INeedsDisposing
	{
		/// <summary>
		/// The COM port to use eg. 1
		/// </summary>
		int Port {
			// Port number, e.g. 1 for the first COM port; expected to be set before Connect.
			get;
			set;
		}
		
		/// <summary>
		/// Method to start communice at the given port
		/// </summary>
		void Connect();
		
		/// <summary>
		/// Method to stop communicating at the given port
		/// </summary>
		void Disconnect();
		
		/// <summary>
		/// Whether it's connected or not
		/// </summary>
		bool Connected {get;}
	}
}
