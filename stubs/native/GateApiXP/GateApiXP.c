/* Stand-in for GpsGate's GateApiXP library (010's GpsGate port): no GpsGate runs here, so starting,
   opening or writing to it fails with an error, reading gives nothing, and licence registration
   always refuses. Errors are read back through Error_ErrNum and Error_ErrDesc. */
#include <stdint.h>

#define MAX_HANDLES 256
static int next_handle;
static short err_num[MAX_HANDLES];
static const uint16_t *err_desc[MAX_HANDLES];
static uint16_t not_running[] = u"GpsGate is not running";
static uint16_t refused[] = u"GpsGate licence refused";

static int new_handle(void) { return next_handle < MAX_HANDLES - 1 ? ++next_handle : next_handle; }
static void set_err(int h, short num, const uint16_t *desc) { err_num[h] = num; err_desc[h] = desc; }

int Simple_New(void) { return new_handle(); }
int Simple_GetErrHandle(int h) { return h; }
void Simple_StartGpsGate(int h) { set_err(h, 1, not_running); }
void Simple_Open(int h, const uint16_t *name) { set_err(h, 1, not_running); }
void Simple_Close(int h) { set_err(h, 0, 0); }
void Simple_Write(int h, const uint16_t *data) { set_err(h, 1, not_running); }
int Simple_Read(int h, int timeout, const uint16_t **str) { *str = 0; return 0; }
int L_New(void) { return new_handle(); }
int L_GetErrHandle(int h) { return h; }
void L_Reg(int h, const uint16_t *email, const uint16_t *key, int days) { set_err(h, 2, refused); }
short Error_ErrNum(int h) { return err_num[h]; }
void Error_ErrDesc(int h, const uint16_t **msg) { *msg = err_desc[h]; }
