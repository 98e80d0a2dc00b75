/*
 * A folder that groups videos: its items serialize under the VideoObjects element, stay hidden
 * from the property grid and hold Video objects, and nested groups are further VideoFolders.
 */
namespace GartaFen.Media.Flash
{
	using System;
	using System.Xml.Serialization;
	using GartaFen.Core;
	using GartaFen.Core.Collections;
	using System.ComponentModel;

	public class VideoFolder : Folder
	{
		[XmlElement("VideoObjects")]
		[Browsable( false )]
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

		[Browsable(false)]
		public override Type ItemType
		{
			get
			{
				return typeof(Video);
			}
		}

		public override Type GroupType
		{
			get
			{
				return typeof(VideoFolder);
			}
		}
	}
}
