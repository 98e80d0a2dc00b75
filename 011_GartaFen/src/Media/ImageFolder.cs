using System;
using System.ComponentModel;
using System.Xml.Serialization;

using GartaFen.Core;
using GartaFen.Core.Collections;

namespace GartaFen.Media
{
	/// <summary>
	/// A container to hold Image Script Objects
	/// </summary>
	[Description("Contains a collection of image objects")]
	public class ImageFolder : Folder
	{
		#region Abstract class overrides
		/// <summary>
		/// Determines which object type this object will seek in collection of items 
		/// </summary>
		[Browsable(false)]
		public override Type ItemType
		{
			// Restricts the folder's contents to Image objects, matching the player's own item
			// type.
			get { return typeof(Image);}
		}
		
		/// <summary>
		/// Determines the type of folders the folder will hold
		/// </summary>
		[Browsable(false)]
		public override Type GroupType
		{
			get 
			{
				// Nested folder type is left to the base class rather than fixed to ImageFolder.
				return base.GroupType;
			}
		}

		/// <summary>
		/// Collection for objects.  Must be named that way so xml serializer can work
		/// with the old style of collections
		/// </summary>
		[Browsable(false), XmlElement("ImageObjects")]
		public override NotifyArrayList Items
		{
			// Overridden only to attach the "ImageObjects" element name, matching Images.Items so
			// folder and top-level lists serialize alike.
			get { return base.Items; }
			set
			{
				base.Items = value;
			}
		}

		#endregion
	}
}
