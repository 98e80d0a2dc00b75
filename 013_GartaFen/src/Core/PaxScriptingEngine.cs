using System;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;

using PaxScript.Net;

using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace GartaFen.Core
{
	/// <summary>
	/// A scripting engine using Pax C# scripts.
	/// </summary>
	public class PaxScriptingEngine : IScriptingEngine
	{
		// names for our script module and class.  
		private const string _scriptModule = "scriptModule";
		private const string _scriptClass = "scriptClass";

		readonly PaxScripter _scriptEngine = new PaxScripter();
		StringBuilder _code = new StringBuilder("");
		readonly ArrayList _additionalTypes = new ArrayList();
		readonly ArrayList _additionalUsings = new ArrayList();
		readonly ArrayList _messages = new ArrayList();
		readonly Hashtable _friendlyMessages = new Hashtable();
		readonly CSharpExampleCodeProvider _scriptExampleCodeProvider = new CSharpExampleCodeProvider();
		/// <summary>
		/// DoErrors clears this whenever the last run produced warnings or errors.
		/// </summary>
		bool _enableRun = true;

		public System.Collections.Hashtable RegisteredInstances
		{
			get {return _scriptEngine.RegisteredInstances;}
		}
		public string Code
		{
			get
			{
				// Returns an empty string when the module is absent or the lookup throws.
				try
				{
					return _scriptEngine.Module_List[_scriptModule].Text;
				}
				catch (Exception)
				{
					return "";
				}
			}
		}

		public ScriptMessage[] Messages
		{
			get
			{
				// Returns a copy, so callers cannot alter the stored list.
				return (ScriptMessage[])_messages.ToArray(typeof(ScriptMessage));
			}
		}

		public Type[] AdditionalTypes
		{
			get
			{
				return (Type[])_additionalTypes.ToArray(typeof(Type));
			}
		}

		public IScriptExampleCodeProvider ScriptExampleCodeProvider
		{
			get {return _scriptExampleCodeProvider;}
		}

		public event MethodInvoked OnMethodInvoked;

		/// <summary>
		/// Both events are static. Every script method call is forwarded to OnMethodInvoked, and
		/// closing a mediascape clears the type and using lists.
		/// </summary>
		public PaxScriptingEngine()
		{
			InitFriendlyMessages();
			PaxScripter.OnMethodInvoked += new PaxScript.Net.MethodInvoked(PaxScripter_OnScriptMethod);
			MediascapeManager.Closed += new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptClosed);
		}

		private void ScriptManager_ScriptClosed(Mediascape scape)
		{
			// Only the local lists are cleared. Types already given to the engine stay there, and
			// RegisterType will pass them on again.
			_additionalTypes.Clear();
			_additionalUsings.Clear();
		}

		private void PaxScripter_OnScriptMethod(object owner, MethodInfo method, params object[] parameters)
		{
			if (OnMethodInvoked != null)
			{
				OnMethodInvoked(owner, method, parameters);
			}
		}

		/// <summary>
		/// Emits a method for every public property of type Handler, in the order reflection
		/// returns them.
		/// </summary>
		public void AddCodeForObject(IScriptObject ob) 
		{
			Type scriptType = ob.GetType();
			PropertyInfo[] properties = scriptType.GetProperties();
			foreach(PropertyInfo info in properties)
			{
				if (info.PropertyType == typeof(Handler))
				{
					Handler h = (Handler)info.GetValue(ob, null);
					if (h != null)
						AddCodeForHandler(ob, h);
				}
			}
		}

		public void AddCodeForHandler(IScriptObject ob, Handler h) 
		{
			// If it has no code, don't bother generating the code for it.
			if (h.Code == null || h.Code == "")
			{
				return;
			}

			// Write our method signature. We name the methods Name_EventName, or bookPage1_Complete.
			// This makes parsing the method possible later on in the error translation code. 
			// This also means that scripts can only have unique 'Name' attributes in order to
			// execute and compile correctly.
			_code.Append("public void ");
			// Example: object bookPage1 with handler Complete and one int parameter x gives
			// "public void bookPage1_Complete (System.Int32 x)".
			_code.Append(ob.Name);
			_code.Append("_");
			_code.Append(h.Name);
			_code.Append(" ");
            
			// Write our parameters.
			int i;
			if (h.Parameters.Length > 0)
			{
				_code.Append("(");
				for (i=0; i < h.Parameters.Length; i++)
				{
					Handler.Parameter p = h.Parameters[i];
					if (i > 0) {_code.Append(",");}
					_code.Append(p.Type.FullName);
					_code.Append(" ");
					_code.Append(p.Name);
				}
				_code.Append(")\r\n");
			}
			else
			{
				_code.Append("()\r\n");
			}

			// Write our method beginnings	
			_code.Append("{\r\n");

			// Write our cast to allow the script member to reference us.
			String ScriptTypeString = ob.GetType().FullName;
			// The cast names ob.Name as an identifier, so it resolves only if an instance is
			// registered under that name. User code starts three lines below the signature line.
			_code.Append(ScriptTypeString);
			_code.Append(" me = (");
			_code.Append(ScriptTypeString);
			_code.Append(")");
			_code.Append(ob.Name);
			_code.Append(";\r\n");

			// write the actual content of the handler.
			_code.Append(h.Code);

			// Write our method ends.
			_code.Append("\r\n//*/");
			_code.Append("\r\n}\r\n");
		}

		/// <summary>
		/// Wraps the handlers in scriptClass with an empty Main. It is preceded by "using System"
		/// and one using per namespace of registered instances and types.
		/// </summary>
		private string GenerateCode()
		{
			StringBuilder tempCode = new StringBuilder();
			tempCode.Append("using System;\r\n");
			PrepareUsingsList();
			foreach (string name in _additionalUsings)
			{
				tempCode.Append("using " + name + ";\r\n");
			}
			tempCode.Append("public class " + _scriptClass + "{\r\npublic static void Main(string[] args) {}\r\n");
			tempCode.Append(_code);
			tempCode.Append("\r\n}\r\n");
			return tempCode.ToString();
		}
        

		/// <summary>
		/// Compiles the handlers added since the last reset as one module.
		/// </summary>
		public ScriptMessage.MessageTypes Compile()
		{
			_scriptEngine.AddModule(_scriptModule);
			_scriptEngine.AddCode(_scriptModule, GenerateCode());
			_scriptEngine.Compile();
			return DoErrors();
		}

		/// <summary>
		/// Reset all code, but retain any registered objects.
		/// </summary>
		public void ResetCode()
		{
			_code = new StringBuilder();
			
		}

		/// <summary>
		/// Reset all code and any registered objects.
		/// </summary>
		public void ResetAll()
		{
			ResetCode();
			_scriptEngine.Reset();

		}

		void PrepareUsingsList()
		{
			// Rebuilt on every call, so namespaces of types no longer registered drop out.
			_additionalUsings.Clear();
			foreach(DictionaryEntry entry in _scriptEngine.RegisteredInstances)
			{
				AddNamespaceForType(entry.Value.GetType());
			}
			foreach(Type type in _additionalTypes)
			{
				AddNamespaceForType(type);
			}
			try
			{
				// Environment is registered on every call. A failure is only traced, not
				// propagated.
				_scriptEngine.RegisterType(typeof(System.Environment));
			}
			catch (Exception ex)
			{
				Tracer.Error(string.Format("Error registering additional types. Message:{0}", ex.Message));
			}
		}

		void AddNamespaceForType(Type type)
		{
			string ns = type.Namespace;
			if (!_additionalUsings.Contains(ns))
			{
				_additionalUsings.Add(ns);
			}
		}

		private ScriptMessage.MessageTypes DoErrors()
		{
			ScriptMessage.MessageTypes mt = ScriptMessage.MessageTypes.Ok;
			// Errors are checked second, so they outrank warnings in the returned type.
			if (_scriptEngine.Warning_List.Count > 0) { mt = ScriptMessage.MessageTypes.Warning; }
			if (_scriptEngine.Error_List.Count > 0) { mt = ScriptMessage.MessageTypes.Error; }

			// Messages reflect only the latest run, with warnings listed before errors.
			_messages.Clear();
			if (mt != ScriptMessage.MessageTypes.Ok)
			{
				_enableRun = false;
				foreach (ScriptError err in _scriptEngine.Warning_List)
				{
					_messages.Add(TranslateScriptError(err, ScriptMessage.MessageTypes.Warning));
				}
				foreach (ScriptError err in _scriptEngine.Error_List)
				{
					_messages.Add(TranslateScriptError(err, ScriptMessage.MessageTypes.Error));
				}
			}
			else
			{
				_enableRun = true;
			}
			return mt;
		}

		/// <summary>
		/// Splits on a whole-string separator. Example: "a\r\nb\r\n" gives {"a", "b", ""}. No match
		/// gives the input as the only element, and adjacent separators give empty entries.
		/// </summary>
		private static string[] SplitByString( string testString, string split )
		{
			int offset = 0;
			int indexEnd = 0;
			// Matches found do not overlap, so there are never more of them than characters.
			int[] splitIndices = new int [ testString.Length + 1 ];
			while( indexEnd < testString.Length )
			{
				int indexStart = testString.IndexOf( split, indexEnd );
				if( indexStart != -1 )
				{
					splitIndices[ offset++ ] = indexStart;
					indexEnd = indexStart + split.Length;
				}
				else
				{
					indexEnd = testString.Length;
				}
			}
			string[] substrings = new string[ offset + 1 ];
			if( offset == 0 )
			{
				substrings[ 0 ] = testString;
			}
			else
			{
				// From here, offset indexes the last separator found.
				offset--;
				// build substrings
				substrings[ 0 ] = testString.Substring( 0, splitIndices[ 0 ]);        //from beginning to first occurance
				for( int ix = 0 ; ix < offset ; ix++ )
				{
					substrings[ ix + 1 ] = testString.Substring( splitIndices[ ix ] + split.Length, splitIndices[ ix + 1 ] - splitIndices[ ix ] - split.Length );
				}
				substrings[ offset + 1 ] = testString.Substring( splitIndices[ offset ] + split.Length );        //all chars after last occurance
			}
			return substrings;
		}


		private ScriptMessage TranslateScriptError(ScriptError err, ScriptMessage.MessageTypes messageType)
		{
			ScriptMessage sm = new ScriptMessage();
			sm.LineNumber = err.LineNumber;
			sm.ScriptObjectName = "<unknown object>";
			sm.HandlerName = "<unknown event>";
			sm.MessageType = messageType;
			sm.Message = err.Message;
			sm.ErrorCodeLine = err.Line;

			string prevLine = null;
		     
			try
			{	
				// split the code up into lines.
				string code = _scriptEngine.Module_List[_scriptModule].Text;
				// Line positions follow the layout written by AddCodeForHandler; the handler code in it
				// may end its lines with "\n" alone (as the code box and a loaded .msl do).
				string[] lines = SplitByString(code.Replace("\r\n", "\n"), "\n");

				// find the line that starts the method definition that contains the curLine.
				string curLine = sm.ErrorCodeLine;
				// Matching is by text, so the first module line identical to the error line is
				// taken.
				for (int i=0; i < lines.Length; i++)
				{
					string line = lines[i];
					if (curLine.Equals(line))
					{
						// this is the line that has the error on it.
						// now, we wanna scan backwards and find the method declaration that contains it.
						for (int j=i; j >= 0; j--)
						{
							string method = lines[j];
							string str = "public void";
							int index = method.IndexOf(str);
							// The line above the error is kept for the missing-semicolon case
							// below.
							prevLine = lines[i-1].ToString();
							if (index != -1)
							{
								// got one! extract out the code parts.

								try
								{
									string[] halves = method.Split(new char[]{'('});
									if (halves.Length > 1)
									{
										// From "public void bookPage1_Complete (" this yields
										// "bookPage1_Complete ". Splitting at the last underscore
										// allows underscores in object names but not in handler
										// names.
										string methodName = halves[0].Substring(index+str.Length+1); // get everything after 'public void '
										int underIndex = methodName.LastIndexOf('_');
										if (underIndex != -1)
										{
											sm.ScriptObjectName = methodName.Substring(0, underIndex).Trim();
											sm.HandlerName = methodName.Substring(underIndex+1).Trim();	
											int delta = i - j; // the line number in our generated handler where the error occurs.
											if (delta <= 3)
											{
												sm.LineNumber = 1;
											}
											else
											{
												sm.LineNumber = delta - 2;
											}
										}
									}
									// Stops at the nearest signature above, whether or not its
									// name could be parsed.
									break;
								}
								catch (Exception )
								{
								}
							}
						}
						// Only the first matching line is examined.
						break;
					}
				}

				// figure out friendly error message.
				int dotIndex = sm.Message.IndexOf('.');
				string code2;
				// Without a dot, undeclared identifiers map to LNK001. Anything else maps to
				// CS0001, which has no friendly text.
				if (dotIndex == -1)
				{
					if(sm.Message.ToLower().IndexOf("undeclared identifier") != -1)
					{
						code2 = "LNK001";
					}
					else
					{
						code2 = "CS0001"; 
					}
				}
				else
				{
					// Everything before the first dot is treated as the error code.
					code2 = sm.Message.Substring(0, dotIndex); // get the error code.
				}

				// Codes not in the table get an empty DetailedMessage.
				if (_friendlyMessages.Contains(code2))
				{
					// if we didn't catch the line previously
					// we subtract one from the line number if the error was CS1002 (missing semi-colon)
					if (code2.Equals("CS1002"))
					{
						// The semicolon is missing from the line before the one flagged, so the
						// report moves up a line and shows that line.
						sm.LineNumber = sm.LineNumber - 1;
						sm.ErrorCodeLine = prevLine;
					}
					sm.DetailedMessage = _friendlyMessages[code2] as string;
				}
				else
				{
					sm.DetailedMessage = "";
				}
			}
			catch (Exception ex)
			{
				// Any failure here replaces the compiler message with "Internal Error" and appends
				// the exception text.
				sm.DetailedMessage = "There was an error getting the error description. " + ex.Message;
				sm.Message = "Internal Error";
			}

			return sm;
		}

		/// <summary>
		/// Invokes the method name built by AddCodeForHandler. Engine exceptions are only traced,
		/// and the result comes from the engine's error lists afterwards.
		/// </summary>
		public ScriptMessage.MessageTypes RunHandler(IScriptObject ob, Handler h, object[] parameterValues) 
		{
			string code = string.Format("{0}.{1}_{2}", _scriptClass, ob.Name,h.Name);
			try
			{
				// While _enableRun is false, nothing runs and Ok is returned without calling
				// DoErrors.
				if (_enableRun)
				{
					_scriptEngine.Invoke(RunMode.Run, null, code, parameterValues);
				}
				else
				{
					return ScriptMessage.MessageTypes.Ok;
				}
			}
			catch (Exception ex)
			{
				Tracer.Error(string.Format("Exception in PaxScript.Invoke when running method {0}. Message: {1}", code, ex.Message));
			}
			return DoErrors();
		}

		public void RegisterInstance(string name, object ob)
		{
			try
			{
				_scriptEngine.RegisterInstance(name, ob);
			}
			catch (Exception ex)
			{
				Tracer.Error(string.Format("Exception in PaxScript.RegisterInstance.  Message: {0}", ex.Message));
			}
		}

		public void RegisterType(Type type)
		{
			// Each type reaches the engine only once until a mediascape closes and the list is
			// cleared.
			if (!_additionalTypes.Contains(type))
			{
				_scriptEngine.RegisterType(type);
				_additionalTypes.Add(type);
			}
		}

		/// <summary>
		/// Keys are the codes TranslateScriptError extracts. LNK001 is this class's own code for
		/// undeclared identifiers.
		/// </summary>
		void InitFriendlyMessages()
		{
			_friendlyMessages.Add("CS1010", "Did you miss a closing double-quote?");
			_friendlyMessages.Add("CS0103", "Can't find an action or property of that name. Try retyping the period (.) after the object name and choosing the action or property from the list again.");
			_friendlyMessages.Add("CS0029", "If you are using Text, Boolean, or Number objects, you need to use variableName.Value property rather than just variableName.");
			_friendlyMessages.Add("CS1002", "Each line needs to end with a semicolon (;)");
			_friendlyMessages.Add("CS0154", "That property is read-only. You can't set it");
			_friendlyMessages.Add("CS1003", "If the name you used refers to a property, you need to assign a value to it.  If it is an object, put a period (.) after the name, and select an action or property to use.");
			_friendlyMessages.Add("CS1026", "Make sure that every open bracket has a matching close bracket.");
			_friendlyMessages.Add("LNK001", "There is no object in the script or parameter in this event with that name");
		}
    }

	/// <summary>
	/// Builds sample C# snippets for the editor's help and completion.
	/// </summary>
	public class CSharpExampleCodeProvider : IScriptExampleCodeProvider
	{
		readonly Hashtable _netTypeNameToFriendlyTypeName = new Hashtable();

		public CSharpExampleCodeProvider()
		{
			InitFriendlyTypeNames();
		}

		private void InitFriendlyTypeNames()
		{
			_netTypeNameToFriendlyTypeName.Add("Int32", "int");
			_netTypeNameToFriendlyTypeName.Add("Int64", "long");
			_netTypeNameToFriendlyTypeName.Add("String", "string");
			_netTypeNameToFriendlyTypeName.Add("Single", "float");
			_netTypeNameToFriendlyTypeName.Add("Double", "double");
			_netTypeNameToFriendlyTypeName.Add("Boolean", "bool");
		}

		public string SetPropertyExample(string objectName, string propertyName, string value)
		{
			return string.Format("{0}.{1} = {2};\r\n", objectName, propertyName, value);
		}

		public string GetPropertyExample(string objectName, string propertyName, string comparisonValue)
		{
			// Doubled braces are literal braces in the format string.
			return string.Format("if ({0}.{1} == {2})\r\n{{\r\n    // do something\r\n}}\r\n", objectName, propertyName, comparisonValue);
		}

		public string RunMethodExample(string objectName, string methodName, ParameterInfo[] parameters)
		{
			string paramString = MakeParametersString(parameters);
			// The parameters are already joined, so they go in as a single element.
			return RunMethod(objectName, methodName, new[] {paramString});
		}
		public string RunMethod(string objectName,string methodName, string[] parameters) 
		{
			string unformatted = "{0}.{1}({2});";
			StringBuilder paramStringBuilder = new StringBuilder();
			if (parameters.Length > 0)
				paramStringBuilder.Append(parameters[0]);
			for (int i=1; i<parameters.Length; i++)
			{
				paramStringBuilder.Append(",");
				paramStringBuilder.Append(parameters[i]);
			}
			return string.Format(unformatted, objectName, methodName, paramStringBuilder.ToString());
		}

		public string IntellisenseInsertMethod(string methodName, ParameterInfo[] parameters)
		{
			string unformatted = "{0}({1});";
			string paramString = MakeParametersString(parameters);
			return string.Format(unformatted, methodName, paramString);
		}

		string MakeParametersString(ParameterInfo[] parameters)
		{
			StringBuilder paramsString = new StringBuilder("");
			for (int i=0; i<parameters.Length; i++)
			{
				string curParam;
				// A params array gets two placeholder strings whatever its element type.
				if (Attribute.IsDefined(parameters[i], typeof(ParamArrayAttribute)))
				{
					curParam = " \"a\", \"b\" /* etc.. */ ";
				}
				else
				{
					curParam = MakeExampleParameter(parameters[i].ParameterType,parameters[i].Name);
				}
				if (i > 0) {paramsString.Append(",");}
				paramsString.Append(curParam);
			}
			return paramsString.ToString();
		}


		public string MakeExampleParameter(Type type, string name)
		{
			if (type.Equals(typeof(string)))
			{
				return "\"" + name + "\"";
			}
			else if (type.Equals(typeof(int)))
			{
				return "0";
			}
			else if (type.Equals(typeof(float)))
			{
				return "1.0f";
			}
			else if (type.Equals(typeof(double)))
			{
				return "1.0";
			}
			else if (type.Equals(typeof(decimal)))
			{
				return "1.0m";
			}
			else if (type.Equals(typeof(long)))
			{
				return "10000000";
			}
			else if (type.Equals(typeof(bool)))
			{
				return "true";
			}
			else if (type.IsEnum)
			{
				// Uses the last field GetFields returns, and the type name plus "Value" only if
				// there is none.
				FieldInfo[] fields = type.GetFields();
				if (fields.Length > 0)
					return type.Name + "." + fields[fields.Length - 1].Name;
				else
					return type.Name+"Value";
			}
			else
			{
				// Any other type shows the parameter name itself as the argument.
				return name;
			}            
		}

		public string GetTypeDisplayName(Type type)
		{
			string typeName = type.Name;
			// Keyed on the short type name, so a type called String or Int32 in any namespace is
			// shown as the keyword.
			if (_netTypeNameToFriendlyTypeName.Contains(typeName))
			{
				return ((string)_netTypeNameToFriendlyTypeName[typeName]);
			}
			return typeName;
		}
	}

}
