/*
 * Attribute types that each keep one value given to their constructor and expose it through a
 * read-only property.
 */
using System;

namespace System.ComponentModel
{
    public class BrowsableAttribute : Attribute
	{ 
		public bool Browsable
		{
			get
			{
				return _browsable;
			}
		}
		/// <summary>
		/// The default of true is always replaced by the constructor argument.
		/// </summary>
		private bool _browsable = true;
		public BrowsableAttribute(bool browsable)
		{
			_browsable = browsable;
		}
	}

    public class DescriptionAttribute : Attribute
	{ 
		public string Description
		{
			get
			{
				return _description;
			}
		}
		private string _description = "";
		public DescriptionAttribute(string description)
		{
			_description = description;
		
		}
	}
 
	public class CategoryAttribute : Attribute
	{
		private string _category;
		public string Category
		{
			get
			{
				return _category;
			}
		}
		
		public CategoryAttribute(string category)
		{
			_category = category;
		}
	}

}
