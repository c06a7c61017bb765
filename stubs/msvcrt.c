/* Stand-in for Windows' C runtime, msvcrt.dll: new, delete and labs with Windows' 32-bit long.
   Linked with libm, so that the rest of the C library (sqrt, atan2, memset, ...) is found through it. */
#include <stddef.h>

void *malloc(size_t size);
void free(void *p);

void *new(unsigned size) { return malloc(size); }
void delete(void *p) { free(p); }
int labs(int x) { return x < 0 ? -x : x; }
