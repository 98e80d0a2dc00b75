/*
 * Converts objects to and from XML by reflection over their public instance properties, writing
 * through XmlTextWriter and reading through XmlTextReader. Writing starts at a Serialize overload
 * and goes into SerializeType, which handles colors, Handler objects, simple values, Hashtables,
 * collections and plain objects; SerializeObject uses SortProperties to split properties into XML
 * attributes and child elements. Deserialize mirrors this: DeserializeType picks a reader routine
 * from the expected type, and DeserializeObject matches attributes and elements to properties by
 * name. Static lists of loaded assemblies and their script-term types are shared by all instances
 * and decide whether item elements carry short or full type names. Most problems go into the
 * per-instance error list rather than being thrown, and each call clears that list first.
 */
using System;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Collections;
using System.Reflection;
using System.Xml.Serialization;
using GartaFen.Core;
using GartaFen.Attributes.Type;
using GartaFen.Core.Utils;

namespace GartaFen.Core
{
	public class XmlSerializer
	{
		//Assemblies whose types have been loaded
		static ArrayList _assemblies = new ArrayList();

		//Every script term type from the above assemblies will be stored here
		//Needed for serializing/deserializing object whose type will be specified as attribute of another property
		static ArrayList _loadedTypes = new ArrayList();

		//Errors encountered while serializing/deserializing will be stored here
		ArrayList _xmlErrors = new ArrayList();

		Type _baseType;

		//If objects would be used for comms. Excludes properties that are not Browsable, so comms doesn't become really long
		bool _forComms;

		///<summary> Returns all types loaded </summary>
		static public Type[] LoadedTypes
		{
			// Copies the shared list into a new array on every call, so changing the returned
			// array leaves the list untouched.
			get{return(Type[]) _loadedTypes.ToArray(typeof(Type));}
		}

		///<summary> Returns the errors encountered while serializing or deserializing </summary>
		public XmlError[] Errors
		{
			// Builds a new array from the current error list on each call.
			get{return(XmlError[]) _xmlErrors.ToArray(typeof(XmlError));}
		}

		///<summary> Create new XMLSerializer with the base object </summary>
		public XmlSerializer(Type type)
		{
			_baseType = type;
			// Registers the executing assembly's script-term types; building further serializers
			// adds nothing, because AddAssemblyTypes skips assemblies it already holds.
			AddAssemblyTypes(Assembly.GetExecutingAssembly()); 
		}

		/// <summary>
		/// Only this overload can set _forComms; the single-argument constructor leaves it false.
		/// </summary>
		public XmlSerializer(Type type, bool forComms)
		{
			_forComms = forComms;
			_baseType = type;
			AddAssemblyTypes(Assembly.GetExecutingAssembly()); 
		}

		///<summary> Save the object to file </summary>
		public virtual void Serialize(string filename, object ob)
		{
			// The writer is closed by the private Serialize overload once the document is written.
			XmlTextWriter writer = new XmlTextWriter(filename, Encoding.UTF8);
			Serialize(writer, ob);
		}

		///<summary> Save  object to a textWriter </summary>
		public void Serialize(TextWriter textWriter, object ob)
		{
			_xmlErrors.Clear();
			if(textWriter == null)
			{
				throw new ArgumentNullException("Please use a non-null TextWriter");
			}
			// The private overload closes this XmlTextWriter after writing, which also closes the
			// caller's TextWriter.
			XmlTextWriter writer = new XmlTextWriter(textWriter);
			Serialize(writer, ob);
		}

		///<summary> Save object to a stream </summary>
		public void Serialize(Stream stream, object ob)
		{
			_xmlErrors.Clear();
			if(stream == null)
			{
				throw new ArgumentNullException("Please use a non-null stream");
			}
			// Streams get ASCII encoding while the file overload uses UTF-8; the stream is closed
			// after writing as well.
			XmlTextWriter writer = new XmlTextWriter(stream, Encoding.ASCII);
			Serialize(writer, ob);
		}
		
		///<summary> Serialize the object to a writer. The object will be named "'classname'" </summary>
		void Serialize(XmlTextWriter w, object ob)
		{
			try
			{
				w.Formatting = System.Xml.Formatting.Indented;
				_xmlErrors.Clear();
				if(w == null)
				{
					throw new ArgumentNullException("Please use a non-null XmlTextWriter");
				}
				if(ob == null)
				{
					throw new ArgumentNullException("Please use a non-null object");
				}
				w.WriteStartDocument();
				// The root element is named after the runtime type's short Name, e.g. an object of
				// class Foo is written as <Foo>...</Foo>.
				SerializeType(w, ob, ob.GetType().Name);
				w.WriteEndDocument();
				w.Flush();
				w.Close();
			}
			catch(IOException IOe)
			{
				_xmlErrors.Add(new XmlError("Error Saving File: " + IOe.Message, 0, XmlError.ErrorTypes.Critical));
			}
		}

