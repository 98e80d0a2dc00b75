/*
 * Pairs a library's base path with its LibraryTypes value; both are set once in the constructor
 * and exposed read-only through Path and LibraryType.
 */
namespace mscapelibrary.User_Controls
{
    public class MediascapeLibraryInfo
    {
        private string _basePath;
        private LibraryTypes _type;
        /// <summary>
        /// The parameters share the field names, so the body needs "this." to assign the fields
        /// instead of each parameter to itself.
        /// </summary>
        public MediascapeLibraryInfo(string _basePath, LibraryTypes _type)
        {
            this._basePath = _basePath;
            this._type = _type;
        }
        public string Path
        {
            get
            {
                return _basePath;
            }
        }
        public LibraryTypes LibraryType
        {
            get
            {
                return _type;
            }
        }
    }
}
