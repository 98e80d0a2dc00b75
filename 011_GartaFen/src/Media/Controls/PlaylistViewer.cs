/*
 * A Windows Forms control that mirrors a Playlist: each item the playlist reports as added becomes
 * a node in the tree view, and on a skip the first node is moved into the "now playing" panel with
 * its icon and name. Clicking the skip picture runs the current item's finished handler, marks it
 * played and calls the playlist's Skip. The panel itself changes only when the playlist raises its
 * Skipped event. Labels are re-translated when the language changes, and that subscription is
 * removed on dispose.
 */
using System.Drawing;
using System.Windows.Forms;

using System.ComponentModel;
using GartaFen.Core.Utils;

namespace GartaFen.Media.Controls {
	public class PlaylistViewer : UserControl {
		private System.Windows.Forms.Label _uiNowPlayingLabel;
		private System.Windows.Forms.TreeView _uiPlaylist;
		private System.Windows.Forms.Label _uiPlaylistLabel;
		private Playlist _playlist;
		public Playlist Playlist{
			get{ return _playlist;}
			// Assigning a playlist subscribes to its clear, skip and add events, so the tree only
			// shows items added after this point.
			set {
				_playlist = value;
				_playlist.Cleared += new System.EventHandler(Playlist_Cleared);
				_playlist.Skipped += new System.EventHandler( Playlist_Skipped );
				_playlist.ItemAdded += new Playlist.AddedEventHandler( Playlist_ItemAdded );
			}
		}
		private System.Windows.Forms.Label _uiPlayingName;
		private System.Windows.Forms.PictureBox _uiPlayingIcon;
		private System.Windows.Forms.Panel _nowPlayingPanel;
		private System.Windows.Forms.PictureBox _uiSkip;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Guards Dispose so the event unsubscription and the components disposal run only once.
		/// </summary>
		private bool _disposed = false;
		protected override void OnPaintBackground(  PaintEventArgs pevent ) {
			GuiUtils.DrawTabPaneBackground( pevent.Graphics, Width, Height );
		}
		public PlaylistViewer(){
			InitializeComponent();
			// The tree shares the project icon list, so the indexes from GetImageIndexForType and
			// the lookup in Playlist_Skipped refer to the same images.
			_uiPlaylist.ImageList = EditorLib.ProjectIcons.Instance.ImageList;

			_uiNowPlayingLabel.TextAlign = ContentAlignment.BottomLeft;
			_uiPlaylist.HideSelection = false;
			_uiPlaylistLabel.TextAlign = ContentAlignment.BottomLeft;			
			_nowPlayingPanel.DockPadding.All = 2;
			_nowPlayingPanel.BorderStyle = BorderStyle.Fixed3D;
			_uiPlayingName.TextAlign = ContentAlignment.MiddleLeft;
			_uiPlaylistLabel.BackColor = Color.Transparent;
			_uiNowPlayingLabel.BackColor = Color.Transparent;
			label1.TextAlign = ContentAlignment.MiddleRight;
			Core.EaselEvents.LanguageChange += new Core.EaselEvents.LanguageChangeEventHandler( this.EaselEvents_LanguageChanged );
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && !_disposed) {
				_disposed = true;
				// Removes the handler added in the constructor so language changes no longer reach
				// a disposed control.
				Core.EaselEvents.LanguageChange -= new Core.EaselEvents.LanguageChangeEventHandler( this.EaselEvents_LanguageChanged );
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent(){
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaylistViewer));
			this._uiNowPlayingLabel = new System.Windows.Forms.Label();
			this._uiPlaylist = new System.Windows.Forms.TreeView();
			this._uiPlaylistLabel = new System.Windows.Forms.Label();
			this._nowPlayingPanel = new System.Windows.Forms.Panel();
			this._uiPlayingName = new System.Windows.Forms.Label();
			this._uiPlayingIcon = new System.Windows.Forms.PictureBox();
			this._uiSkip = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this._nowPlayingPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _uiNowPlayingLabel
			// 
			this._uiNowPlayingLabel.BackColor = System.Drawing.SystemColors.Control;
			this._uiNowPlayingLabel.Location = new System.Drawing.Point(0, 0);
			this._uiNowPlayingLabel.Name = "_uiNowPlayingLabel";
			this._uiNowPlayingLabel.Size = new System.Drawing.Size(150, 16);
			this._uiNowPlayingLabel.Text = "Now Playing";
			// 
			// _uiPlaylist
			// 
			this._uiPlaylist.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left 
				| System.Windows.Forms.AnchorStyles.Right;
			this._uiPlaylist.Location = new System.Drawing.Point(3, 64);
			this._uiPlaylist.Name = "_uiPlaylist";
			this._uiPlaylist.ShowLines = false;
			this._uiPlaylist.ShowPlusMinus = false;
			this._uiPlaylist.ShowRootLines = false;
			this._uiPlaylist.Size = new System.Drawing.Size(144, 100);
			this._uiPlaylist.TabIndex = 4;
			// 
			// _uiPlaylistLabel
			// 
			this._uiPlaylistLabel.BackColor = System.Drawing.SystemColors.Control;
			this._uiPlaylistLabel.Location = new System.Drawing.Point(0, 48);
			this._uiPlaylistLabel.Name = "_uiPlaylistLabel";
			this._uiPlaylistLabel.Size = new System.Drawing.Size(100, 16);
			this._uiPlaylistLabel.Text = "Playlist";
			// 
			// _nowPlayingPanel
			// 
			this._nowPlayingPanel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this._nowPlayingPanel.Controls.Add(this._uiPlayingName);
			this._nowPlayingPanel.Controls.Add(this._uiPlayingIcon);
			this._nowPlayingPanel.Location = new System.Drawing.Point(3, 16);
			this._nowPlayingPanel.Name = "_nowPlayingPanel";
			this._nowPlayingPanel.Size = new System.Drawing.Size(144, 24);
			// 
			// _uiPlayingName
			// 
			this._uiPlayingName.Dock = System.Windows.Forms.DockStyle.Fill;
			this._uiPlayingName.Location = new System.Drawing.Point(20, 0);
			this._uiPlayingName.Name = "_uiPlayingName";
			this._uiPlayingName.Size = new System.Drawing.Size(124, 24);
			// 
			// _uiPlayingIcon
			// 
			this._uiPlayingIcon.Dock = System.Windows.Forms.DockStyle.Left;
			this._uiPlayingIcon.Location = new System.Drawing.Point(0, 0);
			this._uiPlayingIcon.Name = "_uiPlayingIcon";
			this._uiPlayingIcon.Size = new System.Drawing.Size(20, 24);
			// 
			// _uiSkip
			// 
			this._uiSkip.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._uiSkip.Image = ((System.Drawing.Image)(resources.GetObject("_uiSkip.Image")));
			this._uiSkip.Location = new System.Drawing.Point(128, 43);
			this._uiSkip.Name = "_uiSkip";
			this._uiSkip.Size = new System.Drawing.Size(20, 20);
			this._uiSkip.Click += new System.EventHandler(this.OnSkip);
			// 
			// label1
			// 
			this.label1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.label1.BackColor = System.Drawing.SystemColors.Control;
			this.label1.Location = new System.Drawing.Point(96, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(29, 16);
			this.label1.Text = "Skip";
			// 
			// PlaylistViewer
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.label1);
			this.Controls.Add(this._uiSkip);
			this.Controls.Add(this._nowPlayingPanel);
			this.Controls.Add(this._uiNowPlayingLabel);
			this.Controls.Add(this._uiPlaylist);
			this.Controls.Add(this._uiPlaylistLabel);
			this.Name = "PlaylistViewer";
			this.Size = new System.Drawing.Size(150, 168);
			this._nowPlayingPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private void EaselEvents_LanguageChanged( ) {
			// The English designer texts double as lookup keys for the translated strings.
			this._uiNowPlayingLabel.Text = Core.LanguageEngine.GetString( "Now Playing" );
			this._uiPlaylistLabel.Text = Core.LanguageEngine.GetString( "Playlist" );
			this.label1.Text = Core.LanguageEngine.GetString( "Skip" );
			this.Invalidate( ClientRectangle );
		}
		private void Playlist_ItemAdded(Core.Interfaces.IPlaylistItem item ){
			if(item == null) return;
			TreeNode addedNode = new TreeNode();
			addedNode.Text = item.Name;
			// Both indexes are set to the same value so a selected node keeps its icon;
			// Playlist_Skipped reads SelectedImageIndex.
			addedNode.SelectedImageIndex = addedNode.ImageIndex = EditorLib.ProjectIcons.Instance.GetImageIndexForType( item.GetType() );
			_uiPlaylist.Nodes.Add( addedNode );			
		}
		private void Playlist_Skipped(  object sender, System.EventArgs e ) {			
			// The panel is blanked first, so a skip on an empty tree leaves it empty.
			_uiPlayingIcon.Image = null;
			_uiPlayingName.Text = "";
			// Nodes are appended in arrival order, so node 0 is the oldest queued item and becomes
			// the one now playing.
			if( _uiPlaylist.Nodes.Count > 0 ) {
				TreeNode rootNode = _uiPlaylist.Nodes[ 0 ];
				_uiPlaylist.Nodes.RemoveAt( 0 );
				_uiPlayingIcon.Image  =	EditorLib.ProjectIcons.Instance.ImageList.Images[ rootNode.SelectedImageIndex ];
				_uiPlayingName.Text = rootNode.Text;
			}
		}
		private void Playlist_Cleared(  object sender, System.EventArgs e ) {
			_uiPlaylist.Nodes.Clear();			
		}

		private void OnSkip( object sender, System.EventArgs e ) {
			if( _playlist == null ) return;
			Core.Interfaces.ISequenceable toSkip = _playlist.NowPlaying;
			if( toSkip != null ) {
				// OnFinished is looked up on the runtime type; if the type has no such property,
				// no handler runs. If it has one, its value must be a Core.Handler or the cast
				// throws.
				System.Reflection.PropertyInfo onFinishedInfo =  toSkip.GetType().GetProperty( "OnFinished" );
				if( onFinishedInfo != null ) {
					Core.Handler h = ( Core.Handler )onFinishedInfo.GetValue( toSkip, null );
					if( h != null )h.Invoke( toSkip );
				}
				toSkip.SetPlayed( true );
				_playlist.Skip( );
			}
		}
	}
}
