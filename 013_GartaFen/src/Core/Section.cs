using System;
using System.ComponentModel;//for Description
using System.IO; //for MemoryStream
using System.Text; //for Encoding


namespace GartaFen.Core
{
	/// <summary>
	/// A section is an organising entity within Camera Scripts that contains 
	/// multiple scripts.  Sections could be used to store different 
	/// comic artists script or group together a collection of scripts that 
	/// are used for a particular episode or story. Sections can also be exported and
    /// imported as well as scripts.
	/// </summary>
    [GartaFen.Attributes.Type.ProjectIcon(@"folder.gif")]
	public abstract class Section : BaseScriptCollection
	{
        /// <summary>
        /// Constructor for the Section class. 
        /// </summary>
		protected Section()
		{
		}
	}

}
