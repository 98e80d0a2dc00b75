/*
 * Parses a JSON response with LitJson and keeps it two ways: as JsonData, and mirrored into an XML
 * document under a "json" root element. The constructor builds both. An empty response leaves an
 * empty JsonData and a bare "json" element. convertJsonToXml and SloppyParseJson match entries in
 * the same way and share the _parentElementName field. The public lookup and conversion methods
 * wrap their target in a temporary NotifyArrayList and walk the JsonData into it.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Interfaces;
using GartaFen.State;
using LitJson;

namespace GartaFen.Network
{
	class DataJson:InData
	{
		private JsonData _jData;
		/// <summary>
		/// Key given to unnamed objects, such as array elements; it is set to the key of each array
		/// or object entered. It is never reset, so a later walk starts from the last key of the
		/// previous one.
		/// </summary>
		private string _parentElementName = "Json";

		public DataJson(string sResponse)
		{
			_format = ReceiveFormat.json;
			_sResponse = sResponse;
			try {
				// Set before parsing, so an empty response or a parse failure still leaves _jData
				// non-null for the later walks.
				_jData = new JsonData("");
				_xData = new XmlDocument();
				XmlDeclaration dec = _xData.CreateXmlDeclaration("1.0", "UTF-8", null);
				_xData.AppendChild(dec);
				XmlNode _node = _xData.CreateElement("json");
				_xData.AppendChild(_node);
				if (_sResponse == "")
				{
					return;
				}
				// Parse failures are caught below and logged with the raw response text.
				_jData = JsonMapper.ToObject(_sResponse);
				convertJsonToXml(_jData, _node);
			}
			catch (Exception ex)
			{
				Tracer.Error("Json Parse error: '" + _sResponse + "'\n" + ex.ToString());
			}
		}

		/// <summary>
		/// A value's text; numbers in the invariant form that DownloadResult parses.
		/// </summary>
		private static string ValueText(JsonData value)
		{
			// Doubles are formatted with the invariant culture, so 1.5 becomes "1.5" and never
			// "1,5".
			return value.IsDouble ? ((double)value).ToString(CultureInfo.InvariantCulture) : value.ToString();
		}

		private void convertJsonToXml(JsonData jData, XmlNode currentParent)
		{
			// Objects enumerate as key/value pairs (KeyValuePair or DictionaryEntry), while arrays
			// yield bare JsonData. Array elements that are not objects, such as scalars or nested
			// arrays, match no check and are only logged.
			foreach (object obj in jData)
			{
				KeyValuePair<string, JsonData> jObj = new KeyValuePair<string, JsonData>();
				bool foundit = false;
				if (obj is KeyValuePair<string, JsonData>)
				{
					jObj = (KeyValuePair<string, JsonData>)obj;
					foundit = true;
				}
				if (obj is DictionaryEntry && !foundit)
				{
					DictionaryEntry de = (DictionaryEntry)obj;
					if (de.Key is string && de.Value is JsonData)
					{
						jObj = new KeyValuePair<string, JsonData>((string)de.Key, (JsonData)de.Value);
						foundit = true;
					}
				}
				if (obj is JsonData && !foundit)
				{
					JsonData data = (JsonData)obj;
					if (data.IsObject)
					{
						jObj = new KeyValuePair<string, JsonData>(_parentElementName, data);
						foundit = true;
					}
				}
				if (foundit)
				{
					if (jObj.Value.IsArray || jObj.Value.IsObject)
					{
						XmlNode parentNode = _xData.CreateElement(jObj.Key.ToString());
						// Set before recursing, so objects inside an array take the array's key;
						// {"items":[{"a":1}]} becomes <items><items><a>1</a></items></items>.
						_parentElementName = jObj.Key;
						currentParent.AppendChild(parentNode);
						convertJsonToXml(jObj.Value, parentNode);
					}
					else
					{
						XmlNode json = _xData.CreateElement(jObj.Key.ToString());
						XmlNode text = _xData.CreateTextNode(ValueText(jObj.Value));
						json.AppendChild(text);
						currentParent.AppendChild(json);
					}
				}
				else
				{
					string type = obj.GetType().ToString();
					Tracer.Error("Json parser error, not expecting object of type: " + type);
				}
			}
		}

		private void SloppyParseJson( JsonData jData, NotifyArrayList items)
		{			
			foreach (object obj in jData)
			{
				KeyValuePair<string, JsonData> jObj = new KeyValuePair<string, JsonData>();
				bool foundit = false;
				if (obj is KeyValuePair<string, JsonData>)
				{
					jObj = (KeyValuePair<string, JsonData>)obj;
					foundit = true;
				}
				if (obj is DictionaryEntry)
				{
					DictionaryEntry de = (DictionaryEntry)obj;
					if (de.Key is string && de.Value is JsonData)
					{
						jObj = new KeyValuePair<string,JsonData>((string)de.Key, (JsonData)de.Value);
						foundit = true;
					}
				}
				if (obj is JsonData)
				{
					JsonData data = (JsonData)obj;
					if (data.IsObject)
					{
						jObj = new KeyValuePair<string, JsonData>(_parentElementName, data);
						foundit = true;
					}
				}
				if (foundit)
				{
					if (jObj.Value.IsArray || jObj.Value.IsObject)
					{
						// A matching group fills its Items. A matching list gets a new entry
						// through Add, which is then filled. An unmatched container is flattened,
						// and its contents are matched against the same items.
						IState state = findContainerCalled(jObj.Key, items);
						_parentElementName = jObj.Key;
						if (state != null)
						{
							if (state is StateGroup)
							{
								SloppyParseJson(jObj.Value, ((StateGroup)state).Items);
							}
							if (state is StateList)
							{
								StateList list = (StateList)state;
								list.Add();
								SloppyParseJson(jObj.Value, list.Items);
							}
						}
						else
						{
							SloppyParseJson(jObj.Value, items);
						}
					}
					else
					{
						MatchVariables(jObj.Key, ValueText(jObj.Value), items, false);
					}
				}
				else
				{
					string type = obj.GetType().ToString();
					Tracer.Error("Json parser error, not expecting object of type: " + type);
				}
			}
		}

		public override string FindTextNamed(string name)
		{
			// The temporary Text named name receives any scalar whose key matches during the walk,
			// and its Value is returned.
			NotifyArrayList tempColl = new NotifyArrayList();
			Text tempText = new Text();
			tempText.Name = name;
			tempColl.Add(tempText);
			SloppyParseJson(_jData, tempColl);
			return tempText.Value;
		}

		public override bool ConvertDataTo ( StateGroup group )
		{
			NotifyArrayList tempColl = new NotifyArrayList();
			tempColl.Add(group);
			SloppyParseJson(_jData, tempColl);
			return true;
		}

		public override bool ConvertDataTo(StateList list)
		{
			// Only the list overload clears its target first. Both overloads return true whatever
			// the walk matched.
			list.Clear();
			NotifyArrayList tempColl = new NotifyArrayList();
			tempColl.Add(list);
			SloppyParseJson(_jData, tempColl);
			return true;
		}
	}
}