		///<summary> General method to serialize an object to XML </summary>
		internal void SerializeType(XmlTextWriter w, object o, string xmlName)
		{
			//If the type is null, just write and empty node
			if(o == null)
			{
				w.WriteElementString(xmlName, "");
				return;
			}

			// Color is checked before the value-type branch, because as a struct it would
			// otherwise be written property by property; only R, G and B are kept.
			if(o is Color)
			{
				Color c = (Color) o;
				// Alpha is dropped: Color.FromArgb(128, 10, 20, 30) is written as "10,20,30" and
				// read back as opaque (255, 10, 20, 30).
				string s = string.Format("{0},{1},{2}", c.R, c.G, c.B);
				SerializeText(w, xmlName, s);
				return;
			}

			if(o is Handler)
			{
				//All custom code should already be handled by the editor.
				//Having this in the file as well wouldn't do any good, just contributes
				//lots of bugs, one occasion I have seen is the code in the file being
				//different from the compiled version on the device.
				Handler hand = o as Handler;
				// Handlers with null or empty Code, and every handler when _forComms is set,
				// produce no element at all; FillInMissingProperty raises no warning when a
				// Handler property is absent on reading.
				if(hand.Code == "" || hand.Code == null || this._forComms)
				{
					return;
				}
				w.WriteStartElement(xmlName);
				SerializeObject(w, o, xmlName);
				w.WriteEndElement();
				return;
			}

			Type type = o.GetType();
			//Deal withs types that don't have attributes themselves
			if(type.IsValueType || type.IsEnum || o is string)
			{
				// Simple values become text elements through SafeObjectToString; other structs are
				// written as elements with one child or attribute per property.
				if(o is string || type.IsEnum || type.IsPrimitive || type == typeof(decimal) || o is DateTime || o is Guid || o is TimeSpan)
				{
					SerializeText(w, xmlName, o);
				}
				else
				{
					w.WriteStartElement(xmlName);
					SerializeObject(w, o, xmlName);
					w.WriteEndElement();
				}
				return;
			}

			// Hashtable must be tested before ICollection, which it also implements, or its keys
			// would be lost.
			if(o is Hashtable)
			{
				w.WriteStartElement(xmlName);
				SerializeHashTable(w, o as Hashtable);
				w.WriteEndElement();
				return;
			}
			
			// Any other ICollection, such as an array or ArrayList, becomes a list of child
			// elements named after each item's type.
			if(o is ICollection)
			{
				w.WriteStartElement(xmlName);
				SerializeCollectionBase(w, o as ICollection);
				w.WriteEndElement();
				return;
			}

			w.WriteStartElement(xmlName);
			SerializeObject(w, o, xmlName);
			w.WriteEndElement();
		}

		///<summary> Serialize a standard class. Simply serializes the class's properties </summary>
		internal void SerializeObject(XmlTextWriter w, object ob, string xmlName)
		{
			Type type = ob.GetType();

			//This will actually be properties, but to remain consistent will call it fields               
			ArrayList attrFields = new ArrayList(); 
			ArrayList elemFields = new ArrayList();
			// Attributes are written before any child element, because XmlTextWriter accepts
			// attributes only directly after a start tag.
			this.SortProperties(type, attrFields, elemFields);

			foreach(PropName p in attrFields)
			{
				try
				{
					SerializePropertyAsAttribute(p.prop, ob, w, p.propName);
				}
				catch(Exception e)
				{
					AddError(0, "Failed to serialize property '{0}' on object of type '{1}'. Message: {2}", XmlError.ErrorTypes.Critical, p.propName, ob.GetType().Name, e.Message);
				}
			}

			PropertyInfo pi;
			string propName;
			foreach(PropName p in elemFields)
			{
				pi = p.prop;
				propName = p.propName;
				SerializePropertyAsElement(pi, ob, w, propName);
			}
		}

		///<summary> Serialize a property looking like an attribute </summary>
		protected virtual void SerializePropertyAsAttribute(PropertyInfo prop, object ob, XmlTextWriter w, string propertyXmlName)
		{
			object o = prop.GetValue(ob, null);
			// A null value writes no attribute at all; on reading, FillInMissingProperty then
			// warns about the property and sets it to "" if it is a string.
			if(o != null)
			{
				string s;
				if(o is Color)
				{
					Color c = (Color) o;
					s = string.Format("{0},{1},{2}", c.R, c.G, c.B);
				}
				else
				{
					// SafeObjectToString writes numbers and dates in XmlConvert's
					// culture-independent form, the same form SafeStringToObject parses on
					// reading.
					s = SafeObjectToString(o);
				}
				w.WriteAttributeString(propertyXmlName, s);
			}
		}

		///<summary> Serialize a property not looking like an attribute </summary>
		protected virtual void SerializePropertyAsElement(PropertyInfo prop, object ob, XmlTextWriter w, string propertyXmlName)
		{
			object o = prop.GetValue(ob, null);
			SerializeType(w, o, propertyXmlName);
		}

		/// <summary>
		/// Pairs a reflected property with its XML name, which differs from prop.Name when an
		/// XmlAttribute or XmlElement attribute supplies one.
		/// </summary>
		internal class PropName
		{
			public PropertyInfo prop;
			public string propName;
			public PropName(PropertyInfo prop, string propName)
			{
				this.prop = prop;
				this.propName = propName;
			}
		}

