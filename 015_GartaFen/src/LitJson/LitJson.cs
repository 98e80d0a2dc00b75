/*
 * Defines the exception used to report bad JSON input, with messages built from an offending
 * parser token or character code. It also defines a plain holder of public fields for the parser's
 * state machine, with no behaviour of its own.
 */
using System;
using GartaFen.Core;

namespace LitJson
{
	public class JsonException : ApplicationException {

		public JsonException () : base ()
		{
		}

		internal JsonException (ParserToken token) :
			base (String.Format (
					"Invalid token '{0}' in input string", token))
		{
		}

		internal JsonException (ParserToken token,
								Exception inner_exception) :
			base (String.Format (
					"Invalid token '{0}' in input string", token),
					inner_exception)
		{
		}

		/// <summary>
		/// The int is cast to char, so the message shows the character itself rather than its
		/// number.
		/// </summary>
		internal JsonException (int c) :
			base (String.Format (
					"Invalid character '{0}' in input string", (char) c))
		{
		}

		internal JsonException (int c, Exception inner_exception) :
			base (String.Format (
					"Invalid character '{0}' in input string", (char) c),
					inner_exception)
		{ }


		public JsonException (string message) : base (message)
		{
		}

		public JsonException (string message, Exception inner_exception) :
			base (message, inner_exception)
		{
		}
	}

	internal class FsmContext
	{
		public bool  Return;
		public int   NextState;
		public Lexer L;
		public int   StateStack;
	}
}
