using System;
using System.Collections;
using System.Xml;

namespace GartaFen.Core
{
	/// <summary>
	/// A simple XML parser design to have one event triggering 
	/// for any tag that can be cancelled if desired.
	/// </summary>
	public class SimpleXMLParser
	{
		//
		//		Implement an event that when triggered indicates if the subject wants to be cancelled.
		//
		public event TagReadEventHandler TagRead;
		public delegate void TagReadEventHandler(SimpleXMLParser parser, string tagName, string parentTagName, CancelRead cancel);

		//
		//		Implement a small class that is allows the parser to communicate back to the host if 
		//		the host wants to cancel and exit the mode.
		//
		public class CancelRead
		{
			public bool Cancel
			{
				get { return _cancel; }
				set { _cancel = value; }
			}
			private bool _cancel;
		}

		//
		//		Private data
		//
		private XmlTextReader	_xmlReader				= null;
		/// <summary>
		/// Holds the names of open non-empty elements, so the top is the parent of the next element
		/// read.
		/// </summary>
		private Stack			_stack					= new Stack();

		public SimpleXMLParser()
		{
		}

		public void Parse(string file)
		{
			_xmlReader	 = new XmlTextReader(file);
			// A null resolver keeps the reader from fetching external DTDs or entities.
			_xmlReader.XmlResolver = null;
			_stack		 = new Stack();

			bool consumed = false;
			while(consumed ? _xmlReader.ReadState == ReadState.Interactive : _xmlReader.Read())
			{
				consumed = false;
				string tagName = _xmlReader.Name;

				switch(_xmlReader.NodeType)
				{
					case XmlNodeType.Element:

						if (TagRead != null)
						{
							CancelRead cancel			= new CancelRead();
							string parent				= "";
							if (_stack.Count > 0)
							{
								parent					= (string)_stack.Peek();
							}
							int line					= _xmlReader.LineNumber;
							int pos						= _xmlReader.LinePosition;

							// The handler runs while the reader sits on the start tag. A cancel
							// closes the file and returns before the tag is pushed.
							TagRead(this, tagName, parent, cancel);
							if (cancel.Cancel)
							{
								_xmlReader.Close();
								return;
							}
							// If the handler read the element, the reader already sits on the next node.
							consumed = _xmlReader.NodeType != XmlNodeType.Element || _xmlReader.LineNumber != line || _xmlReader.LinePosition != pos;
							if (consumed)
							{
								break;
							}
						}
					
						// Empty elements such as <a/> produce no EndElement, so pushing them would
						// leave the stack unbalanced.
						if (!_xmlReader.IsEmptyElement)
						{
							_stack.Push(tagName);
						}

						break;

					case XmlNodeType.EndElement:
						// Throws on an empty stack; an end tag that does not match the top is left
						// alone.
						if ((string)_stack.Peek() == tagName)
						{
							_stack.Pop();
						}
						break;

					case XmlNodeType.Attribute:
						break;

					case XmlNodeType.Text:
						break;
				}
			}

			_xmlReader.Close();
		}

		//
		//		warning: using this may alter or disturb the parser, or it might not...
		//
		public string ReadCurrentElementText()
		{
			try
			{
				// ReadOuterXml moves the reader past the element, so calling it from a handler
				// skips that element's children and its end tag.
				return _xmlReader.ReadOuterXml();
			}
			catch (Exception)
			{
				return "";
			}
		}

		private string StackToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			foreach(string s in _stack)
			{
				sb.Insert(0, " / ");
				sb.Insert(0, s);
			}

			return sb.ToString();
		}
	}
}
