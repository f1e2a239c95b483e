/*
 * Stand-in for Mpr.dll, the Windows network-provider library, which these machines lack. It has
 * the three calls that Win32/winnetwk.cs declares and enumerates a network of one workgroup,
 * "WORKGROUP", whose servers are the host names listed one a line in the file that the
 * environment variable MPR_STANDIN_HOSTS names. Without that file there is no network.
 * The library builds it as libMpr.so beside the assembly, where Mono finds it for "Mpr.dll".
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define NO_ERROR 0
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_NO_NETWORK 1222
#define RESOURCETYPE_ANY 0
#define RESOURCEDISPLAYTYPE_DOMAIN 1
#define RESOURCEDISPLAYTYPE_SERVER 2
#define RESOURCEUSAGE_CONTAINER 2
#define WORKGROUP "WORKGROUP"
#define MAX_HOSTS 256

typedef struct {
    unsigned dwScope, dwType, dwDisplayType, dwUsage;
    char *lpLocalName, *lpRemoteName, *lpComment, *lpProvider;
} NETRESOURCEA;

typedef struct {
    int count, next;
    char *names[MAX_HOSTS];
    unsigned displayType;
} Enumeration;

unsigned WNetOpenEnumA(unsigned scope, unsigned type, unsigned usage, NETRESOURCEA *container, void **handle)
{
    const char *path = getenv("MPR_STANDIN_HOSTS");
    FILE *hosts = path ? fopen(path, "r") : NULL;
    if (!hosts)
        return ERROR_NO_NETWORK;
    Enumeration *e = calloc(1, sizeof(Enumeration));
    if (!container || !container->lpRemoteName) {
        /* The root of the network holds the workgroup. */
        e->names[e->count++] = strdup(WORKGROUP);
        e->displayType = RESOURCEDISPLAYTYPE_DOMAIN;
    } else if (strcmp(container->lpRemoteName, WORKGROUP) == 0) {
        char line[256];
        while (e->count < MAX_HOSTS && fgets(line, sizeof line, hosts)) {
            line[strcspn(line, "\r\n")] = 0;
            if (!*line)
                continue;
            char *name = malloc(strlen(line) + 3);
            sprintf(name, "\\\\%s", line);
            e->names[e->count++] = name;
        }
        e->displayType = RESOURCEDISPLAYTYPE_SERVER;
    }
    fclose(hosts);
    *handle = e;
    return NO_ERROR;
}

unsigned WNetEnumResourceA(void *handle, unsigned *count, void *buffer, unsigned *size)
{
    Enumeration *e = handle;
    if (e->next >= e->count)
        return ERROR_NO_MORE_ITEMS;
    /* Records from the start of the buffer, their strings from its end. */
    NETRESOURCEA *records = buffer;
    char *strings = (char *)buffer + *size;
    unsigned n = 0;
    while (n < *count && e->next < e->count) {
        size_t length = strlen(e->names[e->next]) + 1;
        if ((char *)(records + n + 1) > strings - length)
            break;
        strings -= length;
        memcpy(strings, e->names[e->next], length);
        memset(&records[n], 0, sizeof(NETRESOURCEA));
        records[n].dwScope = 2;
        records[n].dwType = RESOURCETYPE_ANY;
        records[n].dwDisplayType = e->displayType;
        records[n].dwUsage = RESOURCEUSAGE_CONTAINER;
        records[n].lpRemoteName = strings;
        n++;
        e->next++;
    }
    if (n == 0)
        return ERROR_MORE_DATA;
    *count = n;
    return NO_ERROR;
}

unsigned WNetCloseEnum(void *handle)
{
    Enumeration *e = handle;
    for (int i = 0; i < e->count; i++)
        free(e->names[i]);
    free(e);
    return NO_ERROR;
}
