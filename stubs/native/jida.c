/* Stand-in for jida.dll (the board's hardware watchdog): one board, every call succeeds and does nothing. */
#include <stdint.h>

int JidaDllInitialize(void) { return 1; }

int JidaDllUninitialize(void) { return 1; }

int JidaDllIsAvailable(void) { return 1; }

uint32_t JidaBoardCount(const char *classStr, uint32_t flags) { return 1; }

int JidaBoardOpen(const char *classStr, uint32_t num, uint32_t flags, uint32_t *handle) { *handle = 1; return 1; }

int JidaBoardClose(uint32_t handle) { return 1; }

int JidaWDogSetConfig(uint32_t handle, uint32_t type, uint32_t timeout, uint32_t delay, uint32_t mode) { return 1; }

int JidaWDogTrigger(uint32_t handle, uint32_t type) { return 1; }
