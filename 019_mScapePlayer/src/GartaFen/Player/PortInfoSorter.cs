/*
 * Orders PortInfo objects by ascending port number, for use with non-generic sorts such as
 * ArrayList.Sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GartaFen.Player
{
    public class PortInfoSorter : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            // A null on either side counts as equal to the other item.
            if( x == null || y == null )
                return 0;
            PortInfo px = x as PortInfo;
            PortInfo py = y as PortInfo;

            return px.PortNumber.CompareTo( py.PortNumber );
        }

        #endregion
    }
}
