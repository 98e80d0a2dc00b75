using System;
using System.Reflection;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using Gui.Wizard;

namespace EaselEditor.UserControls
{
	/// <summary>
	/// The event wizard's page for one handler of the target: what the dropped object should do
	/// when that event happens (one of its methods, or nothing).
	/// </summary>
	public class EventPage : WizardPage
	{
		private readonly Header _header = new Header();
		private readonly ListBox _methods = new ListBox();
		private IScriptObject _droppedObject;
		private Handler _handler;

		public EventPage()
		{
			_header.Dock = DockStyle.Top;
			_methods.Dock = DockStyle.Fill;
			Controls.Add(_methods);
			Controls.Add(_header);
		}

		public IScriptObject DroppedObject
		{
			get { return _droppedObject; }
			set
			{
				_droppedObject = value;
				_methods.Items.Clear();
				_methods.Items.Add("(Do nothing)");
				foreach (MethodInfo method in TypeUtils.GetMethods(value.GetType(), false))
				{
					_methods.Items.Add(new MethodItem(method));
				}
				_methods.SelectedIndex = 0;
			}
		}

		public Handler Handler
		{
			get { return _handler; }
			set
			{
				_handler = value;
				_header.Title = string.Format("When {0} happens", value.Name);
				_header.Description = string.Format("Choose what {0} should do. {1}", _droppedObject != null ? _droppedObject.Name : "", value.Description);
			}
		}

		/// <summary>
		/// The chosen method of the dropped object, or null for nothing.
		/// </summary>
		public MethodInfo SelectedMethod
		{
			get
			{
				MethodItem item = _methods.SelectedItem as MethodItem;
				return item == null ? null : item.Method;
			}
		}

		private class MethodItem
		{
			public readonly MethodInfo Method;

			public MethodItem(MethodInfo method)
			{
				Method = method;
			}

			public override string ToString()
			{
				return TypeUtils.MakeFriendlyName(Method.Name);
			}
		}
	}
}