		///<summary> Sorts properties of a class into those that look like 
		/// attributes and those that don't </summary>
		private void SortProperties(Type type, ArrayList attrProps, ArrayList elemProps)
		{
			//Get all the public fields of this class, store them all in the 
			//attrProps or elemProps array list
			PropertyInfo[] properties = null;
			try
			{
				// Only public instance properties are considered; if reflection fails, a critical
				// error is recorded and both lists stay empty, so the object is written with no
				// content.
				properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			}
			catch(Exception e)
			{
				AddError(0, "Getting properties failed. Message '{0}'", XmlError.ErrorTypes.Critical, e.Message);
				return;
			}

			foreach(PropertyInfo prop in properties)
			{
                // XmlIgnore excludes a property whatever other attributes it carries.
                if (prop.IsDefined(typeof(XmlIgnoreAttribute), false))
                {
                    continue;
                }
				// XmlSerializeOnly properties skip the read-and-write test, and in comms mode so
				// do all properties; otherwise a property needs both a getter and a setter, since
				// reading must set it again.
				if(!prop.IsDefined(typeof(XmlSerializeOnlyAttribute), false))
				{
					if(!(prop.CanWrite && prop.CanRead) && !this._forComms)
					{
						continue;
					}
				}
				object[] attributes = prop.GetCustomAttributes(typeof(BrowsableAttribute), true);
				BrowsableAttribute ba;
				if(attributes != null && attributes.Length > 0)
				{
					ba = attributes[0] as BrowsableAttribute;
					// NotifyArrayList properties are kept in comms mode even when they are marked
					// non-browsable.
					if(!ba.Browsable && this._forComms && prop.PropertyType != (typeof(Core.Collections.NotifyArrayList)))
					{
						continue;
					}
				}
				if(prop.CanRead)
				{
					if(prop.GetGetMethod(true).IsStatic)
					{
						continue;
					}
				}
				if(prop.CanWrite)
				{
					if(prop.GetSetMethod(true).IsStatic)
					{
						continue;
					}
				}
				bool isAttribute = false;
				// The first XmlAttribute or XmlElement attribute found decides placement, and an
				// empty name falls back to the property name: [XmlAttribute("w")] on Width gives
				// attribute w, while a bare [XmlAttribute] gives Width.
				object[] attrs = prop.GetCustomAttributes(false);

				foreach(object attr in attrs)
				{
					if(attr is XmlAttributeAttribute)
					{
						string s = prop.Name;
						string t = (attr as XmlAttributeAttribute).AttributeName;
						if(t != "")
						{
							s = t;
						}
						attrProps.Add(new PropName(prop, s));
						isAttribute = true;
						break;
					}
					else if(attr is XmlElementAttribute)
					{
						string s = prop.Name;
						string t = (attr as XmlElementAttribute).ElementName;
						if(t != "")
						{
							s = t;
						}
						elemProps.Add(new PropName(prop, s));
						isAttribute = true;
						break;
					}
				}
				if(!isAttribute)
				{
					// Properties without either marker become child elements named after the
					// property.
					elemProps.Add(new PropName(prop, prop.Name));
				}
			}
		}

		///<summary> Escape invalid xml characters in strings and write object to file </summary>
		protected static void SerializeText(XmlTextWriter writer, string xmlPropertyName, object objectToWrite)
		{
			// WriteElementString escapes characters such as < and &, so the text needs no escaping
			// of its own.
			writer.WriteElementString(xmlPropertyName, SafeObjectToString(objectToWrite));
		}

		///<summary> Serialize hashTable </summary>
		void SerializeHashTable(XmlTextWriter writer, Hashtable hash)
		{
			// A single space forces a separate end tag instead of a self-closing element, and the
			// reader skips it as whitespace.
			if(hash.Count == 0)
			{
				writer.WriteString(" ");
				return;
			}
			foreach(DictionaryEntry entry in hash)
			{
				// Entries whose key or value is null are skipped, so they do not survive a round
				// trip.
				if(entry.Value != null && entry.Key != null)
				{
					// Each entry is an <entry> holding exactly two children, key first and value
					// second, each named by GetLoadedName; a string key "a" with int value 1 gives
					// <System.String>a</System.String><System.Int32>1</System.Int32>, and
					// DeserializeHashtable relies on that order.
					writer.WriteStartElement("entry");
					string xmlName;
					Type type = entry.Key.GetType();
					xmlName = GetLoadedName(type);
					SerializeType(writer, entry.Key, xmlName);

					type = entry.Value.GetType();
					xmlName = GetLoadedName(type);

					SerializeType(writer, entry.Value, xmlName);
					writer.WriteEndElement();
				}
				
			}
		}
		
		///<summary> Write a collection to the XML file </summary>
		void SerializeCollectionBase(XmlTextWriter writer, ICollection arr)
		{
			if(arr.Count == 0)
			{
				writer.WriteString(" ");
				return;
			}
			string xmlName;
			foreach(object ob in arr)						
			{
				// Each element carries its item's own type name, so collections holding mixed
				// types can be read back item by item.
				xmlName = GetLoadedName(ob.GetType());
				SerializeType(writer, ob, xmlName);
			}

		}


		///<summary> Read a xml file given a base type of an assembly, returns the deserialized object </summary>
		public object Deserialize(XmlTextReader xmlReader, Type type)
		{
			_xmlErrors.Clear();
			if(xmlReader == null)
			{
				throw new ArgumentNullException("Please use a non-null XmlTextReader");
			}
			if(type == null)
			{
				throw new ArgumentNullException("Please use a non-null Type");
			}
			
