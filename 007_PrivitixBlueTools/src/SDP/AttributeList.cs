using System;

namespace Privitix.BlueTools.SDP
{
	/// <summary>
	/// A class for managing the collection of a service record's attributes. Use this to manage attributes on a LocalService object.
	/// </summary>
	public class AttributeList 
	{
		ServiceRecord serviceRecord;

		internal AttributeList(ServiceRecord serviceRecord)
		{
			this.serviceRecord = serviceRecord;
		}

		/// <summary>
		/// Provides access to attribute values in the collection by attribute id.
		/// </summary>
		/// <param name="attributeID">The id of the attribute to retrieve or set.</param>
		public object this[int attributeID]
		{
			get
			{
				Attribute attr = serviceRecord.GetAttribute(attributeID);
				object o = attr.DataElement.Value;
				return o;
			}

			set 
			{   
				// A locked record rejects writes before any native attribute is created.
				if (serviceRecord.Locked) 
				{  
					
					throw new SdpException(ErrorCode.SdpRecordLocked, "Attempted to change the contents of a locked SDP record");
				}

				DataElement d = new DataElement();
				d.Value = value;
				// The value's SDP type is taken from how DataElement infers it from the object.
				serviceRecord.AddAttribute(new Attribute(attributeID, d));
			}
		}		
	}
}
