/*
 * Checks that TypeHelper.GetTypeGuid returns the GUID that a type declares through its
 * GuidAttribute.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class TypeHelperTests
    {
        [Guid("0D4C64D3-7E4B-4C6A-9E57-2F3A0B1C9D11")]
        class Marked { }

        [Fact]
        public void GetTypeGuidReturnsTheTypesGuid()
        {
            Assert.Equal(new Guid("0D4C64D3-7E4B-4C6A-9E57-2F3A0B1C9D11"), TypeHelper.GetTypeGuid(typeof(Marked)));
        }
    }
}
