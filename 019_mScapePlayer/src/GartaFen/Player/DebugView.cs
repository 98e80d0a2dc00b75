using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace GartaFen.Player
{
	/// <summary>
	/// Summary description for DebugView.
	/// </summary>
	public class DebugView : Control
	{
		private Button _uiInvokeHandler;
		private Button _UIRunMethod;
		private TreeView _uiTree;
		private TextBox _uiOutput;
		private Button _uiProperties;
		private int _lineHeight = Screen.PrimaryScreen.Bounds.Height/16;
		private Timer _traceTimer;
		private bool _fullScreenTrace = false;
		private MenuItem _fullScreenTraceMenu;
		private int _maxTraceLength = 10000;
		private bool _disposed;

		public DebugView()
		{
			this.InitializeComponent();
			_traceTimer.Enabled = true;
			_uiTree.LostFocus += new EventHandler(this.Tree_LostFocus);
			_uiTree.GotFocus += new EventHandler(this.Tree_GotFocus);
			LayoutChanged();
			//Language changes
			EaselEvents.LanguageChange += new EaselEvents.LanguageChangeEventHandler(EaselEvents_LanguageChanged);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && !_disposed)
			{
				_traceTimer.Dispose();
                _disposed = true;
                UiTree.Dispose();
			}
			//Language changes
			EaselEvents.LanguageChange -= new EaselEvents.LanguageChangeEventHandler(EaselEvents_LanguageChanged);
			base.Dispose(disposing);
		}


		private void EaselEvents_LanguageChanged()
		{
			this.Text = LanguageEngine.GetString("Debug");
			_uiInvokeHandler.Text = LanguageEngine.GetString("Events");
			_UIRunMethod.Text = LanguageEngine.GetString("Actions");
			_uiProperties.Text = LanguageEngine.GetString("Properties");
			if (_fullScreenTrace)
			{
				_fullScreenTraceMenu.Text = LanguageEngine.GetString("Half Screen Trace");
			}
			else
			{
				_fullScreenTraceMenu.Text = LanguageEngine.GetString("Full Screen Trace");
			}

			this.Invalidate(this.ClientRectangle);
		}

		// Required designer method - do not edit.
		private void InitializeComponent()
		{
			this.Text = LanguageEngine.GetString("Debug");
			this._uiInvokeHandler = new System.Windows.Forms.Button();
			this._uiTree = new System.Windows.Forms.TreeView();
			this._UIRunMethod = new System.Windows.Forms.Button();
			this._uiOutput = new System.Windows.Forms.TextBox();
			this._uiProperties = new System.Windows.Forms.Button();
			this._traceTimer = new System.Windows.Forms.Timer();

			/// 
			/// _uiInvokeHandler
			/// 
			this._uiInvokeHandler.Location = new System.Drawing.Point(0, 160);
			this._uiInvokeHandler.Size = new System.Drawing.Size(80, 20);
			this._uiInvokeHandler.Text = LanguageEngine.GetString("Events");
			this._uiInvokeHandler.Click += new EventHandler(this._uiRunHandler_Click);
			this._uiInvokeHandler.LostFocus += new System.EventHandler(this._uiChild_LostFocus);
			this._uiInvokeHandler.GotFocus += new System.EventHandler(this._uiChild_GotFocus);

			/// 
			/// _uiTree
			/// 
			this._uiTree.ImageIndex = -1;
			this._uiTree.SelectedImageIndex = -1;
			this._uiTree.Size = new Size(240, 160);
			this._uiTree.LostFocus += new System.EventHandler(this._uiChild_LostFocus);
			this._uiTree.GotFocus += new System.EventHandler(this._uiChild_GotFocus);

			/// 
			/// _UIRunMethod
			/// 
			this._UIRunMethod.Location = new System.Drawing.Point(80, 160);
			this._UIRunMethod.Size = new System.Drawing.Size(88, 20);
			this._UIRunMethod.Text = LanguageEngine.GetString("Actions");
			this._UIRunMethod.Click += new EventHandler(this._uiRunMethod_Click);
			this._UIRunMethod.LostFocus += new System.EventHandler(this._uiChild_LostFocus);
			this._UIRunMethod.GotFocus += new System.EventHandler(this._uiChild_GotFocus);

			/// 
			/// _uiOutput
			/// 
			this._uiOutput.Font = new Font("Microsoft Sans Serif", (float)7, FontStyle.Regular);
			// The buttons, one line high (a sixteenth of the screen), take the trace box's font, whose line fits.
			this._uiInvokeHandler.Font = this._UIRunMethod.Font = this._uiProperties.Font = this._uiOutput.Font;
			this._uiOutput.Location = new System.Drawing.Point(0, 176);
			this._uiOutput.Multiline = true;
			this._uiOutput.Size = new System.Drawing.Size(240, 96);
			this._uiOutput.Text = "";
			this._uiOutput.ScrollBars = ScrollBars.Vertical;
			this._uiOutput.LostFocus += new System.EventHandler(this._uiChild_LostFocus);
			this._uiOutput.GotFocus += new System.EventHandler(this._uiChild_GotFocus);

			/// 
			/// _uiProperties
			/// 
			this._uiProperties.Location = new System.Drawing.Point(168, 160);
			this._uiProperties.Text = LanguageEngine.GetString("Properties");
			this._uiProperties.Click += new System.EventHandler(this._uiProperties_Click);
			this._uiProperties.LostFocus += new System.EventHandler(this._uiChild_LostFocus);
			this._uiProperties.GotFocus += new System.EventHandler(this._uiChild_GotFocus);

			/// 
			/// _traceTimer
			/// 
			this._traceTimer.Interval = 1000;
			this._traceTimer.Tick += new System.EventHandler(this._traceTimer_Tick);

			this.ContextMenu = new ContextMenu();

			this._fullScreenTraceMenu = new MenuItem();
			this._fullScreenTraceMenu.Text = LanguageEngine.GetString("Full Screen Trace");
			this._fullScreenTraceMenu.Click += new System.EventHandler(this.menu_Click);
			this.ContextMenu.MenuItems.Add(this._fullScreenTraceMenu);

			this.Controls.Add(this._uiProperties);
			this.Controls.Add(this._uiInvokeHandler);
			this.Controls.Add(this._UIRunMethod);
			this.Controls.Add(this._uiOutput);
			this.Controls.Add(this._uiTree);
		}

		private void Tree_GotFocus(object sender, System.EventArgs e)
		{
			if (_uiTree.SelectedNode != null)
			{
				_uiTree.SelectedNode.BackColor = Color.White;
				_uiTree.SelectedNode.ForeColor = Color.Black;
			}
		}

		private void Tree_LostFocus(object sender, System.EventArgs e)
		{
			if (_uiTree.SelectedNode != null)
			{
				_uiTree.SelectedNode.BackColor = Color.DarkBlue;
				_uiTree.SelectedNode.ForeColor = Color.White;
			}
		}

		private void _uiChild_LostFocus(object sender, System.EventArgs e)
		{
			foreach (Control c in this.Controls)
			{
				if (c.Focused) return; 
			}
			if (this.Focused) return;
			_traceTimer.Enabled = false;
		}

		private void _uiChild_GotFocus(object sender, System.EventArgs e)
		{
			if (!_traceTimer.Enabled) _traceTimer.Enabled = true;
		}

		private void LayoutChanged()
		{
			if (!_fullScreenTrace)
			{
				this._uiTree.Size = new Size(this.Width, this.Height/2);
				this._uiOutput.Location = new Point(0,this.Height/2 + _lineHeight);
				this._uiOutput.Size = new Size(this.Width, this.Height/2 - _lineHeight);

				this._uiInvokeHandler.Show();
				this._uiProperties.Show();
				this._UIRunMethod.Show();
				this._uiTree.Show();

				this._UIRunMethod.Size = new Size(this.Width/3, _lineHeight);
				this._UIRunMethod.Location = new Point(this.Width/3, this.Height/2);

				this._uiProperties.Size = new Size(this.Width - 2*(this.Width/3), _lineHeight);
				this._uiProperties.Location = new Point(2*(this.Width/3), this.Height/2);

				this._uiInvokeHandler.Size = new Size(this.Width/3, _lineHeight);
				this._uiInvokeHandler.Location = new Point(0,this.Height/2);
			}
			else
			{
				this._uiOutput.Location = new Point(0,0);
				this._uiOutput.Size = new Size(this.Width, this.Height);

				this._uiInvokeHandler.Hide();
				this._uiProperties.Hide();
				this._UIRunMethod.Hide();
				this._uiTree.Hide();
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			foreach (Control c in this.Controls)
			{
				if (c.Focused)
				{
					base.OnLostFocus(e);
					return; 
				}
			}
			_traceTimer.Enabled = false;
			base.OnLostFocus(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			this._traceTimer_Tick(this, EventArgs.Empty);
			_traceTimer.Enabled = true;
			base.OnGotFocus(e);
		}

		protected override void OnResize(EventArgs e)
		{
			LayoutChanged();
			base.OnResize (e);
		}

		private void _traceTimer_Tick(object sender, EventArgs e)
		{
			if (Tracer.HasTraces)
			{
				StringBuilder sb = new StringBuilder(_uiOutput.Text);
				Tracer.TraceObject[] tos = Tracer.GetTraces();
				foreach (Tracer.TraceObject to in tos)
				{
					sb.Append(to.Line);
					sb.Append("\r\n");
				}
				if (sb.Length > _maxTraceLength)
				{
					sb.Remove(0, _maxTraceLength/2);
				}
				_uiOutput.Text = sb.ToString();
				_uiOutput.SelectionStart = _uiOutput.Text.Length-3;
				_uiOutput.SelectionLength = 1;
				_uiOutput.ScrollToCaret();
			}
		}

		private void _uiProperties_Click(object sender, System.EventArgs e)
		{
			TreeNode selectedNode = _uiTree.SelectedNode;
			if (selectedNode != null)
			{
				IScriptObject scriptObject = selectedNode.Tag as IScriptObject;
				if (scriptObject != null) 
				{
					PropertyGridForm pgf = new PropertyGridForm();
					pgf.Size = this.Size;
					pgf.SelectedObject = scriptObject;
					PlayerObjectAccess.DontShowTaskBar();//on ce, don't show tasbar when dialog is up
					pgf.ShowDialog();
					pgf.Dispose();
				}
			}
			this.Focus();
		}

		private void _uiRunHandler_Click(object sender, System.EventArgs e)
		{
			TreeNode selectedNode = _uiTree.SelectedNode;
			if (selectedNode != null)
			{
				IScriptObject scriptObject = selectedNode.Tag as IScriptObject;
				if (scriptObject != null) 
				{
					HandlersDialog hd = new HandlersDialog(scriptObject);
					hd.Size = this.Size;
					PlayerObjectAccess.DontShowTaskBar();//on ce, don't show tasbar when dialog is up
					if (hd.ShowDialog() == DialogResult.OK)
					{
						if (hd.SelectedHandler != null)
						{
							hd.SelectedHandler.Invoke(scriptObject, new object[hd.SelectedHandler.Parameters.Length]);
						}
					}
					hd.Dispose();
				}
				this.Focus();
			}
		}

		private void _uiRunMethod_Click(object sender, System.EventArgs e)
		{
			TreeNode selectedNode = _uiTree.SelectedNode;
			if (selectedNode != null)
			{
				IScriptObject scriptObject = selectedNode.Tag as IScriptObject;
				if (scriptObject != null) 
				{
					MethodsDialog md = new MethodsDialog(scriptObject);
					md.Size = this.Size;
					PlayerObjectAccess.DontShowTaskBar();//on ce, don't show tasbar when dialog is up
					if (md.ShowDialog() == DialogResult.OK)
					{
						if (md.SelectedMethod != null)
						{
							try
							{
								md.SelectedMethod.Invoke(scriptObject, new object[md.SelectedMethod.GetParameters().Length]);
							}
							catch (Exception)
							{
								Tracer.Information("Running action '{0}' failed", md.SelectedMethod.Name);
							}
						}
					}
					md.Dispose();
				}
				this.Focus();
			}
		}


		private void menu_Click(object sender, System.EventArgs e)
		{
			if (_fullScreenTrace)
			{
				_fullScreenTrace = false;
				_fullScreenTraceMenu.Text = LanguageEngine.GetString("Full Screen Trace");
			}
			else
			{
				_fullScreenTrace = true;
				_fullScreenTraceMenu.Text = LanguageEngine.GetString("Half Screen Trace");
			}
			LayoutChanged();
		}


        public TreeView UiTree
        {
            get { return _uiTree; }
        }
	}
}
