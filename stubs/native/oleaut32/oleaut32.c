/* Stand-in for oleaut32.dll's SysFreeString, which 007 calls to free the BSTRs that the BlueTools
   stand-in (stubs/native/BlueTools) returns: a 4-byte length prefix, then UTF-16 characters. */
#include <stdlib.h>

int SysFreeString(char *bstr)
{
	if (bstr)
		free(bstr - 4);
	return 0;
}
