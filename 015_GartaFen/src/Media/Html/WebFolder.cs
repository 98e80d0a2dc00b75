using System;
using System.ComponentModel;
using System.Xml.Serialization;

using GartaFen.Core;
using GartaFen.Core.Collections;

namespace GartaFen.Media.Html
{
	/// <summary>
	/// A user created folder that holds objects within a website.
	/// </summary>
	
	public class WebFolder : Folder
	{
		[Browsable(false)]
		public override Type ItemType
		{
			get
			{
				return typeof(WebPage);
			}
		}
		
		[Browsable(false)]
		[XmlElement("WebPageObjects")]
		public override NotifyArrayList Items
		{
			get
			{
				return base.Items;
			}
			set
			{
				base.Items = value;
			}
		}
	}
}
