using System;

namespace Privitix.BlueTools.SDP
{
	/// <summary>
	/// Specifies the data element type descriptor that gives the type of the data element.
	/// The descriptors are described in the Bluetooth specification.
	/// </summary>
	public enum DataType
	{
        /// <summary>
        /// Null data type
        /// </summary>
		Null = 0,
        
        /// <summary>
        /// Integer datatype 8, 16, 32 or 64 bit 
        /// </summary>
        UnsignedInteger = 1,

        /// <summary>
        /// Signed integer datatype 8, 16, 32 or 64 bit data type.
        /// </summary>
        SignedInteger = 2,

        /// <summary>
        /// Universally unique identifyer data type.
        /// </summary>
        UniversallyUniqueIdentifier = 3,

        /// <summary>
        /// String data type.
        /// </summary>
        String = 4,

        /// <summary>
        /// Boolean data type.
        /// </summary>
        Boolean = 5,

        /// <summary>
        /// A data element sequence data type.
        /// </summary>
        DataElementSequence = 6,

        /// <summary>
        /// A data element alternative data type.
        /// </summary>
        DataElementAlternative = 7,

        /// <summary>
        /// Universal resource locator.
        /// </summary>
        UniversalResourceLocator = 8
	}
}
