/*
 * Stand-in for the Windows print spooler (winspool.drv), built into libwinspool.Drv.so so that
 * RawPrinterHelper's DllImports load unchanged. A printer is installed when a file named after it
 * stands in the folder that WINSPOOL_DIR names; each document is appended to that file. A call
 * that fails returns 0 and sets errno, which the caller reads as its last error.
 */
#include <errno.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct
{
    char *pDocName;
    char *pOutputFile;
    char *pDatatype;
} DOC_INFO_1A;

typedef struct
{
    char path[PATH_MAX];
    FILE *document;
    int page;
} Printer;

int OpenPrinterA(const char *name, Printer **handle, void *defaults)
{
    const char *dir = getenv("WINSPOOL_DIR");
    *handle = NULL;
    if (dir == NULL || name == NULL || strchr(name, '/') != NULL)
    {
        errno = ENOENT;
        return 0;
    }
    Printer *printer = calloc(1, sizeof(Printer));
    if (printer == NULL)
    {
        return 0;
    }
    snprintf(printer->path, sizeof printer->path, "%s/%s", dir, name);
    if (access(printer->path, W_OK) != 0)
    {
        int error = errno;
        free(printer);
        errno = error;
        return 0;
    }
    *handle = printer;
    return 1;
}

int ClosePrinter(Printer *printer)
{
    if (printer == NULL)
    {
        errno = EBADF;
        return 0;
    }
    if (printer->document != NULL)
    {
        fclose(printer->document);
    }
    free(printer);
    return 1;
}

/* Answers the job's number, as the spooler does; 0 on failure. */
int StartDocPrinterA(Printer *printer, int level, DOC_INFO_1A *info)
{
    static int jobs;
    if (printer == NULL || level != 1 || printer->document != NULL)
    {
        errno = EINVAL;
        return 0;
    }
    printer->document = fopen(printer->path, "ab");
    return printer->document == NULL ? 0 : ++jobs;
}

int StartPagePrinter(Printer *printer)
{
    if (printer == NULL || printer->document == NULL)
    {
        errno = EINVAL;
        return 0;
    }
    printer->page = 1;
    return 1;
}

int WritePrinter(Printer *printer, const void *bytes, int count, int *written)
{
    *written = 0;
    if (printer == NULL || printer->document == NULL || count < 0)
    {
        errno = EINVAL;
        return 0;
    }
    *written = (int)fwrite(bytes, 1, (size_t)count, printer->document);
    return *written == count;
}

int EndPagePrinter(Printer *printer)
{
    if (printer == NULL || !printer->page)
    {
        errno = EINVAL;
        return 0;
    }
    printer->page = 0;
    return 1;
}

int EndDocPrinter(Printer *printer)
{
    if (printer == NULL || printer->document == NULL)
    {
        errno = EINVAL;
        return 0;
    }
    int closed = fclose(printer->document) == 0;
    printer->document = NULL;
    return closed;
}
