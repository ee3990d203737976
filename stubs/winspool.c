/* Stand-in for the Windows spooler's winspool.drv on CUPS: SetDefaultPrinter makes
   the named queue the default, and returns false when there is no such queue. */
#include <cups/cups.h>

int SetDefaultPrinter(const char *name)
{
    cups_dest_t *dests, *dest;
    int count = cupsGetDests(&dests), i;

    dest = cupsGetDest(name, NULL, count, dests);
    if (dest != NULL)
    {
        for (i = 0; i < count; i++)
            dests[i].is_default = 0;
        dest->is_default = 1;
        cupsSetDests(count, dests);
    }
    cupsFreeDests(count, dests);
    return dest != NULL;
}
