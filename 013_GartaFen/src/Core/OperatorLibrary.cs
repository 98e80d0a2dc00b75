/*
 * Holds a static table of script operators, each an Operator with a name, a level from 1 to 4, a
 * regular expression that finds it in script text, and a delegate that rewrites its operand text
 * into C#-style expression text. The static constructor fills the table once. Get looks an entry
 * up by key, Add files a new one under its Name, and GetHashtable hands out the table itself.
 * Unary entries take one operand string and binary entries take two. Most unary formats first
 * remove one outer bracket pair with StripBrackets, while binary formats join their operands with
 * the C# operator and add no brackets.
 */
using System;
using System.Collections;



namespace GartaFen.Core
{
	/// <summary>
	/// Summary description for OperatorLibrary.
	/// </summary>
	public sealed class OperatorLibrary
	{

		/// <summary>
		/// Static field initializers run before this body, so Collection exists here although it is
		/// declared at the end of the class. Hashtable.Add throws on a repeated key, so every key
		/// below must be distinct.
		/// </summary>
		static OperatorLibrary()
		{
			//
			//		Deliberately Depricated OneParValue Name functions
			//

			Collection.Add("getMediaMaxPosition",	new Operator("getMediaMaxPosition",	1, @"[^\w]*getMediaMaxPosition[(]", new UnaryFormat(DeprecatedFormatString)));
			// Each function pattern requires an opening bracket straight after the name. All of
			// these names format to the same DEPRECATED_FUNCTION call.
			Collection.Add("getMediaPosition",		new Operator("getMediaPosition",	1, @"[^\w]*getMediaPosition[(]",	new UnaryFormat(DeprecatedFormatString)));
			Collection.Add("getUrlMaxPosition(",	new Operator("getUrlMaxPosition",	1, @"[^\w]*getUrlMaxPosition[(]",	new UnaryFormat(DeprecatedFormatString)));
			Collection.Add("getUrlPosition(",		new Operator("getUrlPosition",		1, @"[^\w]*getUrlPosition[(]",		new UnaryFormat(DeprecatedFormatString)));
			Collection.Add("isUrlOn",				new Operator("isUrlOn",				1, @"[^\w]*isUrlOn[(]",				new UnaryFormat(DeprecatedFormatString)));
			Collection.Add("isUrlPaused",			new Operator("isUrlPaused",			1, @"[^\w]*isUrlPaused[(]",			new UnaryFormat(DeprecatedFormatString)));
			Collection.Add("isUrlPlaying",			new Operator("isUrlPlaying",		1, @"[^\w]*isUrlPlaying[(]",		new UnaryFormat(DeprecatedFormatString)));
			Collection.Add("isUrlFading",			new Operator("isUrlFading",			1, @"[^\w]*isUrlFading[(]",			new UnaryFormat(DeprecatedFormatString)));
			Collection.Add("getSourceMaxPosition",	new Operator("getSourceMaxPosition",1, @"[^\w]*getSourceMaxPosition[(]",new UnaryFormat(DeprecatedFormatString)));
			Collection.Add("getSourcePosition",		new Operator("getSourcePosition",	1, @"[^\w]*getSourcePosition[(]",	new UnaryFormat(DeprecatedFormatString)));
			Collection.Add("isSourceOn",			new Operator("isSourceOn",			1, @"[^\w]*isSourceOn[(]",			new UnaryFormat(DeprecatedFormatString)));
			Collection.Add("isSourcePaused",		new Operator("isSourcePaused",		1, @"[^\w]*isSourcePaused[(]",		new UnaryFormat(DeprecatedFormatString)));
			Collection.Add("isSourcePlaying",		new Operator("isSourcePlaying",		1, @"[^\w]*isSourcePlaying[(]",		new UnaryFormat(DeprecatedFormatString)));
			Collection.Add("isSourceFading",		new Operator("isSourceFading",		1, @"[^\w]*isSourceFading[(]",		new UnaryFormat(DeprecatedFormatString)));

			//
			//		Deliberately Depricated NoParValue Name functions
			//
			Collection.Add("getUserLocationX",		new Operator("getUserLocationX",1, @"[^\w]*getUserLocationX[(]",new UnaryFormat(DeprecatedNoParsFormatString)));
			// These formats ignore their operand, so any operand text that reaches them is dropped
			// from the output.
			Collection.Add("getUserLocationY",		new Operator("getUserLocationY",1, @"[^\w]*getUserLocationY[(]",new UnaryFormat(DeprecatedNoParsFormatString)));

			//
			//		Generic OneParValue Name functions
			//
			Collection.Add("isMediaOn",				new Operator("isMediaOn",		1, @"[^\w]*isMediaOn[(]",		new UnaryFormat(IsMediaOnFormatString)));
			// Each media query becomes a member access on the bracket-free operand. For example,
			// isMediaPaused with operand "(m)" gives "m.Paused".
			Collection.Add("isMediaPaused",			new Operator("isMediaPaused",	1, @"[^\w]*isMediaPaused[(]",	new UnaryFormat(IsMediaPausedFormatString)));
			Collection.Add("isMediaPlaying",		new Operator("isMediaPlaying",	1, @"[^\w]*isMediaPlaying[(]",	new UnaryFormat(IsMediaPlayingFormatString)));
			Collection.Add("isMediaFading",			new Operator("isMediaFading",	1, @"[^\w]*isMediaFading[(]",	new UnaryFormat(IsMediaFadingFormatString)));
			
			//
			//		Generic OneParValue Name + integer functions
			//
			Collection.Add("enteredCount",			new Operator("enteredCount",	1, @"[^\w]*enteredCount[(]",	new UnaryFormat(EnteredCountFormatString)));
			
			//
			//		Generic OneParValue Name + Integer functions
			//		
			Collection.Add("inRegion",				new Operator("inRegion",		1, @"[^\w]*inRegion[(]",		new UnaryFormat(InRegionFormatString)));

			//
			//		Generic OneParValue Integer functions
			//		
			Collection.Add("rand",					new Operator("rand",			1, @"[^\w]*rand[(]",			new UnaryFormat(RandFormatString)));

			//
			//		Unary minus
			//
			Collection.Add("unary-",				new Operator("-",				2, @"[^\w\s]*-[\s0-9]",			new UnaryFormat(UnaryMinusFormatString)));
			
			//		logic not
			Collection.Add("not",					new Operator("not",				2, @"[\s]not[\s(]",				new UnaryFormat(LogicNotFormatString)));
			
			
			// Binary patterns like ".,." need one character on each side of the symbol, so a
			// symbol at the very start or end of the text does not match.
			Collection.Add(",",						new Operator(",",				3, ".,.",						new BinaryFormat(CommaFormatString)));
			Collection.Add("*",						new Operator("*",				3, @".\*.",						new BinaryFormat(MultiplyFormatString)));
			Collection.Add("/",						new Operator("/",				3, @"./.",						new BinaryFormat(DivideFormatString)));
			Collection.Add("%",						new Operator("%",				3, ".%.",						new BinaryFormat(ModFormatString)));

			Collection.Add("+",						new Operator("+",				4, @".\+.",						new BinaryFormat(PlusFormatString)));
			// Unlike the other binary patterns, this one rejects a comma before the minus. In
			// "f(a,-1)" the minus is therefore left to the unary pattern, which accepts a digit or
			// whitespace after it. Both minus entries have Name "-", so only their keys keep them
			// apart, and Add(o) could not register both.
			Collection.Add("-",						new Operator("-",				4, @"[^,]-.",					new BinaryFormat(SubtractFormatString)));
			Collection.Add("#",						new Operator("#",				4, @".#.",						new BinaryFormat(ConcatFormatString)));
			// Keys and patterns use XML entity text, so scripts read raw from XML still match
			// these operators. "&amp;" concatenates like "#" and emits "+".
			Collection.Add("&amp;",					new Operator("&amp;",			4, @".&amp;.",					new BinaryFormat(ConcatFormatString)));

			//		greater than
			Collection.Add(">",						new Operator(">",				4, @".>.",						new BinaryFormat(GreaterThanFormatString)));
			Collection.Add("gt",					new Operator("gt",				4, @"[\s)]gt[\s(]",				new BinaryFormat(GreaterThanFormatString)));
			// The entity forms keep entity text as both key and Name. A lookup with ">" and one
			// with "&gt;" therefore find separate entries that format alike.
			Collection.Add("&gt;",					new Operator("&gt;",			4, @".&gt;.",					new BinaryFormat(GreaterThanFormatString)));

			//		greater than or equal
			Collection.Add(">=",					new Operator(">=",				4, @".>=.",						new BinaryFormat(GreaterThanOrEqualsFormatString)));
			// Like gt, lt and le, this pattern requires whitespace or a bracket on each side.
			Collection.Add("ge",					new Operator("ge",				4, @"[\s)]ge[\s(]",				new BinaryFormat(GreaterThanOrEqualsFormatString)));
			// This pattern includes the trailing "=", so it is distinct from the "&gt;" pattern
			// ".&gt;.".
			Collection.Add("&gt;=",					new Operator("&gt;=",			4, @".&gt;=.",					new BinaryFormat(GreaterThanOrEqualsFormatString)));

			//		less than
			Collection.Add("<",						new Operator("<",				4, @".<.",						new BinaryFormat(LessThanFormatString)));
			Collection.Add("lt",					new Operator("lt",				4, @"[\s)]lt[\s(]",				new BinaryFormat(LessThanFormatString)));
			Collection.Add("&lt;",					new Operator("&lt;",			4, @".&lt;.",					new BinaryFormat(LessThanFormatString)));

			//		less than or equals
			Collection.Add("<=",					new Operator("<=",				4, @".<=.",						new BinaryFormat(LessThanOrEqualsFormatString)));
			Collection.Add("le",					new Operator("le",				4, @"[\s)]le[\s(]",				new BinaryFormat(LessThanOrEqualsFormatString)));
			// The Name matches the key "&lt;=", and the pattern requires the trailing "=";
			// Add(o) would file an operator under its Name.
			Collection.Add("&lt;=",					new Operator("&lt;=",			4, @".&lt;=.",					new BinaryFormat(LessThanOrEqualsFormatString)));

			//		equality
			Collection.Add("=",						new Operator("=",				4, @".=.",						new BinaryFormat(EqualityFormatString)));
			Collection.Add("!=",					new Operator("!=",				4, @".!=.",						new BinaryFormat(InEqualityFormatString)));			

			//		logic and
			Collection.Add("and",					new Operator("and",				4, @"[\s)]and[\s(]",			new BinaryFormat(LogicAndFormatString)));			

			//		logic or
			Collection.Add("or",					new Operator("or",				4, @"[\s)]or[\s(]",				new BinaryFormat(LogicOrFormatString)));			

		}

