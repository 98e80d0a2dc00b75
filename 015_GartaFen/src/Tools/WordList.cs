/*
 * Reads a text file, one word per line, into a hash table so that scripts can test whether a word
 * is present without scanning the list. Datafile must be set before Load is called, and lookups
 * see only the words loaded so far. The editor gets a Preview command that opens the file with the
 * program the shell associates with it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using GartaFen.Attributes.Type;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.EditorLib;
using GartaFen.Editor;

using System.ComponentModel;
using System.Xml.Serialization;

namespace GartaFen.Tools
{
	[Description("A long list of words that can be loaded and searched quickly")]
	[ProjectIcon("wordlist.gif","wordlist32.gif")]
	[ImportFile("Word List","Imports lists of words",new string[]{"txt"},"note.gif",false)]
	public class WordList : RenamableScriptObject,ITools,IFileBased,IEditorCommands
	{
		CommandEntry[] _commands;
		public WordList()
		{
			_commands = new CommandEntry[] { new CommandEntry("Preview", new EventHandler(Command_Preview), "Preview this word list", "note.gif", this) };
		}

		void Command_Preview(object sender, EventArgs e)
		{
			string file = Datafile.GetAbsolutePath(this);

			try
			{
				// Starting the file path opens it through its shell association; any failure shows
				// an error box instead of throwing.
				Process.Start(file);
			}
			catch(Exception)
			{
				MessageBoxEx.Show("Could not preview file", "Error opening file for preview. Please check your file associations for this type of image.",MessageBoxEx.Images.Cross,System.Windows.Forms.Form.ActiveForm);
			}
		}

		// Keys are the words; the empty-string values are never read.
		System.Collections.Hashtable _hashTable = new System.Collections.Hashtable();

		public void Load()
		{
			// The table is never cleared, so loading again adds words to the ones already there.
			using (TextReader reader = File.OpenText(_filename.GetAbsolutePath(this)))
			{
				string line;
				do
				{
					line = reader.ReadLine();// read in a line

					// Lines match exactly, including case and whitespace, and an empty line counts
					// as a word. Example: the lines "cat", "cat", "Cat" give two entries.
					if (line != null && !_hashTable.ContainsKey(line))
					{
						_hashTable.Add(line, "");
					}
				}
				while(line!=null);
			}
		}
		RequiredFile _filename = "";
		[Description("The filename of the word list file")]
		public GartaFen.Core.RequiredFile Datafile
		{
			set
			{
				_filename = value;
			}
			get
			{
				return  _filename;
			}
		}
		
		[Description("Returns true if the word exists in the list, otherwise false")]
		public bool WordExists(string name)
		{
			// Passing null throws, because Hashtable rejects a null key.
			return _hashTable.ContainsKey(name);
		}

		[Description("Returns the number of words in the word list")]
		public int ListLength
		{
			// The count of distinct lines loaded, not of lines in the file.
			get	{	return _hashTable.Count;}
		}
		
		#region IEditorCommands Members
		[Browsable(false)]
		[XmlIgnore]
		public CommandEntry[] Commands
		{
			get{return _commands;}
		}
		#endregion

		[Browsable(false)]
		public void DoubleClick()
		{
		}
	}
}
