/*
 * Holds two layout sizes for a document's views, a script view width and an events view height,
 * each a plain get/set over a private field that starts with a default.
 */
using System;
using System.Xml.Serialization;
using OpenNETCF;

using GartaFen.EditorLib;

namespace EaselEditor.Code
{
	#region ViewSettings

	/// <summary>
	/// Settings for the 'views' of a document.
	/// </summary>
	[Serializable]
    public class ViewSettings
    {
		#region Constructors
		
        public ViewSettings()
        {
        }
        
		#endregion
		
		#region Properties
		
        public int ScriptViewWidth
        {
            get { return _scriptViewWidth; }
            set { _scriptViewWidth = value; }
        }

        public int EventsViewHeight
        {
            get { return _eventsViewHeight; }
            set { _eventsViewHeight = value; }
        }
        
		#endregion
		
        #region Fields

        /// <summary>
        /// These defaults stay until a setter assigns another value, and neither property checks
        /// the range, so zero or negative sizes are stored as given.
        /// </summary>
        private int _scriptViewWidth = 200;
        private int _eventsViewHeight = 150;

        #endregion
    }

	#endregion
}
