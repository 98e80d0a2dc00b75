using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Gui.Wizard;
using GartaFen.Core;
using GartaFen.Core.Utils;
using GartaFen.Core.Interfaces;

namespace EaselEditor.Forms
{
	public class EventWizardForm : System.Windows.Forms.Form
	{
		IScriptObject _droppedObject;

		IScriptObject _selectedObject;
		EaselEditor.UserControls.ConfirmPage _confirmPage = new EaselEditor.UserControls.ConfirmPage();
		Wizard _wizard;
		
		System.ComponentModel.Container components = null;

		IScriptExampleCodeProvider _codeProvider;

		#region Results

		public class NewCodeInfo
		{
			GartaFen.Core.Handler _handler;
			string                _newCode;
			
			public NewCodeInfo(GartaFen.Core.Handler handler, string newCode)
			{
				_handler = handler;
				_newCode = newCode;
			}
			
			public GartaFen.Core.Handler Handler
			{
				get { return _handler;  }
				set { _handler = value; }
			}

			public string NewCode
			{
				get { return _newCode;}
				set { _newCode = value;}
			}
		};
		#endregion

		#region Delegates
		public delegate void InsertCodeEventHandler(IScriptObject item, NewCodeInfo[] results);

		public event InsertCodeEventHandler InsertCode;
		#endregion

		public EventWizardForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_confirmPage.ShowFromNext  += new EventHandler(ConfirmPage_ShowFromNext);
			_confirmPage.CloseFromNext += new PageEventHandler(ConfirmPage_CloseFromNext);
		}

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		# endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// This method is required for Windows Form Designer Support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EventWizardForm));
			this._wizard = new Gui.Wizard.Wizard();
			this.SuspendLayout();
			// 
			// _wizard
			// 
			this._wizard.Dock = System.Windows.Forms.DockStyle.Fill;
			this._wizard.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this._wizard.Location = new System.Drawing.Point(0, 0);
			this._wizard.Name = "_wizard";
			this._wizard.Size = new System.Drawing.Size(536, 398);
			this._wizard.TabIndex = 0;
			this._wizard.UsePageStack = true;
			// 
			// EventWizardForm
			// 
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(536, 398);
			this.Controls.Add(this._wizard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EventWizardForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Event Wizard";
			this.ResumeLayout(false);

		}
		#endregion

		#region CodeProvider
		/// <summary>
		/// Must be set before the confirm page is reached, since building the results calls it.
		/// </summary>
		public IScriptExampleCodeProvider CodeProvider
		{
			set { _codeProvider = value; }
		}
		#endregion

		#region Results
		/// <summary>
		/// Rebuilt from the current pages on every read, so changes made after going back are
		/// picked up by the confirm page and by the insert.
		/// </summary>
		public NewCodeInfo[] Results
		{
			get
			{
				ArrayList infos = new ArrayList();
				for (int i = 0, n = _wizard.Pages.Count; i < n; i++)
				{
					WizardPage page = _wizard.Pages[i];
					if (page is UserControls.EventPage)
					{
						UserControls.EventPage eventPage = (UserControls.EventPage)page;
						MethodInfo selectedMethod = eventPage.SelectedMethod;
						if (selectedMethod != null)
						{
							ArrayList parameters = new ArrayList();
							// get the list of parameters
							while (n > i && _wizard.Pages[i + 1] is UserControls.ParameterPage)
							{
								i++;
								UserControls.ParameterPage parameterPage = (UserControls.ParameterPage)_wizard.Pages[i];
								parameters.Add(parameterPage.Selected);
							}

							// Each event page with a chosen method consumes the parameter pages
							// right after it, in order, as the call's arguments.
							string code = _codeProvider.RunMethod
								(
								_droppedObject.Name,
								selectedMethod.Name,
								(string[])parameters.ToArray(typeof(string))
								);

							NewCodeInfo info = new NewCodeInfo(eventPage.Handler, code);
							infos.Add(info);
						}
					}
					else if (page is UserControls.ParameterPage)
					{
						// Parameter pages are only ever inserted directly after an event page and
						// consumed by the loop above, so reaching one here means the page order is
						// out of step.
						Tracer.Error("EventWizardForm: An unexpected ParameterPage was found while getting the results of the wizard");
					}
				}
				return (NewCodeInfo[])infos.ToArray(typeof(NewCodeInfo));
			}
		}
		#endregion