			try
			{
				// MoveToContent skips the declaration and leading whitespace so the reader sits on
				// the root element; the root's name is not checked against type.
				xmlReader.MoveToContent();
				object ob = DeserializeType(xmlReader, type);
				return ob;
			}
			catch(XmlException xe)
			{
				// Only XmlException is converted into an error here; other exceptions reach the
				// caller.
				AddError(0, "The XML file is invalid. {0}", XmlError.ErrorTypes.Critical, xe.Message);
				return null;
			}
		}
		
		///<summary> Initiate deserializing of a reader. Called by both Deserialize method and recursively </summary>
		private  object DeserializeType(XmlTextReader reader, Type type)
		{
			if(type == null)
			{
				return null;
			}

			object o = null;
			
			// Hashtable is tested first because it also implements ICollection.
			if(type == typeof(Hashtable))
			{
				o = DeserializeHashtable(reader);
			}
			else if(TypeUtils.Implements(type, typeof(ICollection)))
			{
				o = DeserializeCollection(reader, type);
			}
			else if(type == typeof(string))
			{
				if(!reader.IsEmptyElement)
				{
					// Text is kept on this read; for <a></a> the next node is the end tag, so the
					// result stays null and the reader already sits on that end tag.
					this.ReadNext(reader, false);
					if(reader.NodeType == XmlNodeType.Text)
					{
						// Trim removes leading and trailing whitespace from the text, including
						// any the writer's indentation added.
						o = reader.Value.Trim();
						this.ReadNext(reader, true);
					}
				}
				else
				{
					o = "";
				}
			}
			else if(type == typeof(Color))
			{
				// An empty element or a value without exactly three parts yields Gray; "10,20"
				// gives Gray, while "10,20,30" gives opaque (255, 10, 20, 30).
				Color color = Color.Gray;
				if(reader.IsEmptyElement)
				{
					return color;
				}
				ReadNext(reader, false);
				string val = reader.Value;
				string[] colors = val.Split(new char[]{','});
				if(colors.Length == 3)
				{
					color = Color.FromArgb(255, int.Parse(colors[0]), int.Parse(colors[1]), 
						int.Parse(colors[2]));
				}
				this.ReadNext(reader, true);
				return color;

			}
			else
			{	
				//All the rest, a value type or a standard object
				if(type.IsValueType && (type.IsPrimitive || type.IsEnum || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan)))
				{
					o = DeserializeValueType(reader, type);
				}
				else
				{
					o = DeserializeObject(reader, type);
				}
			}
			return o;
		}

		///<summary> Create instance of the object</summary>
		private object CreateFromDefaultConstructor(Type t, int lineNumber)
		{
			object ob = null;
			try
			{
				// On failure the result stays null and a critical error records both the
				// exception's message and its inner message.
				ob = Activator.CreateInstance(t);
			}
			catch(Exception e)
			{
				AddError(lineNumber, "Cannot create instance of type '{0}'.\r\n\tMessage1: {1}\r\n\tMessage2: {2}", XmlError.ErrorTypes.Critical, t.FullName, e.Message, e.InnerException != null ? e.InnerException.Message : "") ;
			}
			return ob;
		}

		///<summary> Deserializes an object </summary>
		private object DeserializeObject(XmlTextReader reader, Type type)
		{
			// A null result means the type cannot be built, so the whole element is skipped and
			// reading continues after it.
			object ob = CreateFromDefaultConstructor(type, reader.LineNumber);
			if(ob == null)
			{
				AbortCurrentTag(reader);
				return null;
			}

			// Remembered so that a nested element with the container's own name ends the property
			// loop.
			string containerTagName = reader.Name;
			
			//This will actually be properties, but to remain consistent will call it fields               
			ArrayList attrFields = new ArrayList(); 
			ArrayList elemFields = new ArrayList();

