/* Stand-in for gx.dll (GAPI) of Windows Mobile, the calls GartaFen's GX class makes: taking the
   device's buttons for the program (GXOpenInput, GXCloseInput) and suspending or resuming
   (GXSuspend, GXResume); the state is kept. The callers ask for C++ decorated names, which an
   ELF symbol can't carry ("@@" names a symbol version): GartaFen.dll.config maps each to the
   plain name here. Built into libgx.so. */
static int input_open, suspended;

int GXOpenInput(void) { input_open = 1; return 1; }
int GXCloseInput(void) { input_open = 0; return 1; }
int GXSuspend(void) { suspended = 1; return 1; }
int GXResume(void) { suspended = 0; return 1; }
