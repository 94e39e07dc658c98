/* Stand-in for Windows CE aygshell.dll: SHFullScreen does nothing and reports success. */
#include <stdint.h>

int SHFullScreen(void *hwnd, int32_t state) { return 1; }
