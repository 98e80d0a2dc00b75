/*
 * Wraps a Flash movie file as a script object that plays through the nearest FlashMovies ancestor
 * in the object tree. GetPlayer walks up the Parent links to find that player. Load, Unload, the
 * Playing status and the ActionScript calls all go through it, and script calls only reach the
 * movie while the player's CurrentMovie is this object. The constructor sets up an OnFSCommand
 * handler with Command and Parameters arguments and one Preview editor command, which DoubleClick
 * also runs. The deprecated Play and Stop report an error and then forward to Load or Unload,
 * while Pause only reports.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using GartaFen.Attributes.Type;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Editor;
using GartaFen.Media.Controls;

namespace GartaFen.Media.Flash {
	[Description("A Flash Movie File")]
	[ProjectIcon("flashmovie.gif", "flashmovie32.gif")]
	[ImportFile("Flash", "Import Flash Movies into the project", new string[]{"swf"}, "flashMovie.gif")]
	public class FlashMovie : RenamableScriptObject,IFileBased, IEditorCommands {
		public FlashMovie() {
			_onFSCommand = new Handler("OnFSCommand");
			_onFSCommand.Description = "This event is triggered when a fscommand() method is run in this Flash Movie.  This technique is used to send information from Flash into the Mediascape";
			_onFSCommand.Parameters = new Handler.Parameter[] {
				new Handler.Parameter("Command", typeof(string), "The name of the command sent from Flash"),
				new Handler.Parameter("Parameters", typeof(string[]), "The (optional) list of parameters as a list of strings")
			};

			// This is a one-element array, and DoubleClick depends on index 0 being the Preview
			// command.
			_commands = new CommandEntry[1];
			_commands[0]  = new CommandEntry("Preview", new EventHandler((o, e) => {
				// The path is resolved each time the command runs, not when it is built, so the
				// preview uses the current Datafile.
				string path = _filename.GetAbsolutePath(this);

				HtmlPreviewForm form = new HtmlPreviewForm();
				// Setting Owner ties the preview window to the main form, so it stays above it and
				// closes with it.
				form.Owner = GartaFen.Core.Utils.GuiUtils.MainForm;
				form.HtmlFile = path;
				form.Show();
			}), "Preview this Flash Movie", "flashmovie.gif", this);
		}

		// Starts at the direct parent and returns the first FlashMovies ancestor it finds. It
		// returns null at the root, so callers must allow for a missing player.
		protected FlashMovies GetPlayer() {
			IScriptObject parent = Parent;
			while (parent != null) {
				if (parent is FlashMovies) {
					return (FlashMovies) parent;
				}
				parent = parent.Parent;
			}
			return null;
		}

		private Handler _onFSCommand;
		[Browsable(false)]
		[Description("This event is triggered when the fscommand method is used within this flash movie.  This technique is used to send notifications and data from the flash movie to the mediascape")]
		public Handler OnFSCommand {
			get {
				return _onFSCommand;
			}
			set {
				// Only Code is taken from the assigned handler, which keeps the constructor's
				// name, description and parameter list.
				_onFSCommand.Code = value.Code;
			}
		}

		private RequiredFile _filename = new RequiredFile();
		[Description("The filename of the flash movie file")]
			public RequiredFile Datafile {
			get {
				return _filename;
			}
			set {
				// Unlike the handlers, the whole RequiredFile object is replaced here.
				_filename = value;
			}
		}

		[Category("Status")]
		[Description("true if this movie is currently loaded")]
		[TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
		[Editor(typeof(GartaFen.EditorLib.CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public bool Playing {
			get {
				try {
					// Without a FlashMovies ancestor GetPlayer returns null, so this throws and
					// the catch reports false.
					return (GetPlayer().CurrentMovie == this);
				}
				catch (Exception) {
					// An Exception happens when we're running from a script because the 'Unloaded' event is thrown before the post-processing is done, so the FlashMovie parent doesn't exist, causing the playing property to fail
					return false;
				}
			}
		}
		[Category("Status")]
		[Browsable(false)]
		[Description("Will always return false")]
		[DepreciatedAttribute]
		[TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
		[Editor(typeof(GartaFen.EditorLib.CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public bool Paused {
			get {
				return false;
			}
		}

		[Description("Runs a function in ActionScript that takes parameters")]
		public void RunActionScriptWithParams(string name, params object[] parameters) {
			FlashMovies player = GetPlayer();
			if (player != null) {
				// A shared player may hold a different movie. In that case the call is dropped
				// with a warning rather than sent to it. With no player at all, nothing is logged.
				if (player.CurrentMovie == this) {
					player.RunFunction(name, (object[])parameters);
				}
				else {
					Tracer.Warning("FlashMovie {0} is not loaded, RunActionScriptWithParams ignored", Name);
				}
			}
		}
		[Description("Runs a function in ActionScript")]
		public void RunActionScript(string name) {
			FlashMovies player = GetPlayer();
			if (player != null) {
				if (player.CurrentMovie == this) {
					player.RunFunction(name, new object[0]);
				}
				else {
					Tracer.Warning("FlashMovie {0} is not loaded, RunActionScript ignored", Name);
				}
			}
		}

		[Description("Please use 'Load'")]
		[DepreciatedAttribute]
		[Browsable(false)]
		public void Play() {
			DepreciatedAttribute.Error("FlashMovie.Play", "FlashMovie.Load");
			// After reporting, Load still runs, so calls to Play keep loading the movie.
			Load();
		}
		[Description("Unloads this flash movie from memory.  If you call Load with a different flash movie, you don't need to call Unload first.")]
		public void Unload() {
			FlashMovies player = GetPlayer();
			if (player != null) {
				// With no player the call does nothing.
				player.Unload(this);
			}
		}
		[Description("Loads the flash movie")]
		public void Load() {
			FlashMovies player = GetPlayer();
			string path = "file://" + _filename.GetAbsolutePath(this);
			player.Load(path, this);
		}
		[Browsable(false)]
		[Description("Use unload instead")]
		[DepreciatedAttribute]
		public void Stop() {
			DepreciatedAttribute.Error("FlashMovie.Stop", "FlashMovie.Unload");
			Unload();
		}
		[Browsable(false)]
		[DepreciatedAttribute]
		[Description("Has no effect")]
		public void Pause() {
			// Only the report happens, and the movie's state is untouched.
			DepreciatedAttribute.Error("FlashMovie.Pause");
		}
		private CommandEntry[] _commands;
		[XmlIgnore]
		[Browsable(false)]
		public CommandEntry[] Commands {
			get {
				return _commands;
			}
		}
		// Runs the Preview command with this movie as sender and empty event arguments.
		[Browsable(false)]
		public void DoubleClick() {
			// Allow the mouse-over commands to be used to create items
			_commands[0].Action(this, EventArgs.Empty);
		}
	}
}
