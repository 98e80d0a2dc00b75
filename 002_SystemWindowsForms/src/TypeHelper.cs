/*
 * Parses the GuidAttribute declared on a type into a Guid, returning Guid.Empty when the type has
 * none.
 */
using System;
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
    public class TypeHelper
    {
        public static Guid GetTypeGuid(Type t)
        {
            // Inherited attributes are ignored because of the false argument, and the first match
            // returns at once.
            foreach (GuidAttribute a in 
                t.GetCustomAttributes(typeof(GuidAttribute), false))
            {
                return new Guid(a.Value);
            }

            return Guid.Empty;
        }
    }

}
