using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using GartaFen.Attributes.Type;
using GartaFen.Core.Interfaces;

namespace GartaFen.Core
{

	/// <summary>
	/// Class that uses the ExpandableObjectConverter to allow type converter to Work - without it, it wasn't showing up as expandable under the PropertyGrid
	/// </summary>
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class Handler
	{
		private string _name;

		/// <summary>
		/// Overrides the default parameters
		/// </summary>
		private Parameter[] _parameters = new Parameter[0];

		private string _code = "";

		private string _description = "";

		public Handler()
		{
		}

		public Handler(string name)
		{
			_name = name;
		}

		/// <summary>
		/// Gets or sets the Parameters
		/// </summary>
		[XmlIgnore]
		public Parameter[] Parameters
		{
			get
			{
				return _parameters;
			}
			set
			{
				_parameters = value;
			}
		}

		[XmlIgnore]
		public string Name
		{
			get
			{
				// Unnamed handlers fail fast on read, so the name must be set before the handler
				// is invoked or registered.
				if(_name != null)
					return _name;
				else
					throw new ArgumentNullException("Name", "Handler object: you must set the name of the handler before using, e.g. in the 'Set' method of the property");
			}
			set
			{
				_name = value;
			}
		}

		public string Code
		{
			get
			{
				return _code;
			}
			set
			{
				// Null becomes "", so Code is never null once set through this property.
				if(value != null)
					_code = value;
				else
					_code = "";
			}
		}

		[XmlIgnore]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}
		
		/// <summary>
		/// This method is called when the Handler is invoked.
		/// </summary>
		public void Invoke(IScriptObject ob, params object[] parameters)
		{
			if(BeforeInvoke != null)
				BeforeInvoke(this, new HandlerInvokedEventArgs(ob, parameters));

			if(Invoked != null)
				Invoked(this, new HandlerInvokedEventArgs(ob, parameters));
		}

		public static event EventHandler Invoked;
		public static event EventHandler BeforeInvoke;


		/// <summary>
		///Info for indivdual Parameters 
		/// </summary>
		public class Parameter
		{
			private Type type;
			private string name;
			private string description = "";

			public Parameter(string name, Type type, string description)
			{
				this.type = type;
				this.name = name;
				this.description = description;
			}

			public Type Type
			{
				get{return type;}
			}
			public string Name
			{
				get{return name;}
			}

			public string Description
			{
				get{return description;}
			}
		}

		/// <summary>
		/// A class that describes the data associated with an Easel HandlerInvoked Event.
		/// </summary>
		public class HandlerInvokedEventArgs : EventArgs
		{
			public HandlerInvokedEventArgs(IScriptObject owner, object[] parameters)
			{
				_parameters = parameters;
				_owner = owner;
			}



			private object[] _parameters;
			private IScriptObject _owner;

			/// <summary>
			/// Gets the array of parameter objects to pass to a Mediascape Method
			/// </summary>
			public object[] ParameterValues
			{
				get
				{
					return _parameters;
				}
			}

			/// <summary>
			/// Gets a reference to the script object wishing to excute a Mediascape Method
			/// </summary>
			public IScriptObject Owner
			{
				get
				{
					return _owner;
				}
			}
		}
	}

}