			this.SortProperties(type, attrFields, elemFields);
			// Stored before moving onto the attributes, because IsEmptyElement is false while the
			// reader sits on an attribute node.
			bool hasNoElements = reader.IsEmptyElement;
			//Read all attributes if any, read all attributes can be simplier than this, but this might be easier to expand in the future
			if(reader.HasAttributes)
			{				
				for(int i = 0; i < reader.AttributeCount; i++)
				{
					reader.MoveToAttribute(i);                    
					PropertyInfo attrProp = null;
					foreach(PropName p in attrFields)
					{	
						if(p.propName == reader.Name)
						{
							attrProp = p.prop;
							// Each matched property is removed, so afterwards attrFields holds
							// only the properties the XML left out.
							attrFields.Remove(p);
							break;
						}
					}                    
					if(attrProp != null)
					{
						// XmlSerializeOnly attributes count as matched, so no missing warning
						// follows, but their values are never set.
						if(!attrProp.IsDefined(typeof(XmlSerializeOnlyAttribute), false))
						{
							//Convert the attribute from string to its actual class, then set it
							object attrValue = StringToTypedObject(reader.Value, attrProp.PropertyType, reader.LineNumber);
							try
							{
								attrProp.SetValue(ob, attrValue, null);
							}
							catch(System.Reflection.TargetInvocationException e)
							{
								AddError(reader.LineNumber, "XmlSerializer: Setting property '{0}' on object of type '{1}' caused an exception. {2}", 
									XmlError.ErrorTypes.Warning,attrProp.Name, type.FullName, e.InnerException.Message);
							}
						}
					}
					else
					{//Class does not have such attribute (can happen when changing the type in custom code, for example)
						AddError(reader.LineNumber, "XmlSerializer: Class '{0}' doesn't have a property that matches the attribute '{1}'", 
							XmlError.ErrorTypes.Warning,type.FullName, reader.Name);
					}
				}
			}
			foreach(PropName p in attrFields)
			{
				this.FillInMissingProperty(p, reader, ob, type);                
			}
			if(!hasNoElements)
			{
				bool isEndReached = false;            
				//Read all the elements
				while(elemFields.Count > 0)
				{
					this.ReadNext(reader, true);
					if(reader.NodeType == XmlNodeType.Text)
					{
						AddError(reader.LineNumber, "Ignored invalid text '{0}'", XmlError.ErrorTypes.Critical, reader.Value);
						continue;
					}
			
					// An end tag, or the end of the input, means this object's element is
					// finished.
					if(reader.NodeType == XmlNodeType.EndElement || reader.NodeType == XmlNodeType.None)
					{
						isEndReached = true;
						break;
					}
					else if(reader.Name == containerTagName)
					{
						break;
					}
					PropertyInfo elemProp = null;
					foreach(PropName p in elemFields)
					{
						if(p.propName == reader.Name)
						{
							elemProp = p.prop;
							// Removed so that a second element with the same name is reported as
							// an unknown property.
							elemFields.Remove(p);
							break;
						}
					}
					if(elemProp != null)
					{
						if(!elemProp.IsDefined(typeof(XmlSerializeOnlyAttribute), false))
						{
							// Recursive call; the reader is left on the child's end tag, so the
							// next ReadNext reaches the following sibling.
							object elemValue = this.DeserializeType(reader, elemProp.PropertyType); 
							try
							{
								elemProp.SetValue(ob, elemValue, null);
							}
							catch(System.Reflection.TargetInvocationException e)
							{
								AddError(reader.LineNumber, "XmlSerializer: Setting property '{0}' on object of type '{1}' caused an exception. {2}", 
									XmlError.ErrorTypes.Warning, elemProp.Name, type.FullName, e.InnerException.Message);
							}
						}
						else
						{
							// XmlSerializeOnly elements are consumed whole without setting
							// anything.
							AbortCurrentTag(reader);
						}
					}
					else
					{//Class does not have such property (can happen when changing the type in custom code, for example)
						AddError(reader.LineNumber, "XmlSerializer: Class '{0}' doesn't have a property called '{1}'",
							XmlError.ErrorTypes.Warning, type.FullName, reader.Name);
						AbortCurrentTag(reader);
					}
				}
				if(!isEndReached)
				{
					// Every element left before the end tag is reported and skipped, e.g. a second
					// copy of a property that was already read.
					while(true)
					{
						this.ReadNext(reader, true);
						if(reader.NodeType == XmlNodeType.EndElement)
						{
							break;
						}
						else
						{
							AddError(reader.LineNumber, "Expected end tag, instead got '{0}'", XmlError.ErrorTypes.Warning, reader.Name);
							AbortCurrentTag(reader);
						}
					}
				}
			}

			// Properties still unmatched get a warning, and string ones may be set to "".
			foreach(PropName p in elemFields)
			{
				this.FillInMissingProperty(p, reader, ob, type);                
			}
			return ob;
		}

		/// <summary>
		/// For strings, a warning is recorded and the value becomes "" only if it is currently
		/// null, so a default set by the constructor survives; Handler properties are accepted
		/// silently; any other type only gets a warning.
		/// </summary>
		private void FillInMissingProperty(PropName elemProp, XmlTextReader reader,  object o, Type type)
		{
			if(elemProp.prop.PropertyType == typeof(string))
			{
				AddError(reader.LineNumber, "XmlSerializer: Class '{0}''s property '{1}' not set a value in XML. Value will be \"\"",
					XmlError.ErrorTypes.Warning, type.FullName, elemProp.propName);
				string s = "";
				try
				{
					s = elemProp.prop.GetValue(o, null) as string;
				}
				catch(System.Exception)
				{
				}

				if(s == null)
				{
					elemProp.prop.SetValue(o, "", null);
				}
			}
			else if(elemProp.prop.PropertyType == typeof(Handler))
			{
			}
			else
			{
				AddError(reader.LineNumber, "XmlSerializer: Class '{0}''s property '{1}' not set a value in XML", XmlError.ErrorTypes.Warning, type.FullName, elemProp.propName);
			}
		}

		///<summary> Reads the next node</summary>
		private bool ReadNext(XmlTextReader r, bool ignoreText)
		{
			// Skips comments and whitespace, and text nodes too when ignoreText is set; it returns
			// the last Read result, which is false at end of input.
			bool ret = r.Read();
			while(r.NodeType == XmlNodeType.Comment || r.NodeType == XmlNodeType.Whitespace 
				|| (ignoreText && r.NodeType == XmlNodeType.Text))
			{
				if(r.NodeType == XmlNodeType.Text && r.NodeType == XmlNodeType.Text)
				{
					// Each text node skipped this way is recorded as a critical error.
					AddError(r.LineNumber, "Ignoring illegal text '{0}'", XmlError.ErrorTypes.Critical, r.Value.Trim());
				}
				ret = r.Read();
			}
			return ret;
		}

