// Stands in for PaxScript.Net's scripting engine, PaxScripter. Instead of interpreting the script,
// it compiles the modules' C# with the framework's own compiler (System.CodeDom's
// CSharpCodeProvider; mcs under Mono) and runs the compiled code. Registered instances and event
// handlers are static fields of a generated class that every module imports ("using static") and
// that the modules' classes with no base inherit, so the script names them as plain identifiers.
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.CSharp;

namespace PaxScript.Net
{
	/// <summary>
	/// Holds the modules of one script, the host objects it may use, and the compiled result.
	/// </summary>
	public class PaxScripter
	{
		const string GlobalsClass = "PaxScriptGlobals";
		static readonly Regex PlainClass = new Regex(@"(?<!\bstatic\s+(?:\w+\s+)*)\bclass\s+(\w+)(\s*)\{");
		const BindingFlags AllMethods = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

		/// <summary>
		/// Raised before each call of a script method made through Run, Invoke or ApplyDelegate
		/// (owner: the script object, or null for a static method), and before each call the
		/// script makes, as "x.Name(...)", of a method that a registered object has (see
		/// CallNotifier).
		/// </summary>
		public static event MethodInvoked OnMethodInvoked;

		readonly Hashtable _registeredInstances = new Hashtable();
		readonly Dictionary<string, Delegate> _eventHandlers = new Dictionary<string, Delegate>();
		readonly Dictionary<string, Type> _eventHandlerTypes = new Dictionary<string, Type>();
		readonly List<Assembly> _assemblies = new List<Assembly>();
		readonly List<Type> _types = new List<Type>();
		readonly ModuleList _modules = new ModuleList();
		readonly List<ScriptError> _errors = new List<ScriptError>();
		readonly List<ScriptError> _warnings = new List<ScriptError>();
		readonly List<CallStackRec> _callStack = new List<CallStackRec>();
		readonly Dictionary<Type, object> _scriptObjects = new Dictionary<Type, object>();
		Assembly _compiled;
		byte[] _image;
		byte[] _symbols;

		static PaxScripter()
		{
			// A compiled script is loaded from bytes: its references are found among the loaded
			// assemblies, so it shares the host's types.
			AppDomain.CurrentDomain.AssemblyResolve += ResolveLoadedAssembly;
		}