		#region SetupPages
		private void SetupPages()
		{
			// Clearing first lets a repeated call rebuild the pages without duplicates.
			_wizard.Pages.Clear();


            Handler[] handlers = TypeUtils.GetHandlers(_selectedObject, false);

			foreach (Handler handler in handlers)
			{
				UserControls.EventPage  page = new UserControls.EventPage();
				page.DroppedObject		= _droppedObject;
                page.Handler            = handler;
                
                page.ShowFromNext  += new EventHandler(EventPage_ShowFrom);
				page.ShowFromBack  += new EventHandler(EventPage_ShowFrom);
				page.CloseFromNext += new PageEventHandler(EventPage_CloseFromNext);

				_wizard.Pages.Add(page);
			}
			
			// The confirm page is always last, after one event page per handler of the target.
			_wizard.Pages.Add(_confirmPage);

			EaselEvents.SelectScriptObjects(new IScriptObject[] { _selectedObject });
        }
		#endregion

		#region Event_CloseFromNext
		void EventPage_CloseFromNext(object sender, PageEventArgs e)
		{
            UserControls.EventPage eventPage = _wizard.Page as UserControls.EventPage;
            if (eventPage != null)
			{
                // IndexOf gives -1 when the page is not in the list, which makes index 0 and skips
                // the removal.
                int index = _wizard.Pages.IndexOf(eventPage) + 1;
				if (index != 0)
				{
					// Removes the parameter pages left from an earlier pass, so going back and
					// picking another method never leaves stale arguments behind.
					while (index < _wizard.Pages.Count && _wizard.Pages[index] is UserControls.ParameterPage)
					{
						_wizard.Pages.RemoveAt(index);
					}
				}
                
                MethodInfo selectedMethod = eventPage.SelectedMethod;
                if (selectedMethod != null)
                {
                    ParameterInfo[] parameters = selectedMethod.GetParameters();

				    // Only single-parameter methods taking a BaseScriptObject get a parameter
				    // page; other methods get none.
				    if (parameters.Length > 0 && parameters.Length == 1)
				    {
					    ParameterInfo parameter	 = parameters[0];
					    string        type		 = parameter.ParameterType.FullName;
					    switch (type)
					    {
						    case "GartaFen.Core.BaseScriptObject":
						    {
							    UserControls.ParameterPage	page = new UserControls.ParameterPage();
							    page.SetText(selectedMethod.Name, parameter.Name, TypeUtils.GetParameterDescription(parameter));
							    page.DropBoxType     = typeof(BaseScriptObject);
							    page.DropBoxHelpText = "Drop an Audio, Image, Video etc here";
							    
							    // Next stays disabled on this page until the page raises
							    // EnableNext.
							    page.ShowFromNext += new EventHandler(ParamPage_ShowFromNext);
							    page.EnableNext   += new EventHandler(ParamPage_EnableNext);

							    int i = e.PageIndex;
							    _wizard.Pages.Insert(i ,page);
							    break;
						    }
					    }
				    }
                }
			}
		}
		#endregion

		#region Event_ShowFrom
		void EventPage_ShowFrom(object sender, EventArgs e)
		{
			// The cast holds because this handler is attached only to event pages.
			UserControls.EventPage page = (UserControls.EventPage)_wizard.Page;

			EaselEvents.SelectEventInEventWindow(page.Handler.Name);
		}
		#endregion

		#region Start
		public bool Start(IScriptObject item, IScriptObject droppedObject)
		{
			Type type = droppedObject.GetType();

			MethodInfo[] methodInfos = TypeUtils.GetMethods(type, false);

			// Returns false and closes without showing when the dropped object's type has no
			// methods to call.
			if (methodInfos.Length == 0)
			{
				Close();
				return false;
			}

			Text = "Event Wizard for " + item.Name;
			_selectedObject = item;

			_droppedObject = droppedObject;
			SetupPages();

			Show();

			return true;
		}
		#endregion

		#region Confirm_ShowFromNext
		void ConfirmPage_ShowFromNext(object sender, EventArgs e)
		{
			// Recomputed on each arrival, so the confirmation matches the current page choices.
			_confirmPage.Results = Results;
		}
		#endregion

		#region Confirm_CloseFromNext
		void ConfirmPage_CloseFromNext(object sender, PageEventArgs e)
		{
			// Check object exist and it is the dropped one object
			IScriptObject drop = MediascapeManager.Mediascape.GetScriptObject(_droppedObject.Name);

			// The name lookup finds removal, and the reference comparison finds a different object
			// now holding the same name.
			if (drop != null && drop == _droppedObject)
			{
				if (InsertCode != null)
				{
					InsertCode(_selectedObject, Results);
				}
			}
			else
			{
				MessageBox.Show(string.Format("The target object {0} has been removed or renamed. Please run the wizard again", _droppedObject.Name));
			}
		}
		#endregion

		#region ParamPage_EnableNext
		void ParamPage_EnableNext(object sender, EventArgs e)
		{
			_wizard.NextEnabled = true;
		}
		#endregion

		void ParamPage_ShowFromNext(object sender, EventArgs e)
		{
			_wizard.NextEnabled = false;
		}
	}
}