		///<summary> Deserializes a collection. Very general </summary>
		private object DeserializeCollection(XmlTextReader r, Type t)
		{
			// Items are added through a one-parameter Add method in document order, never by
			// index, as the note below explains.
			MethodInfo method = TypeUtils.GetMethod("Add", t);
			if(method == null || method.GetParameters().Length != 1)
			{
				AddError(r.LineNumber, "Can't deserialize '{0}' as that type does not have an 'Add' method, or it has the wrong number of params", XmlError.ErrorTypes.Critical, t.FullName);
				return null;
			}
			ICollection collection = (ICollection) CreateFromDefaultConstructor(t, r.LineNumber);
			if(r.IsEmptyElement)
			{
				return collection;
			}

			//NOTICE: Even if the collection is an IList, we don't set anything using indices
			//The reason for this is that most times the indices would follow 0..n order,
			//restoringg objects in the proper order. But this is not always the case. Sometimes
			//the user (especially if he uses Excel to create the XML) would like assign
			//colors 1 and 3 for a sprite, but not 2, since not everything will always have
			//three colors.. so the user would create entry 0 and 2 and think they leave
			//entry 1 at its defaut value. Unfortunally this created an IList with size
			//2 (0 and 2), shifting index 2 to position 1... Chaos!
			
				//Deserializes all type of elements
				string collectionTag = r.Name;
				while(this.ReadNext(r, true))
				{
					if(r.NodeType == XmlNodeType.EndElement && r.Name == collectionTag)
					{
						break;
					}
					if(r.NodeType == XmlNodeType.Element)
					{
						// Item names are resolved first by Type.GetType, which covers full names
						// such as System.Int32, and then by short name through GetApplicationType,
						// matching what GetLoadedName writes.
						Type arrayType = Type.GetType(r.Name);
						if(arrayType == null)
						{
							arrayType = GetApplicationType(r.Name);
						}
						if(arrayType != null)
						{
							object ob = this.DeserializeType(r, arrayType);
							// A null result, such as from a failed construction, is not added, so
							// the collection can end up shorter than the XML list.
							if(ob != null)
							{
								try
								{
									method.Invoke(collection, new object[]{ob});
								}
								catch(Exception)
								{
									AddError(r.LineNumber, "Can't add the object to the collection. Probably the wrong number of params", XmlError.ErrorTypes.Critical);
								}
							}
						}
						else
						{
							AddError(r.LineNumber, "Cannot load type '{0}'", XmlError.ErrorTypes.Critical, r.Name);
							AbortCurrentTag(r);
						}
					}
				}
			return collection;
		}

		///<summary> This tag won't be processed by xml serializer. Maybe later allow custom xml serialization</summary>
		private void AbortCurrentTag(XmlTextReader r)
		{
			// An empty element has no content to skip, so the reader stays where it is; otherwise
			// ReadOuterXml consumes the element with all its content.
			if(r.IsEmptyElement)
			{
				return;
			}
			r.ReadOuterXml();
		}

		///<summary> DeserializeObject a HashTable </summary>
		private object DeserializeHashtable(XmlTextReader r)
		{
			Hashtable hashTable = new Hashtable();
			if(r.IsEmptyElement)
			{
				return hashTable;
			}
			string tag = r.Name;
			while(this.ReadNext(r, true))
			{
				if(r.NodeType == XmlNodeType.EndElement && r.Name == tag)
				{
					break;
				}
				if(r.NodeType == XmlNodeType.Element)
				{
					// Elements other than "entry" are still read as entries after the trace
					// warning.
					if(r.Name != "entry")
					{
						Tracer.Warning("XmlSerializer: Object '{0}', found something other than 'entry' in the hashtable");
					}
					DictionaryEntry entry = new DictionaryEntry();
					// Exactly two child elements are read: the first becomes the key and the
					// second the value.
					for(int i = 0; i < 2; i++)
					{
						this.ReadNext(r, true);
						Type type = null;
						try
						{
							// With throwOnError set, an unknown name raises an exception, and the
							// lookup falls back to GetApplicationType.
							type = Type.GetType(r.Name, true);
						}
						catch(Exception)
						{
							type = GetApplicationType(r.Name);
						}
						if(type == null)
						{
							AddError(r.LineNumber, "Cannot load type '{0}'", XmlError.ErrorTypes.Critical, r.Name);
							AbortCurrentTag(r);
						}
						object ob = this.DeserializeType(r, type);
						if(i == 0)
						{
							entry.Key = ob;
						}
						else
						{
							entry.Value = ob;
						}
					}
					// Entries whose key came back null are dropped, and Hashtable.Add throws
					// ArgumentException when the key is already present.
					if(entry.Key != null)
					{
						hashTable.Add(entry.Key, entry.Value);
					}
				}
			}
			return hashTable;
		}


