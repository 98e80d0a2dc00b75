using System;

namespace GartaFen.Core
{
	/// <summary>
	/// Defines a delegate which is used to specify a unary string
	/// format, in the style of the toString method of the Object class in JAVA.
	/// </summary>
	public delegate string UnaryFormat(string a);

	/// <summary>
	/// Defines a delegate whic is used to specify a binary string
	/// format, in the style of the toString method of the Object class in JAVA.
	/// </summary>
	public delegate string BinaryFormat(string a, string b);
}
