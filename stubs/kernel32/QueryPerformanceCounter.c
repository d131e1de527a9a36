/*
 * Stands in for kernel32's high-resolution performance counter (QueryPerformanceCounter,
 * QueryPerformanceFrequency), which CodeTimer.Timer calls through P/Invoke and Mono lacks on Linux.
 * The counter is the monotonic clock, counted in ticks of the frequency reported here (1 GHz: nanoseconds).
 * Both return non-zero on success, as kernel32 does.
 */
#include <stdint.h>
#include <time.h>

#define TICKS_PER_SECOND 1000000000ULL

int QueryPerformanceFrequency(uint64_t *frequency)
{
    *frequency = TICKS_PER_SECOND;
    return 1;
}

int QueryPerformanceCounter(uint64_t *count)
{
    struct timespec now;

    if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
    {
        return 0;
    }

    *count = (uint64_t)now.tv_sec * TICKS_PER_SECOND + (uint64_t)now.tv_nsec;
    return 1;
}
