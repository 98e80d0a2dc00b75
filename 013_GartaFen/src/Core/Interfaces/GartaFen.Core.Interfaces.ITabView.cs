using System.Windows.Forms;

namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// This interface specifies an object that provides a control that can be 
	/// shown in client mode in the main tabpages control
	/// </summary>
	public interface ITabView : IScriptObject
	{
		/// <summary>
		/// Returns a control that is suitable for hosting on a tab page - 
		/// should generally have both height and width set to autoscale
		/// </summary>
		/// <returns></returns>
		Control CreateTabViewControl();
	}
}
