// Stands in for PaxScript.Net: the part of the PaxScripter replacement that reports the script's
// calls of host methods. An interpreter sees each such call; compiled code makes them directly, so
// the compiled copy of the script marks them: "x.Name(a)", where Name is a method that a registered
// object has, becomes "x.__PaxNote("Name", 1).Name(global::PaxScriptCalls.__PaxArg<A>(a))" on the
// same lines, and the call raises PaxScripter.OnMethodInvoked once its arguments are known.
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;

namespace PaxScript.Net
{
	static class CallNotifier
	{
		internal const string CallsClass = "PaxScriptCalls";

		/// <summary>The helpers the marked calls use; Note and Arg are set when the script loads.</summary>
		internal const string Source = "public static class " + CallsClass + "\n{\n" +
			"public static System.Action<object, string, int> Note;\npublic static System.Action<object> Arg;\n" +
			"public static T __PaxNote<T>(this T owner, string name, int count) where T : class { if (Note != null) Note(owner, name, count); return owner; }\n" +
			"public static T __PaxArg<T>(T value) { if (Arg != null) Arg(value); return value; }\n}\n";

		/// <summary>A marked call: its text insertions and the lines it spans.</summary>
		internal class Site
		{
			public int FirstLine;
			public int LastLine;
			public readonly List<KeyValuePair<int, string>> Inserts = new List<KeyValuePair<int, string>>();
		}

		class Frame
		{
			public object Owner;
			public string Name;
			public int Count;
			public readonly List<object> Args = new List<object>();
		}

		[ThreadStatic]
		static Stack<Frame> _frames;