		static private string DeprecatedFormatString(string a)
		{
			// Operand "(x)" gives "DEPRECATED_FUNCTION(x)", and operand "x" gives the same.
			return "DEPRECATED_FUNCTION(" + StripBrackets(a) + ")";
		}
		static private string DeprecatedNoParsFormatString(string a)
		{
			return "DEPRECATED_FUNCTION()";
		}
		static private string IsMediaOnFormatString(string a)
		{
			// The operand text appears twice, so "(m)" gives "(m.Playing||m.Paused)". The outer
			// brackets keep the || together when the result is embedded in a larger expression.
			return "(" + StripBrackets(a) + ".Playing||" + StripBrackets(a) + ".Paused)";
		}
		static private string IsMediaPausedFormatString(string a)
		{
			return StripBrackets(a) + ".Paused";
		}
		static private string IsMediaPlayingFormatString(string a)
		{
			return StripBrackets(a) + ".Playing";
		}
		static private string IsMediaFadingFormatString(string a)
		{
			return StripBrackets(a) + ".Fading";
		}
		static private string InRegionFormatString(string a)
		{
			// Operand "(r)" gives "r.IsInside".
			return StripBrackets(a) + ".IsInside";
		}
		static private string EnteredCountFormatString(string a)
		{
			return StripBrackets(a) + ".EnteredCount";
		}
		static private string RandFormatString(string a)
		{
			// Random.Next(n) returns 0 to n - 1, so adding 1 makes the bound inclusive. Operand
			// "(10)" gives "(new Random()).Next(10 + 1)", a value from 0 to 10.
			return "(new Random()).Next(" + StripBrackets(a) + " + 1)";
		}
		static private string CommaFormatString(string a, string b)
		{
			// Neither operand is stripped of brackets: "(a)" and "b" give "(a), b".
			return a + ", " + b;
		}
		static private string GreaterThanFormatString(string a, string b)
		{
			return a + " > " + b;
		}
		static private string GreaterThanOrEqualsFormatString(string a, string b)
		{
			return a + " >= " + b;
		}
		static private string LessThanFormatString(string a, string b)
		{
			return a + " < " + b;
		}
		static private string LessThanOrEqualsFormatString(string a, string b)
		{
			return a + " <= " + b;
		}
		static private string LogicAndFormatString(string a, string b)
		{
			return a + " && " + b;
		}
		static private string LogicOrFormatString(string a, string b)
		{
			return a + " || " + b;
		}
		static private string LogicNotFormatString(string a)
		{
			// The operand keeps its brackets, so "(x)" gives "!(x)" and the ! applies to the whole
			// operand.
			return "!" + a;
		}
		static private string EqualityFormatString(string a, string b)
		{
			return a + " == " + b;
		}
		static private string InEqualityFormatString(string a, string b)
		{
			return a + " != " + b;
		}
		static private string PlusFormatString(string a, string b)
		{
			return a + " + " + b;
		}
		static private string SubtractFormatString(string a, string b)
		{
			return a + " - " + b;
		}
		static private string ConcatFormatString(string a, string b)
		{
			return a + " + " + b;
		}
		static private string MultiplyFormatString(string a, string b)
		{
			return a + " * " + b;
		}
		static private string DivideFormatString(string a, string b)
		{
			return a + " / " + b;
		}
		static private string ModFormatString(string a, string b)
		{
			return a + " % " + b;
		}
		static private string UnaryMinusFormatString(string a)
		{
			// Brackets are kept here too, so "(a+b)" gives "-(a+b)" and the sign covers the whole
			// operand.
			return "-" + a;
		}