		///<summary> Converts a string to its object type. If type is a class better call 
		/////DeserializeObject() instead </summary>
		private object StringToTypedObject(string s, Type type, int lineNumber)
		{
			// The string is trimmed, so " 5 " converts the same way as "5".
			s = s.Trim();
			object ob = null;
			try
			{
				if(type == typeof(Color))
				{
					Color color = Color.Gray;
					string[] colors = s.Split(new char[]{','});
					if(colors.Length == 3)
					{
						color = Color.FromArgb(255, int.Parse(colors[0]), int.Parse(colors[1]), 
							int.Parse(colors[2]));
					}
					return color;
				}
				else if(typeof(IConvertible).IsAssignableFrom(type) || type == typeof(Guid) || type == typeof(TimeSpan))
				{
					if(type.IsEnum)
					{
						// Enum.Parse accepts member names or numeric strings; an unknown name
						// throws ArgumentException, which the catch below turns into an error and
						// a null result.
						ob = Enum.Parse(type, s);
						return ob;
					}
					else
					{
						try
						{
							// A format or cast failure falls through to a default instance plus a
							// critical error; for example "abc" for an int property gives 0.
							ob = SafeStringToObject(s, type); 
							return ob;
						}
						catch(InvalidCastException)
						{
							//Fall through to default
						}
						catch (FormatException)
						{
							//Fall through to default
						}
							
						//Fallthrough, type not understood, use the default
						ob = this.CreateFromDefaultConstructor(type, lineNumber);
						this.AddError(lineNumber, "Converting the string '{0}' to a instance of type {1} failed. Setting to default", XmlError.ErrorTypes.Critical, s, type.FullName, type.BaseType.FullName);
						return ob;
					}
				}
				else //Class that contains a value that can be set by a string
				{
					// Other types qualify when they expose a public Value property: a default
					// instance is built and the raw string is assigned to Value, and a non-string
					// Value makes SetValue throw ArgumentException, which is caught below.
					PropertyInfo p = type.GetProperty("Value");
					if(p != null)
					{
						ob = CreateFromDefaultConstructor(type, lineNumber);
						p.SetValue(ob, s, null);
						return ob;
					}
				}
			}
			catch(NullReferenceException)
			{
				//Fall through
			}
			catch(InvalidCastException)
			{
				//Fall through
			}
			catch(ArgumentException)
			{
				//Fall through
			}
			// Reached when a caught exception fell through or when the type has no Value property;
			// the error is recorded and null is returned.
			this.AddError(0, "Can't create object of type '{0}' from the string '{1}'", XmlError.ErrorTypes.Critical,type.FullName, s);
			return null;
		}

		///<summary> Deserializes ValueType's </summary>
		private object DeserializeValueType(XmlTextReader r, Type t)
		{
			// An empty element yields the type's default instance, e.g. <Count/> for an int gives
			// 0.
			if(r.IsEmptyElement)
			{
				return CreateFromDefaultConstructor(t, r.LineNumber);
			}
			this.ReadNext(r, false);
			string s = r.Value;
			object ob = null;
			try
			{
				ob = this.StringToTypedObject(s, t, r.LineNumber);
			}
			catch(Exception)
			{
				ob = this.DeserializeObject(r, t);
			}
			// Moves past the text onto the element's end tag, as DeserializeType's callers expect.
			this.ReadNext(r, true);
			return ob;
		}


		///<summary>Adds type of an assembly, this will limit the types checked
		/// by the deserializeobject(), and when attributes specify the type </summary>
		static public void AddAssemblyTypes(Assembly assembly)
		{
			// Null assemblies and assemblies already added are ignored.
			if(assembly != null && !_assemblies.Contains(assembly))
			{
				_assemblies.Add(assembly);
				Type[] types = assembly.GetTypes();
				foreach(Type t in types)
				{
					// Only types that TypeUtils.IsScriptTerm accepts are recorded.
					if(TypeUtils.IsScriptTerm(t))
					{
						_loadedTypes.Add(t);

					}
				}
			}
		}

