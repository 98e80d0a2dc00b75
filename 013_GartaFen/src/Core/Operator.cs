using System;
using System.Text.RegularExpressions;

namespace GartaFen.Core
{
	///<summary>
	///	Represents an operator in a programming language, with precedence
	///</summary>
	public class Operator
	{
		private string _name;
		private bool _isBinary;
		private int _precedence;
		/// <summary>
		/// Default pattern used only until a constructor overwrites it; both constructors always
		/// replace it.
		/// </summary>
		public string _regex = @"[\s)]and[\s(]";
		
		private UnaryFormat f1;
		private BinaryFormat f2;

		///<summary>
		///	Name of the operator, as it would appear in the term
		///</summary>
		public string Name{get{return _name;} set{_name = value;}}

		///<summary>
		///	Returns whether the operator is binary or unary
		///</summary>
		public bool IsBinary{get{return _isBinary;} set{_isBinary = value;}}
		
		///<summary>
		///	Precedence of the operator. Larger number = higher precedence
		///</summary>
		public int Precedence{get{return _precedence;} set{_precedence = value;}}

		///<summary>
		///	Create a unary operator
		///</summary>
		///<param name="name">
		///	Name of the operator
		///</param>
		///<param name="p">
		///	Precedence of the operator
		///</param>
		///<param name="r">
		///	regular expression for match
		///</param>
		///<param name="f">
		///	Delegate - a function to convert an operator and it's operand into a string
		///   Equivalent to BinaryFormat for unary operators
		///</param>
		public Operator(string name, int p, string r, UnaryFormat f)         
		{
			_name = name;
			_precedence = p;
			_regex = r;
			_isBinary = false;
			f1 = f;
		}
		
		/// <summary>
		/// Creates a binary operator. Only f2 is set, so f1 stays null and ToString(string) will
		/// fail for this instance.
		/// </summary>
		public Operator(string name, int p, string r, BinaryFormat f)
		{
			_name = name;
			_precedence = p;
			_regex = r;
			this.IsBinary = true;
			f2 = f;
		}

		///<summary>
		///	Return matches in a term
		///</summary>
		public System.Text.RegularExpressions.MatchCollection Matches(string term)
		{
			// The pattern is recompiled on every call; the term is searched for all
			// non-overlapping matches.
			Regex r = new Regex(_regex);
			return r.Matches(term);
		}

		///<summary>
		///	Returns the name of the operator, as it appears in the term
		///</summary>
		public override string ToString()
		{
			return this.Name;
		}

		///<summary>
		///	String representation of the operator given one operand
		///</summary>
		///<returns>
		///Result of calling the UnaryFormat delegate f1.
		///<remarks>
		///Unary operators only. Will fail with an exception for binary operators
		///</remarks>
		///</returns>
		public string ToString(string a)
		{
			// Any exception from the delegate, including one thrown by the formatter itself, is
			// reported as "binary operator". When f1 is null the call throws
			// NullReferenceException, which lands here.
			try
			{
				return f1(a);
			}
			catch
			{
				throw(new Exception("This is a binary operator"));
			}
		}

		///<summary>
		///	String representation of the operator given two operands
		///</summary>
		///<returns>
		///Result of calling the BinaryFormat delegate f2.
		///<remarks>
		///Binary operators only. Will fail with an exception for unary operators
		///</remarks>
		///</returns>
		public string ToString(string a, string b)
		{
			// As in the unary overload, every failure is rewrapped as "Unary operator", including
			// real errors raised inside f2.
			try
			{
				return f2(a,b);
			}
			catch
			{
				throw(new Exception("This is a Unary operator"));
			}
		}
	}
}