		public static Operator Get(string key)
		{
			// Hashtable's indexer yields null for a missing key, so an unknown key returns null
			// rather than throwing.
			return (Operator)Collection[key];
		}

		public static void Add(Operator o)
		{
			// The operator is filed under o.Name. Hashtable.Add throws ArgumentException if that
			// name is already a key, as "-" already is.
			Collection.Add(o.Name, o);
		}

		public static Hashtable GetHashtable()
		{
			// Returns the table itself, so callers that change it change what Get sees.
			return Collection;
		}

		//
		//		Strip the brackets from a string representation. For convinience we allow both, 
		//		which is huge, but means we have to be tricky at times.
		//
		static private string StripBrackets(string a)
		{
			// Only a single outer pair is removed, and only when the first bracket closes at the
			// last character: "(a+b)" gives "a+b", while "(a)+(b)" stays as it is.
			if (a != null && a.StartsWith("(") && a.EndsWith(")"))
			{
				int depth = 0, i = 0;
				// depth counts open brackets, and the loop stops at the bracket that closes the
				// first one.
				for (; i < a.Length; i++)
					if (a[i] == '(') depth++;
					else if (a[i] == ')' && --depth == 0) break;
				// i equals a.Length when the brackets never balance, as in "((a)", so that text is
				// also returned unchanged.
				if (i == a.Length - 1)
					a = a.Substring(1, a.Length - 2);
			}
			return a;
		}
		//
		//		Actual hashtable
		//
		private static Hashtable Collection = new Hashtable();
	}
}
