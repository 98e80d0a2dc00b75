using System.Reflection;

namespace PaxScript.Net
{
	/// <summary>
	/// Callers can pass arguments inline; with none, parameters is an empty array.
	/// </summary>
	public delegate void MethodInvoked(object owner, MethodInfo method, params object[] parameters);
}
