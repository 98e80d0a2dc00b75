/*
 * Rejects file names that contain either directory separator, so a name cannot point into another
 * folder.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Security;
using System.Xml.Serialization;

namespace GartaFen.Core
{
	public class Security
	{
		private static string _securityRegex = ("[" + Regex.Escape(System.IO.Path.DirectorySeparatorChar.ToString() + System.IO.Path.AltDirectorySeparatorChar) + "]");
		private static Regex _securityCheck = new Regex(_securityRegex, RegexOptions.Compiled);

		public static void CheckFilename(string filename)
		{
			// A null filename makes IndexOf throw NullReferenceException instead.
			if(filename.IndexOf(Path.DirectorySeparatorChar) != -1 || filename.IndexOf(Path.AltDirectorySeparatorChar) != -1)
			{
				throw new SecurityException("RequiredFile: A malformed filename was found '" + filename + "'. This is a potential security problem");
			}
		}
	}
}
