/*
 * An immutable record of a command's name, description, icon file and handler: the constructor
 * sets each field once, and getters expose them to the editor.
 */
using System;

namespace GartaFen.Editor
{
	/// <summary>
	/// A command that a script object offers the editor, such as "Preview".
	/// </summary>
	public class CommandEntry
	{
		private readonly string _name;
		private readonly EventHandler _action;
		private readonly string _description;
		private readonly string _iconFilename;
		private readonly object _owner;

		public CommandEntry(string name, EventHandler action, string description, string iconFilename, object owner)
		{
			_name = name;
			_action = action;
			_description = description;
			_iconFilename = iconFilename;
			_owner = owner;
		}

		/// <summary>
		/// The constructor does not check the handler for null, so whoever runs the command gets
		/// whatever delegate was supplied.
		/// </summary>
		public EventHandler Action
		{
			get { return _action; }
		}

		public string Name
		{
			get { return _name; }
		}

		public string Description
		{
			get { return _description; }
		}

		public string IconFilename
		{
			get { return _iconFilename; }
		}
	}
}