		/// <summary>
		/// "Name/count" of the public methods of the registered objects' types (not object's own
		/// nor their overrides),
		/// with their parameter types; null where two such methods differ in them or one can't be
		/// marked (ref, out or hidden parameter types).
		/// </summary>
		internal static Dictionary<string, Type[]> Methods(IEnumerable instances)
		{
			Dictionary<string, Type[]> methods = new Dictionary<string, Type[]>();
			foreach (object instance in instances)
			{
				if (instance == null)
					continue;
				foreach (MethodInfo method in instance.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
				{
					if (method.IsSpecialName || method.GetBaseDefinition().DeclaringType == typeof(object) || method.IsGenericMethodDefinition)
						continue;
					ParameterInfo[] parameters = method.GetParameters();
					Type[] types = Array.ConvertAll(parameters, p => p.ParameterType);
					string key = method.Name + "/" + types.Length;
					Type[] known;
					if (Array.Exists(types, t => t.IsByRef || t.IsPointer || !t.IsVisible))
						methods[key] = null;
					else if (!methods.TryGetValue(key, out known))
						methods[key] = types;
					else if (known != null && !known.SequenceEqual(types))
						methods[key] = null;
				}
			}
			return methods;
		}

		/// <summary>Finds the calls in the text that can be marked.</summary>
		internal static List<Site> FindSites(string text, Dictionary<string, Type[]> methods, CSharpCodeProvider provider)
		{
			List<Site> sites = new List<Site>();
			bool[] code = CodeMask(text);
			for (int dot = 0; dot < text.Length; dot++)
			{
				if (!code[dot] || text[dot] != '.' || Word(text, Skip(text, dot - 1, -1), -1) == "base")
					continue;
				int nameStart = Skip(text, dot + 1, 1);
				string name = Word(text, nameStart, 1);
				int open = Skip(text, nameStart + name.Length, 1);
				if (name == "" || char.IsDigit(name[0]) || open >= text.Length || text[open] != '(' || !code[open])
					continue;
				List<int[]> args = Arguments(text, code, open);
				Type[] types;
				if (args == null || !methods.TryGetValue(name + "/" + args.Count, out types) || types == null)
					continue;
				Site site = new Site();
				site.Inserts.Add(new KeyValuePair<int, string>(nameStart, "__PaxNote(\"" + name + "\", " + args.Count + ")."));
				for (int i = 0; i < args.Count; i++)
				{
					string arg = text.Substring(args[i][0], args[i][1] - args[i][0]);
					if (System.Text.RegularExpressions.Regex.IsMatch(arg, @"^((ref|out|in)\s|[A-Za-z_]\w*\s*:[^:])"))
					{
						site = null;
						break;
					}
					string type = provider.GetTypeOutput(new CodeTypeReference(types[i], CodeTypeReferenceOptions.GlobalReference));
					site.Inserts.Add(new KeyValuePair<int, string>(args[i][0], "global::" + CallsClass + ".__PaxArg<" + type + ">("));
					site.Inserts.Add(new KeyValuePair<int, string>(args[i][1], ")"));
				}
				if (site == null)
					continue;
				site.FirstLine = LineAt(text, dot);
				site.LastLine = LineAt(text, args.Count == 0 ? open : args[args.Count - 1][1]);
				sites.Add(site);
			}
			return sites;
		}

		/// <summary>The text with the sites' insertions made.</summary>
		internal static string Apply(string text, List<Site> sites)
		{
			List<KeyValuePair<int, string>> inserts = new List<KeyValuePair<int, string>>();
			foreach (Site site in sites)
				inserts.AddRange(site.Inserts);
			inserts.Sort((a, b) => b.Key.CompareTo(a.Key));
			System.Text.StringBuilder result = new System.Text.StringBuilder(text);
			foreach (KeyValuePair<int, string> insert in inserts)
				result.Insert(insert.Key, insert.Value);
			return result.ToString();
		}

		/// <summary>Runs when a marked call starts: before its arguments are evaluated.</summary>
		internal static void Note(object owner, string name, int count)
		{
			Frame frame = new Frame {Owner = owner, Name = name, Count = count};
			if (count == 0)
				Raise(frame);
			else
				(_frames ?? (_frames = new Stack<Frame>())).Push(frame);
		}

		/// <summary>Runs for each evaluated argument of the innermost pending call.</summary>
		internal static void Arg(object value)
		{
			if (_frames == null || _frames.Count == 0)
				return;
			Frame frame = _frames.Peek();
			frame.Args.Add(value);
			if (frame.Args.Count == frame.Count)
				Raise(_frames.Pop());
		}

		static void Raise(Frame frame)
		{
			object[] args = frame.Args.ToArray();
			MethodInfo method = PaxScripter.FindMethod(frame.Owner.GetType(), frame.Name, args);
			if (method != null)
				PaxScripter.RaiseMethodInvoked(frame.Owner, method, args);
		}

		/// <summary>Where each character is code: not in a comment, a literal or a directive.</summary>
		static bool[] CodeMask(string text)
		{
			bool[] code = new bool[text.Length];
			int i = 0;
			while (i < text.Length)
			{
				int start = i;
				char c = text[i];
				char next = i + 1 < text.Length ? text[i + 1] : '\0';
				if (c == '/' && next == '/' || c == '#' && LineStartsAt(text, i))
					i = text.IndexOf('\n', i) < 0 ? text.Length : text.IndexOf('\n', i);
				else if (c == '/' && next == '*')
					i = text.IndexOf("*/", i + 2) < 0 ? text.Length : text.IndexOf("*/", i + 2) + 2;
				else if (c == '"' || c == '\'' || (c == '@' || c == '$') && (next == '"' || next == '@' || next == '$'))
					i = LiteralEnd(text, i);
				else
				{
					code[i] = true;
					i++;
				}
				if (i == start)
					i++;
			}
			return code;
		}

		static bool LineStartsAt(string text, int i)
		{
			while (--i >= 0 && (text[i] == ' ' || text[i] == '\t'))
			{
			}
			return i < 0 || text[i] == '\n';
		}

		/// <summary>The end of a string or character literal (interpolated holes count as text).</summary>
		static int LiteralEnd(string text, int i)
		{
			bool verbatim = false;
			while (text[i] == '@' || text[i] == '$')
			{
				verbatim |= text[i] == '@';
				i++;
			}
			char quote = text[i++];
			while (i < text.Length)
			{
				if (text[i] == '\\' && !verbatim)
					i += 2;
				else if (text[i] == quote && verbatim && i + 1 < text.Length && text[i + 1] == quote)
					i += 2;
				else if (text[i] == quote || text[i] == '\n' && !verbatim)
					return i + 1;
				else
					i++;
			}
			return text.Length;
		}

		/// <summary>The argument spans (trimmed) of the call whose '(' is at open, or null.</summary>
		static List<int[]> Arguments(string text, bool[] code, int open)
		{
			List<int[]> args = new List<int[]>();
			int depth = 0;
			int start = open + 1;
			for (int i = open + 1; i < text.Length; i++)
			{
				if (!code[i])
					continue;
				char c = text[i];
				if (c == '(' || c == '[' || c == '{')
					depth++;
				else if ((c == ')' || c == ']' || c == '}') && depth > 0)
					depth--;
				else if (c == ',' && depth == 0 || c == ')')
				{
					int argStart = Skip(text, start, 1);
					int argEnd = Skip(text, i - 1, -1) + 1;
					if (argStart < argEnd)
						args.Add(new int[] {argStart, argEnd});
					else if (c == ',' || args.Count > 0)
						return null;
					if (c == ')')
						return args;
					start = i + 1;
				}
			}
			return null;
		}

		static int Skip(string text, int i, int step)
		{
			while (i >= 0 && i < text.Length && char.IsWhiteSpace(text[i]))
				i += step;
			return i;
		}

		/// <summary>The identifier starting (step 1) or ending (step -1) at i.</summary>
		static string Word(string text, int i, int step)
		{
			int j = i;
			while (j >= 0 && j < text.Length && (char.IsLetterOrDigit(text[j]) || text[j] == '_'))
				j += step;
			return step > 0 ? text.Substring(i, j - i) : text.Substring(j + 1, i - j);
		}

		static int LineAt(string text, int position)
		{
			int line = 1;
			for (int i = 0; i < position && i < text.Length; i++)
			{
				if (text[i] == '\n')
					line++;
			}
			return line;
		}
	}
}
