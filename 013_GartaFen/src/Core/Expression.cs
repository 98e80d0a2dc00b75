/*
 * Parses an infix expression string into a sequence of numbers, tokens, operators and bracketed
 * sub-expressions, and turns that sequence back into text through a postfix pass. Tokenize finds
 * the quoted literals and the operator positions outside them. It then walks the string, building
 * operand words and parsing each bracketed group recursively as a child Expression. The Add
 * overloads also keep lists of distinct operators, tokens and children, merged upward from
 * children, and ToString evaluates the Postfix order to rebuild the text.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace GartaFen.Core
{
	public class Expression
	{
		/// <summary>
		/// Quoted literals found in the term; they are used so operator characters inside quotes
		/// are ignored and each literal is read whole.
		/// </summary>
		private MatchCollection _strings;
		private bool _subExpression = false;
		
		/// <summary>
		/// Items in source (infix) order; the three lists below hold each distinct operator, token
		/// and child once.
		/// </summary>
		private ArrayList _data = new ArrayList ();
		private ArrayList _operators = new ArrayList ();
		private ArrayList _tokens = new ArrayList();
		private ArrayList _expressions = new ArrayList();
		/// <summary>
		/// Passed to every Token built here and to every child Expression.
		/// </summary>
		private ArrayList _nameClashes = null;
		private Expression _parent = null;

		public int Count
		{
			get
			{
				return this._data.Count ;
			}
		}

		public bool SubExpression
		{
			get
			{
				return this._subExpression;
			}
			set
			{
				this._subExpression = value;
			}
		}

		public ArrayList NameClashes
		{
			get
			{
				return this._nameClashes;
			}
			set
			{
				_nameClashes = value;
			}
		}


		public Expression Parent
		{
			get
			{
				return _parent;
			}
		}

		public Operator[] Operators
		{			
			get
			{
				return (Operator[])this._operators.ToArray (OperatorLibrary.Get ("+").GetType());
			}
		}
		
		public Token[] Tokens
		{
			get
			{
				return  (Token[])this._tokens.ToArray (new Token ("var", this.NameClashes).GetType() );
			}
		}

		public Expression[] Expressions
		{
			get 
			{
				return (Expression[])this._expressions.ToArray (new Expression().GetType());
			}
		}

		public Expression ()
		{
		}

		public Expression(string term, ArrayList nameClshes)
		{
			this._nameClashes = nameClshes;
			Tokenize (term, false);
		}

		public Expression(string term, bool subExpression, ArrayList nameClshes)
		{
			this._nameClashes = nameClshes;				
			Tokenize (term, subExpression);
		}

		private void Tokenize(string term, bool subExpression)
		{
			this._subExpression = subExpression;

			term = term.Replace ("&quot;", "'");
  	
			Regex r = new Regex ("['\"][^\"']*['\"]");

			this._strings = r.Matches (term);

			Hashtable operatorIndices = this.GetOperatorIndices (term);

			string word = "";
			for(int i=0; i<term.Length;)
			{					
				// Whitespace is skipped without ending the current word.
				if(Char.IsWhiteSpace(term[i]))
				{
					i++;
				}
				else if(this.GetStringStartingAtIndex (i) != "")
				{
					// must output the string a one

					string st = GetStringStartingAtIndex (i);

					// A quoted literal fails Double.Parse, so it becomes a Token holding the
					// quoted text; a null result means neither attempt succeeded.
					object obj = this.MakeTokenOrLiteral(st);
					if(obj == null)
					{
						throw new Exception (term);
					}
					else
					{
						Add(obj);
					}
					i += st.Length;

				}
				else if(operatorIndices.ContainsKey(i))
				{			
					Operator nextOp = OperatorLibrary.Get(operatorIndices[i].ToString());
				 
					// Replaces the scanned operator with the library's "-" entry when something on
					// its left can be its left operand, either a pending word or a non-operator
					// item; otherwise the scanned operator is kept.
					if((term[i]=='-') && ((word!="" ||
						(this._data.Count > 0 && !(this._data[this.Count-1] is Operator)))))
					{
						nextOp = OperatorLibrary.Get("-"); 
					}
 
					word =  word.Trim ();

					// A pending word is emitted only before a binary operator.
					if(nextOp.IsBinary && word != "")
					{
						object obj = MakeTokenOrLiteral (word);
						if(obj == null)
						{
							throw new Exception (word);
						}
						else
						{
							Add(obj);			
						}
					}
					word = "";
					Add(nextOp);
					i += nextOp.Name.Length;
				}
				else if(term[i]=='(')
				{
					// The search starts after the '(' so the returned index is relative to it: for
					// "(a*(b+c))+d" at i=0 it returns 7, the child gets "a*(b+c)", and i moves to
					// 9.
					int indexOfClose = this.GetIndexOfClosingBracket(term.Substring(i+1));
					if (indexOfClose<0)
					{
						throw new Exception ("Invalid Expression");
					}
					Add( new Expression(term.Substring(i+1, indexOfClose), true, this._nameClashes));
					word = "";
					i += indexOfClose + 2;
				}
				else
				{
					if(!operatorIndices.ContainsKey(i))
					{
						word += term[i];
					}
					i++;
				}
			}
			
			if(word != "")
			{
				object obj = MakeTokenOrLiteral(word);
				if(obj == null)
				{
					throw new Exception (word);
				}
				else
				{
					Add(obj);
				}
			}
		}
		
		public Expression Postfix
		{
			get
			{
				Stack stack = new Stack();
				Expression postfix = new Expression();
				postfix.SubExpression= this.SubExpression;
 
				// Appends a ")" sentinel and pushes "(" so the loop ends when the sentinel drains
				// the stack. Add(object) ignores strings, so neither bracket reaches the output,
				// and the sentinel is removed before returning.
				this._data.Add(")");			
				stack.Push("(");

				int i = 0;
				while(stack.Count != 0)
				{
					if(this._data[i] is Operator)
					{
						// Pops stacked operators whose Precedence is lower or equal, so a lower
						// value binds tighter and equal values group left: if * has 1 and + has 2,
						// a*b+c becomes a b * c +.
						while(stack.Peek() is Operator && ((Operator)stack.Peek()).Precedence <= ((Operator)this._data[i]).Precedence)
						{
							postfix.Add((Operator)stack.Pop());
						}
						stack.Push(this._data[i]);
					}
					
					if(!(this._data[i] is Operator))
					{
						postfix.Add(this._data[i]);
					}
 
					if(this._data[i].Equals(")"))
					{
						while(!stack.Peek().ToString().Equals("("))
						{
							postfix.Add(stack.Pop());
						}
						stack.Pop();
					}
					i++;
			
				}
				this._data.RemoveAt(this._data.Count-1);
				return postfix;
			}
		}

		public override string ToString()
		{
			Expression pF = this.Postfix;

			Stack stack = new Stack();
			for(int i=0; i<pF._data.Count; i++)
			{
				try
				{
					if(!(pF._data[i] is Operator))
					{
						// A child Expression here calls its own ToString, which wraps it in
						// brackets.
						stack.Push(pF._data[i].ToString());
					}
					else
					{
						// A unary operator takes the top string; a binary one takes the top as its
						// right operand and the next as its left. A stack underflow or bad cast
						// falls to the catch below.
						Operator o = (Operator)(pF._data[i]);
						string first = (string)stack.Pop();
						
						if(!o.IsBinary)
						{
							stack.Push(o.ToString(first));
						}
						else
						{
							string second = (string)stack.Pop();						
							stack.Push(o.ToString(second, first));
						}
					}
				}
				catch (Exception)
				{
					return "Unable to automatically recast the expression";
				}
			}
			
			string ret = ""; if(stack.Count > 0)  ret = (string)stack.Pop();
			if(this._subExpression)
			{
				ret = "(" + ret + ")";
			}
			return ret;
		}

		public void Add(object o)
		{
			if(o is Operator)
			{
				this.Add ((Operator) o);
			}		
			if(o is double)
			{
				this.Add ((double) o);
			}
			if (o is Token)
			{
				this.Add ((Token) o);
			}
			if(o is Expression)
			{
				this.Add((Expression) o);
			}
		}

		public void Add(double d)
		{
			this._data.Add (d);
		}

		/// <summary>
		/// When an operator with the same name is already held, that instance goes into _data
		/// instead of the argument.
		/// </summary>
		public void Add(Operator o)
		{			
			foreach(Operator op in this.Operators)
			{
				if(op.Name.Equals(o.Name))
				{
					this._data.Add (op);
					return;
				}
			}
			this._data.Add (o);
			this.AddOperator (o);
		}

		private void AddOperator(Operator o)
		{					
			foreach(Operator op in this.Operators)
			{
				if(op.Name.Equals(o.Name))
				{
					return;
				}
			}
			this._operators.Add (o);
		}
		
		public void Add(Token v)
		{
			foreach(Token var in this.Tokens)
			{
				if(var.Name.Equals(v.Name))
				{
					this._data.Add (var);
					return;
				}
			}
			this._data.Add (v);
			AddVariable(v);
		}
		private void AddVariable(Token v)
		{			
			foreach(Token var in this.Tokens)
			{
				if(var.Name.Equals(v.Name))
				{
					return;
				}
			}
			this._tokens.Add (v);
		}

		public void Add(Expression t)
		{
			// Dedup uses Equals, which Expression does not override, so only the very same
			// instance is reused.
			t._parent = this;
			foreach(Expression exp in this.Expressions)
			{
				if(exp.Equals(t))
				{
					this._data.Add(exp);
					return;
				}
			}
			this._data.Add (t);
			this.AddExpression(t);
		}

		private void AddExpression(Expression t)
		{
			foreach(Expression exp in this.Expressions)
			{
				if(exp.Equals(t))
				{
					return;
				}
			}
			// Copies the child's operators and tokens upward so this Expression's lists cover the
			// whole tree.
			foreach(Operator o in t.Operators)
			{
				this.AddOperator(o);
			}
			foreach(Token var in t.Tokens)
			{
				this.AddVariable(var);
			}
			this._expressions.Add (t);
		}

		private bool IsCharInString(int i)
		{
			if(this._strings != null)
			{
				foreach(Match m in this._strings)
				{
					// Excludes the quote characters themselves: for a 5-character literal at index
					// 3, only indices 4 to 6 count.
					if(i > m.Index && i < m.Index + m.Value.Length - 1)
					{
						return true;
					}
				}
			}
			return false;
		}

		private string GetStringStartingAtIndex(int i)
		{
			if (this._strings != null)
			{
				foreach(Match m in this._strings)
				{
					if(i == m.Index)
					{
						return m.Value;
					}
				}
			}
			return "";
		}

		private int GetIndexOfClosingBracket(string term)
		{
			//method assumes first bracket in & takes the first closing bracket out....
			
			int ret = -1;
 
			// Counts nested '(' and returns the first ')' reached at depth zero, or -1 if the
			// brackets never close.
			int open = 0;
			for (int i=0; i<term.Length; i++)
			{
				if(term[i] == '('  )
				{
					open++;
				}
				else if(term[i] == ')')
				{					
					if(open == 0)
					{
						ret = i;
						break;
					}
					open--;
				}
			}
			return ret;
		}
		
		private Hashtable GetOperatorIndices(string term)
		{
			Hashtable ret = new Hashtable();
			IEnumerator ie = OperatorLibrary.GetHashtable().Keys.GetEnumerator();
			
			while(ie.MoveNext())
			{
				Operator o = OperatorLibrary.Get(ie.Current.ToString());
				MatchCollection ms = o.Matches(term);
				foreach(Match m in ms)
				{
					try
					{
						// Position of the operator's name within the match. Hashtable.Add throws
						// on an index already claimed and the catch drops it, so the first
						// operator enumerated for a position keeps it.
						int index = m.Index + m.Value.IndexOf(o.Name);
						if(!this.IsCharInString(index))
						{
							ret.Add(index, ie.Current.ToString());
						}
					}
					catch{}
				}
			}
			return ret;
		}
		
		private object MakeTokenOrLiteral(string s)
		{
			try
			{
				// Double.Parse uses the current culture; a number wins over a Token, and null is
				// returned when the Token constructor also throws.
				double literal = Double.Parse(s);
				return literal;
			}
			catch
			{
				try
				{
					Token var = new Token (s, NameClashes);	
					return var;
				}
				catch {}
			}
			return null;
		}
 
		public void Trace()
		{
			IEnumerator e = this._data.GetEnumerator();
 
			while (e.MoveNext())
			{ 
			}
		}
	}
} // GartaFen.Core