		///<summary> Returns the application object whose name matches typename, if any </summary>
		private Type GetApplicationType(string typename)
		{           
			Type subClass = null;
			foreach(Type t in _loadedTypes)
			{
				// Matching is by short name and the first match wins, so of two loaded types
				// sharing a short name, the one loaded earlier is returned.
				if(t.Name == typename)
				{
					subClass = t;
					break;
				}
			}

			if(subClass == null)
			{
				// Fallback over every loaded assembly; Assembly.GetType expects a
				// namespace-qualified name such as those GetLoadedName writes for unlisted types.
				foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					subClass = a.GetType(typename);
					if(subClass != null)
					{
						break;
					}
				}
			}
			return subClass;
		}

		///<summary> Returns the name that should be used in the xml file for this type </summary>
		private string GetLoadedName(Type type)
		{
			string xmlName;
			// Loaded script-term types get their short Name and every other type its FullName,
			// e.g. System.Int32, which is what the readers look up.
			if(_loadedTypes.Contains(type))
			{
				xmlName = type.Name;
			}
			else
			{
				xmlName = type.FullName;
			}
			return xmlName;
		}

		///<summary> Add an error to the list of errors encountered during serialization/deserialization</summary>
		private void AddError(int lineNumber, string formatText, XmlError.ErrorTypes errorType, params object[] args)
		{
			// Arguments are substituted with string.Format.
			string s = string.Format(formatText, args);
			_xmlErrors.Add(new XmlError(s, lineNumber, errorType));
		}

		///<summary> Converts object to string </summary>
		static string SafeObjectToString(object ob)
		{
			// Null becomes "", the same text an empty element holds.
			if(ob == null)
			{
			   return "";
			}
			Type t = ob.GetType();
			if(t == typeof(bool))
			{
				return XmlConvert.ToString((bool) ob);
			}
			else if(t == typeof(byte))
			{
				return XmlConvert.ToString((byte) ob);                
			}
			else if(t == typeof(sbyte))
			{
				return XmlConvert.ToString((sbyte) ob);                
			}
			else if(t == typeof(short))
			{
				return XmlConvert.ToString((short) ob);                
			}
			else if(t == typeof(ushort))
			{
				return XmlConvert.ToString((ushort) ob);                
			}
			else if(t == typeof(int))
			{
				return XmlConvert.ToString((int) ob);                
			}
			else if(t == typeof(uint))
			{
				return XmlConvert.ToString((uint) ob);                
			}
			else if(t == typeof(long))
			{
				return XmlConvert.ToString((long) ob);                
			}
			else if(t == typeof(ulong))
			{
				return XmlConvert.ToString((ulong) ob);                
			}
			else if(t == typeof(char))
			{
				return XmlConvert.ToString((char) ob);                
			}
			else if(t == typeof(double))
			{
				return XmlConvert.ToString((double) ob);                
			}
			else if(t == typeof(float))
			{
				return XmlConvert.ToString((float) ob);                
			}
			else if(t == typeof(DateTime))
			{
				// DateTime uses a fixed format with a UTC offset, the same format
				// SafeStringToObject parses.
				return XmlConvert.ToString((DateTime) ob, "yyyy-MM-ddTHH:mm:sszzzzzz");
			}
			else if(t == typeof(decimal))
			{
				return XmlConvert.ToString((decimal) ob);                
			}
			else if(t == typeof(Guid))
			{
				return XmlConvert.ToString((Guid) ob);                
			}
			else if(t == typeof(TimeSpan))
			{
				return XmlConvert.ToString((TimeSpan) ob);                
			}
			else
			{
				// Any other type falls back to ToString; enums, for instance, give member names,
				// which Enum.Parse reads back.
				return ob.ToString();
			}
		}

		///<summary> Like converting string to object, but uses Type instead of an object as param </summary>
		static object SafeStringToObject(string s, Type t)
		{
			if(t == typeof(bool))
			{
				// "True" and "False" are accepted besides XmlConvert's "true", "false", "1" and
				// "0", because bool.ToString produces capitalised text.
				if(s == "True")
				{
					return true;
				}
				if(s == "False")
				{
					return false;
				}
				return XmlConvert.ToBoolean(s);
			}
			else if(t == typeof(byte))
			{
				return XmlConvert.ToByte(s);                
			}
			else if(t == typeof(sbyte))
			{
				return XmlConvert.ToSByte(s);                
			}
			else if(t == typeof(short))
			{
				return XmlConvert.ToInt16(s);                
			}
			else if(t == typeof(ushort))
			{
				return XmlConvert.ToUInt16(s);                
			}
			else if(t == typeof(int))
			{
				return XmlConvert.ToInt32(s);                
			}
			else if(t == typeof(uint))
			{
				return XmlConvert.ToUInt32(s);                
			}
			else if(t == typeof(long))
			{
				return XmlConvert.ToInt64(s);                
			}
			else if(t == typeof(ulong))
			{
				return XmlConvert.ToUInt64(s);                
			}
			else if(t == typeof(char))
			{
				return XmlConvert.ToChar(s);                
			}
			else if(t == typeof(double))
			{
				return XmlConvert.ToDouble(s);                
			}
			else if(t == typeof(float))
			{
				return XmlConvert.ToSingle(s);                
			}
			else if(t == typeof(DateTime))
			{
				return XmlConvert.ToDateTime(s, "yyyy-MM-ddTHH:mm:sszzzzzz");
			}
			else if(t == typeof(decimal))
			{
				return XmlConvert.ToDecimal(s);                
			}
			else if(t == typeof(Guid))
			{
				return XmlConvert.ToGuid(s);                
			}
			else if(t == typeof(TimeSpan))
			{
				return XmlConvert.ToTimeSpan(s);
			}
			else
			{
				// Types without a case of their own go through Convert.ChangeType with no format
				// provider.
				return Convert.ChangeType(s, t, null);
			}
		}

		///<summary> Extended class for errors to store line number and error type </summary>
		public class XmlError
		{
			string _message;
			int _lineNumber;
			ErrorTypes _errorType;

			public enum ErrorTypes
			{
				Warning,
				Critical
			}

			public XmlError(string message, int line, ErrorTypes errorType)
			{
				_message = message;
				_lineNumber = line; 
				_errorType = errorType;
			}

			public string Message
			{
				get{return _message;}
			}

			public int LineNumber
			{
				get{return _lineNumber;}
			}

			public ErrorTypes ErrorType
			{
				get{return _errorType;}
			}
		}
	}
}
