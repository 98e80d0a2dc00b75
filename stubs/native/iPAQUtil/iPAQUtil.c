/* Stand-in for iPAQUtil.dll of the handheld, the call the player makes: iPAQGetModelID, the
   device's model, here the one the environment variable IPAQ_MODEL names (none set: the call
   fails, as on a device without the library). Built into libiPAQUtil.so. */
#include <stdlib.h>
#include <string.h>

int iPAQGetModelID(char *model)
{
	const char *name = getenv("IPAQ_MODEL");
	if (!name || !*name)
		return 0;
	strncpy(model, name, 39);
	model[39] = 0;
	return 1;
}
