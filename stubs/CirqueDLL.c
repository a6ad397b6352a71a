/*
 * Stand-in for the Cirque (Tactix) touchpad driver. The finger is a text file named by the
 * environment variable STUB_TOUCHPAD holding "x y z": z above 15 is a finger on the pad, 15 or less
 * no finger. Without the file every reading is 0 0 0.
 */
#include <stdio.h>
#include <stdlib.h>

int InitialiseCirque(void)
{
    return 1;
}

int CloseCirque(void)
{
    return 1;
}

int GetData(long long *x, long long *y, long long *z)
{
    const char *path = getenv("STUB_TOUCHPAD");
    FILE *f = path ? fopen(path, "r") : NULL;
    long long values[3] = { 0, 0, 0 };
    if (f) {
        if (fscanf(f, "%lld %lld %lld", &values[0], &values[1], &values[2]) != 3)
            values[0] = values[1] = values[2] = 0;
        fclose(f);
    }
    *x = values[0];
    *y = values[1];
    *z = values[2];
    return f != NULL;
}
