/* Stand-in for PcdAccess.dll, the board's native reader and writer of PCD (its non-volatile
   settings) and SMBIOS values. The board is not here: PCD values written with PcdWrite are kept in
   memory for the life of the process, and SMBIOS value <id> is read from the SMBIOS_<id>
   environment variable. Like the real calls, each returns 0 on success. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

struct pcd_value {
    uint32_t section, id, size;
    unsigned char *bytes;
    struct pcd_value *next;
};

static struct pcd_value *values;

static struct pcd_value *find(uint32_t section, uint32_t id)
{
    struct pcd_value *value;
    for (value = values; value; value = value->next)
        if (value->section == section && value->id == id)
            return value;
    return NULL;
}

int32_t PcdRead(uint32_t section, uint32_t id, void *bytes, uint32_t size)
{
    struct pcd_value *value = find(section, id);
    if (!value)
        return 1;
    memcpy(bytes, value->bytes, value->size < size ? value->size : size);
    return 0;
}

int32_t PcdWrite(uint32_t section, uint32_t id, void *bytes, uint32_t size)
{
    struct pcd_value *value = find(section, id);
    if (!value) {
        value = calloc(1, sizeof *value);
        value->section = section;
        value->id = id;
        value->next = values;
        values = value;
    }
    free(value->bytes);
    value->bytes = malloc(size ? size : 1);
    memcpy(value->bytes, bytes, size);
    value->size = size;
    return 0;
}

int32_t SmbiosRead(uint32_t id, void *bytes, uint32_t size)
{
    char name[32];
    const char *text;
    snprintf(name, sizeof name, "SMBIOS_%u", id);
    text = getenv(name);
    if (!text)
        return 1;
    memcpy(bytes, text, strlen(text) < size ? strlen(text) : size);
    return 0;
}