		static Assembly ResolveLoadedAssembly(object sender, ResolveEventArgs args)
		{
			string name = new AssemblyName(args.Name).Name;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.GetName().Name == name)
					return assembly;
			}
			return null;
		}

		/// <summary>Instances visible to the script, by name.</summary>
		public Hashtable RegisteredInstances
		{
			get { return _registeredInstances; }
		}

		public ModuleList Module_List
		{
			get { return _modules; }
		}

		/// <summary>Errors of the last compile, then those of runs since.</summary>
		public List<ScriptError> Error_List
		{
			get { return _errors; }
		}

		public List<ScriptError> Warning_List
		{
			get { return _warnings; }
		}

		/// <summary>The script's frames, innermost first, when a run failed.</summary>
		public List<CallStackRec> Call_Stack
		{
			get { return _callStack; }
		}

		public bool HasErrors
		{
			get { return _errors.Count > 0; }
		}

		public bool HasWarnings
		{
			get { return _warnings.Count > 0; }
		}

		/// <summary>
		/// Drops the modules, the compiled code, the messages and every registration.
		/// </summary>
		public void Reset()
		{
			_registeredInstances.Clear();
			_eventHandlers.Clear();
			_eventHandlerTypes.Clear();
			_assemblies.Clear();
			_types.Clear();
			_modules.Clear();
			ClearMessages();
			Unload();
		}

		public void RegisterAssembly(Assembly assembly)
		{
			if (!_assemblies.Contains(assembly))
				_assemblies.Add(assembly);
		}

		/// <summary>Loads an assembly file; a missing file throws FileNotFoundException.</summary>
		public void RegisterAssembly(string path)
		{
			RegisterAssembly(Assembly.LoadFrom(path));
		}

		/// <summary>Loads an assembly by its short name, such as "System.Drawing".</summary>
		public void RegisterAssemblyWithPartialName(string name)
		{
			Assembly assembly = Assembly.LoadWithPartialName(name);
			if (assembly == null)
				throw new FileNotFoundException("Assembly not found", name);
			RegisterAssembly(assembly);
		}

		/// <summary>Makes the type, and the assembly holding it, known to the script.</summary>
		public void RegisterType(Type type)
		{
			if (!_types.Contains(type))
				_types.Add(type);
		}

		/// <summary>
		/// Makes an object visible to the script under a name. Registering a name again replaces
		/// the object; a compiled script sees the new one at once.
		/// </summary>
		public void RegisterInstance(string name, object instance)
		{
			_registeredInstances[name] = instance;
			if (_compiled != null)
				Bind();
		}

		/// <summary>
		/// Gives the script a host handler of the delegate type under the event name: the script
		/// sees it as a field of that name (to hook host events), and ApplyDelegate(name, ...)
		/// calls the script's own method of that name.
		/// </summary>
		public void RegisterEventHandler(Type delegateType, string eventName, Delegate handler)
		{
			_eventHandlerTypes[eventName] = delegateType;
			_eventHandlers[eventName] = handler;
			if (_compiled != null)
				Bind();
		}

		/// <summary>Adds an empty module, replacing any module of that name.</summary>
		public void AddModule(string name)
		{
			_modules.RemoveAll(m => m.Name == name);
			_modules.Add(new Module(name));
			Unload();
		}

		/// <summary>Appends source text to a module (added first when missing).</summary>
		public void AddCode(string moduleName, string code)
		{
			Module module = _modules[moduleName];
			if (module == null)
			{
				module = new Module(moduleName);
				_modules.Add(module);
			}
			module.Text += code;
			Unload();
		}

		public void AddCodeFromFile(string moduleName, string path)
		{
			AddCode(moduleName, File.ReadAllText(path));
		}

		/// <summary>
		/// Compiles every module into one assembly. Messages go to Error_List and Warning_List;
		/// returns whether it compiled.
		/// </summary>
		public bool Compile()
		{
			ClearMessages();
			Unload();
			using (CSharpCodeProvider provider = new CSharpCodeProvider())
			{
				string globals = GlobalsSource(provider);
				string[] references = ReferencePaths();
				byte[] symbols;
				CompilerErrorCollection errors;
				byte[] image = Build(provider, globals, null, references, out symbols, out errors);
				foreach (CompilerError error in errors)
				{
					Module module = FindModule(error.FileName);
					string message = error.ErrorNumber == "" ? error.ErrorText : error.ErrorNumber + ". " + error.ErrorText;
					ScriptError scriptError = new ScriptError(message, module == null ? "" : module.Name,
						module == null ? "" : LineOf(module.Text, error.Line), module == null ? 0 : error.Line);
					if (error.IsWarning)
						_warnings.Add(scriptError);
					else
						_errors.Add(scriptError);
				}
				if (image == null)
					return false;
				// The copy that reports host calls runs instead, unless it won't compile: the
				// calls on the lines where it fails are left unmarked, three times at most.
				Dictionary<string, Type[]> methods = CallNotifier.Methods(_registeredInstances.Values);
				Dictionary<Module, List<CallNotifier.Site>> sites = new Dictionary<Module, List<CallNotifier.Site>>();
				foreach (Module module in _modules)
					sites[module] = CallNotifier.FindSites(module.Text, methods, provider);
				for (int round = 0; round < 3 && _modules.Exists(m => sites[m].Count > 0); round++)
				{
					byte[] markedSymbols;
					byte[] marked = Build(provider, globals, sites, references, out markedSymbols, out errors);
					if (marked != null)
					{
						image = marked;
						symbols = markedSymbols;
						break;
					}
					int removed = 0;
					foreach (CompilerError error in errors)
					{
						Module module = FindModule(error.FileName);
						if (module != null && !error.IsWarning)
							removed += sites[module].RemoveAll(site => site.FirstLine <= error.Line && error.Line <= site.LastLine);
					}
					if (removed == 0)
						break;
				}
				Load(image, symbols);
			}
			return true;
		}

		/// <summary>
		/// Compiles the globals and the modules (with the sites' calls marked, when given) and
		/// returns the assembly's bytes, or null when it has errors.
		/// </summary>
		byte[] Build(CSharpCodeProvider provider, string globals, Dictionary<Module, List<CallNotifier.Site>> sites,
			string[] references, out byte[] symbols, out CompilerErrorCollection errors)
		{
			List<string> sources = new List<string> {globals, CallNotifier.Source};
			foreach (Module module in _modules)
			{
				// The directive keeps the module's own line numbers and names it as the file.
				string text = sites == null ? module.Text : CallNotifier.Apply(module.Text, sites[module]);
				// Classes with no base of their own take the globals as their base as well, so that
				// an instance's name comes before a type of the same name that the module imports.
				text = PlainClass.Replace(text, "class $1 : " + GlobalsClass + "$2{");
				sources.Add("using static " + GlobalsClass + ";\n#line 1 \"" + module.Name + "\"\n" + text);
			}
			string output = Path.Combine(Path.GetTempPath(), "paxscript-" + Guid.NewGuid().ToString("N") + ".dll");
			string[] files = {output, Path.ChangeExtension(output, ".pdb"), output + ".mdb"};
			CompilerParameters options = new CompilerParameters();
			options.OutputAssembly = output;
			options.GenerateInMemory = false;
			options.IncludeDebugInformation = true;
			// mcs gives CS0219 for every variable assigned and never read, where the framework's
			// csc gives it only for constants: hosts that generate "T me = (T)name;" lines would
			// get a warning for each. A namespace used twice (CS0105: hosts put a using per registered
			// type's namespace after their own "using System") is no warning of the scripting library.
			options.CompilerOptions = "/nowarn:219,105";
			options.ReferencedAssemblies.AddRange(references);
			CompilerResults results = provider.CompileAssemblyFromSource(options, sources.ToArray());
			errors = results.Errors;
			byte[] image = null;
			symbols = null;
			if (!errors.HasErrors && File.Exists(output))
			{
				image = File.ReadAllBytes(output);
				symbols = File.Exists(files[1]) ? File.ReadAllBytes(files[1]) : File.Exists(files[2]) ? File.ReadAllBytes(files[2]) : null;
			}
			foreach (string file in files)
			{
				if (File.Exists(file))
					File.Delete(file);
			}
			return image;
		}

		/// <summary>
		/// Writes the compiled code (all modules) to the stream; with nothing compiled it writes an
		/// empty record, which LoadCompiledModule skips.
		/// </summary>
		public void SaveCompiledModule(string moduleName, Stream stream)
		{
			if (_modules[moduleName] == null)
				throw new ArgumentException("No module " + moduleName);
			BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true);
			WriteBytes(writer, _image);
			WriteBytes(writer, _symbols);
			writer.Flush();
		}

		/// <summary>
		/// Reads what SaveCompiledModule wrote, so Run and Invoke use it without compiling.
		/// </summary>
		public void LoadCompiledModule(string moduleName, Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true);
			byte[] image = ReadBytes(reader);
			byte[] symbols = ReadBytes(reader);
			if (image == null)
				return;
			ClearMessages();
			Load(image, symbols);
		}

		/// <summary>
		/// Compiles when needed, then calls the script's static Main.
		/// </summary>
		public void Run(RunMode runMode)
		{
			if (!EnsureCompiled())
				return;
			foreach (Type type in _compiled.GetTypes())
			{
				MethodInfo main = type.GetMethod("Main", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
				if (main != null)
				{
					Call(null, main, main.GetParameters().Length == 1 ? new object[] {new string[0]} : new object[0]);
					return;
				}
			}
			_errors.Add(new ScriptError("Main. The script has no static Main method", "", "", 0));
		}

		/// <summary>
		/// Calls a script method by name, "Class.Method" or "Method" (looked up on target's class, or
		/// in every class). An instance method without a target runs on the class's one script
		/// object. An exception thrown by the script is recorded in Error_List and Call_Stack.
		/// </summary>
		public object Invoke(RunMode runMode, object target, string methodName, params object[] parameters)
		{
			if (!EnsureCompiled())
				return null;
			parameters = parameters ?? new object[0];
			int dot = methodName.LastIndexOf('.');
			Type type = target == null ? null : target.GetType();
			if (dot >= 0)
			{
				string typeName = methodName.Substring(0, dot);
				type = _compiled.GetType(typeName) ?? Array.Find(_compiled.GetTypes(), t => t.Name == typeName);
				if (type == null)
					throw new ArgumentException("No script class " + typeName);
			}
			string name = methodName.Substring(dot + 1);
			foreach (Type candidate in type == null ? _compiled.GetTypes() : new Type[] {type})
			{
				MethodInfo method = FindMethod(candidate, name, parameters);
				if (method != null)
					return Call(target, method, parameters);
			}
			throw new MissingMethodException(methodName);
		}

		/// <summary>
		/// Hands a host event, registered with RegisterEventHandler, to the script: calls each
		/// script method of that name that takes the arguments.
		/// </summary>
		public void ApplyDelegate(string eventName, params object[] parameters)
		{
			if (_compiled == null)
				return;
			foreach (Type type in _compiled.GetTypes())
			{
				MethodInfo method = FindMethod(type, eventName, parameters);
				if (method != null && method.DeclaringType == type)
					Call(null, method, parameters);
			}
		}

		void ClearMessages()
		{
			_errors.Clear();
			_warnings.Clear();
			_callStack.Clear();
		}

		void Unload()
		{
			_compiled = null;
			_image = null;
			_symbols = null;
			_scriptObjects.Clear();
		}

		bool EnsureCompiled()
		{
			return _compiled != null || Compile();
		}

		void Load(byte[] image, byte[] symbols)
		{
			Unload();
			try
			{
				_compiled = symbols == null ? Assembly.Load(image) : Assembly.Load(image, symbols);
			}
			catch (BadImageFormatException)
			{
				// Symbols this runtime can't read: the code runs without line numbers.
				_compiled = Assembly.Load(image);
			}
			_image = image;
			_symbols = symbols;
			Bind();
		}

		/// <summary>Sets the globals class's fields to the registered objects.</summary>
		void Bind()
		{
			Type calls = _compiled.GetType(CallNotifier.CallsClass);
			if (calls != null)
			{
				calls.GetField("Note").SetValue(null, new Action<object, string, int>(CallNotifier.Note));
				calls.GetField("Arg").SetValue(null, new Action<object>(CallNotifier.Arg));
			}
			Type globals = _compiled.GetType(GlobalsClass);
			if (globals == null)
				return;
			foreach (FieldInfo field in globals.GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				object value = _registeredInstances[field.Name];
				Delegate handler;
				if (value == null && _eventHandlers.TryGetValue(field.Name, out handler))
					value = handler;
				if (value == null || field.FieldType.IsInstanceOfType(value))
					field.SetValue(null, value);
			}
		}

		/// <summary>
		/// The class of static fields, one for each registered instance and event handler whose
		/// name is an identifier, typed with the nearest public type of the object.
		/// </summary>
		string GlobalsSource(CSharpCodeProvider provider)
		{
			StringBuilder code = new StringBuilder();
			code.Append("public class " + GlobalsClass + "\n{\n");
			foreach (DictionaryEntry entry in _registeredInstances)
			{
				AddField(code, provider, entry.Key as string, entry.Value == null ? typeof(object) : entry.Value.GetType());
			}
			foreach (KeyValuePair<string, Type> entry in _eventHandlerTypes)
			{
				if (!_registeredInstances.ContainsKey(entry.Key))
					AddField(code, provider, entry.Key, entry.Value);
			}
			code.Append("}\n");
			return code.ToString();
		}

		static void AddField(StringBuilder code, CSharpCodeProvider provider, string name, Type type)
		{
			if (name == null || !provider.IsValidIdentifier(name))
				return;
			while (!type.IsVisible)
				type = type.BaseType;
			string typeName = provider.GetTypeOutput(new CodeTypeReference(type, CodeTypeReferenceOptions.GlobalReference));
			code.Append("public static " + typeName + " " + name + ";\n");
		}

		/// <summary>
		/// The files of the registered assemblies, of those holding the registered types and
		/// objects' types (with their base types and interfaces), and of the assemblies these use.
		/// </summary>
		string[] ReferencePaths()
		{
			List<Assembly> assemblies = new List<Assembly>(_assemblies);
			List<Type> types = new List<Type>(_types);
			foreach (object instance in _registeredInstances.Values)
			{
				if (instance != null)
					types.Add(instance.GetType());
			}
			types.AddRange(_eventHandlerTypes.Values);
			foreach (Type type in types)
			{
				for (Type t = type; t != null; t = t.BaseType)
					AddAssembly(assemblies, t.Assembly);
				foreach (Type t in type.GetInterfaces())
					AddAssembly(assemblies, t.Assembly);
			}
			foreach (Assembly assembly in assemblies.ToArray())
			{
				foreach (AssemblyName name in assembly.GetReferencedAssemblies())
				{
					try
					{
						AddAssembly(assemblies, Assembly.Load(name));
					}
					catch (IOException)
					{
						// An assembly it uses that can't be found here: the script can't use it either.
					}
				}
			}
			List<string> paths = new List<string>();
			foreach (Assembly assembly in assemblies)
			{
				if (assembly != typeof(object).Assembly && !assembly.IsDynamic && assembly.Location != "" && !paths.Contains(assembly.Location))
					paths.Add(assembly.Location);
			}
			return paths.ToArray();
		}

		static void AddAssembly(List<Assembly> assemblies, Assembly assembly)
		{
			if (!assemblies.Contains(assembly))
				assemblies.Add(assembly);
		}

		Module FindModule(string fileName)
		{
			return fileName == null ? null : _modules[fileName] ?? _modules[Path.GetFileName(fileName)];
		}

		static string LineOf(string text, int lineNumber)
		{
			string[] lines = text.Split('\n');
			if (lineNumber < 1 || lineNumber > lines.Length)
				return "";
			return lines[lineNumber - 1].TrimEnd('\r');
		}

		internal static void RaiseMethodInvoked(object owner, MethodInfo method, object[] parameters)
		{
			if (OnMethodInvoked != null)
				OnMethodInvoked(owner, method, parameters);
		}

		internal static MethodInfo FindMethod(Type type, string name, object[] parameters)
		{
			foreach (MethodInfo method in type.GetMethods(AllMethods))
			{
				if (method.Name == name && Accepts(method.GetParameters(), parameters))
					return method;
			}
			return null;
		}

		static bool Accepts(ParameterInfo[] formal, object[] actual)
		{
			if (formal.Length != actual.Length)
				return false;
			for (int i = 0; i < formal.Length; i++)
			{
				Type type = formal[i].ParameterType;
				if (actual[i] == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null : !type.IsInstanceOfType(actual[i]))
					return false;
			}
			return true;
		}

		object Call(object target, MethodInfo method, object[] parameters)
		{
			try
			{
				if (target == null && !method.IsStatic)
				{
					if (!_scriptObjects.TryGetValue(method.DeclaringType, out target))
					{
						target = Activator.CreateInstance(method.DeclaringType, true);
						_scriptObjects[method.DeclaringType] = target;
					}
				}
				RaiseMethodInvoked(target, method, parameters);
				return method.Invoke(target, parameters);
			}
			catch (TargetInvocationException ex)
			{
				AddRunError(ex.InnerException);
				return null;
			}
		}

		/// <summary>
		/// Records an exception thrown by the script: the error at its innermost script frame, and
		/// the script's frames as the call stack (lines are known when the runtime has symbols, as
		/// under "mono --debug").
		/// </summary>
		void AddRunError(Exception ex)
		{
			ScriptError error = new ScriptError(ex.GetType().Name + ". " + ex.Message, "", "", 0);
			_callStack.Clear();
			foreach (StackFrame frame in new StackTrace(ex, true).GetFrames() ?? new StackFrame[0])
			{
				MethodBase method = frame.GetMethod();
				if (method == null || method.Module.Assembly != _compiled)
					continue;
				Module module = FindModule(frame.GetFileName());
				int line = module == null ? 0 : frame.GetFileLineNumber();
				_callStack.Add(new CallStackRec(method.DeclaringType.Name + "." + method.Name, module == null ? "" : module.Name, line));
				if (_callStack.Count == 1)
				{
					if (line > 0)
					{
						error.ModuleName = module.Name;
						error.LineNumber = line;
						error.Line = LineOf(module.Text, line);
					}
					else
						LocateDeclaration(error, method.Name);
				}
			}
			_errors.Add(error);
		}

		/// <summary>
		/// Without symbols the failing line is unknown: the error points at the line that declares
		/// the failing method, its first line such as "void Name(" that is no call.
		/// </summary>
		void LocateDeclaration(ScriptError error, string methodName)
		{
			Regex declaration = new Regex(@"\b([A-Za-z_][\w.]*(<[^()]*>)?(\[\])*\??)\s+" + Regex.Escape(methodName) + @"\s*(<[^()]*>)?\s*\(");
			string[] notTypes = {"return", "new", "throw", "await", "else", "yield", "case", "goto", "in", "is", "as", "out", "ref"};
			foreach (Module module in _modules)
			{
				string[] lines = module.Text.Split('\n');
				for (int i = 0; i < lines.Length; i++)
				{
					Match match = declaration.Match(lines[i]);
					if (match.Success && Array.IndexOf(notTypes, match.Groups[1].Value) < 0)
					{
						error.ModuleName = module.Name;
						error.LineNumber = i + 1;
						error.Line = lines[i].TrimEnd('\r');
						return;
					}
				}
			}
		}

		static void WriteBytes(BinaryWriter writer, byte[] bytes)
		{
			writer.Write(bytes == null ? 0 : bytes.Length);
			if (bytes != null)
				writer.Write(bytes);
		}

		static byte[] ReadBytes(BinaryReader reader)
		{
			int length = reader.ReadInt32();
			return length == 0 ? null : reader.ReadBytes(length);
		}
	}
}
