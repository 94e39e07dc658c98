/* Stand-in for SX_GPIO.dll (the board's GPIO ports): writes do nothing, reads give 0. */
#include <stdint.h>

void SetPortDir(int32_t port, uint8_t dir) { }

uint8_t GetPortDir(int32_t port) { return 0; }

uint8_t ReadPort(int32_t port) { return 0; }

void WritePort(int32_t port, uint8_t value) { }
