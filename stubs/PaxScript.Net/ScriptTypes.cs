// Stands in for PaxScript.Net (the scripting library that 021's file comes from): the small types
// that PaxScripter hands out (run modes, errors, call stack records, modules).
using System.Collections.Generic;

namespace PaxScript.Net
{
	/// <summary>
	/// How Run and Invoke execute the script.
	/// </summary>
	public enum RunMode
	{
		Run
	}

	/// <summary>
	/// A compiler error or warning, or an exception raised while the script ran.
	/// </summary>
	public class ScriptError
	{
		/// <summary>"CS1002. ; expected": the compiler's code, a dot, then its text.</summary>
		public string Message;
		public string ModuleName;
		/// <summary>The text of the module line the message is about ("" when unknown).</summary>
		public string Line;
		/// <summary>1-based line in the module (0 when unknown).</summary>
		public int LineNumber;

		public ScriptError(string message, string moduleName, string line, int lineNumber)
		{
			Message = message;
			ModuleName = moduleName;
			Line = line;
			LineNumber = lineNumber;
		}

		public override string ToString()
		{
			return string.Format("{0}({1}): {2}", ModuleName, LineNumber, Message);
		}
	}

	/// <summary>
	/// One frame of the script's call stack when a run failed.
	/// </summary>
	public class CallStackRec
	{
		public string MethodName;
		public string ModuleName;
		public int LineNumber;

		public CallStackRec(string methodName, string moduleName, int lineNumber)
		{
			MethodName = methodName;
			ModuleName = moduleName;
			LineNumber = lineNumber;
		}

		/// <summary>The frame as one line, such as "Script.Main() in main, line 4".</summary>
		public string CallView
		{
			get
			{
				if (LineNumber <= 0)
					return MethodName;
				return string.Format("{0} in {1}, line {2}", MethodName, ModuleName, LineNumber);
			}
		}
	}

	/// <summary>
	/// A named piece of script source.
	/// </summary>
	public class Module
	{
		public readonly string Name;
		public string Text = "";

		public Module(string name)
		{
			Name = name;
		}
	}

	/// <summary>
	/// The modules of a scripter, in the order they were added.
	/// </summary>
	public class ModuleList : List<Module>
	{
		/// <summary>The module of that name, or null.</summary>
		public Module this[string name]
		{
			get { return Find(m => m.Name == name); }
		}
	}
}
