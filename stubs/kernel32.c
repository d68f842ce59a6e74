/* Stand-in for kernel32.dll under Mono: GetPrivateProfileString and WritePrivateProfileString over real INI
   files, for one section and key, as Windows does them. Built by src/Update.csproj into the output as
   libkernel32.so; App.config maps kernel32.dll to it. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Where a section and a key stand in the text: the key's line, its value, and where a new key goes. */
struct spot
{
    int section;
    size_t insert, line, line_end;
    const char *value, *value_end;
};

static char *read_all(const char *path)
{
    FILE *file = fopen(path, "rb");
    char *text;
    long length;
    if (!file)
        return NULL;
    fseek(file, 0, SEEK_END);
    length = ftell(file);
    rewind(file);
    text = malloc(length + 1);
    text[fread(text, 1, length, file)] = 0;
    fclose(file);
    return text;
}

static void trim(const char **start, const char **end)
{
    while (*start < *end && isspace((unsigned char)**start))
        (*start)++;
    while (*end > *start && isspace((unsigned char)(*end)[-1]))
        (*end)--;
}

/* Names are matched without regard to case. */
static int same(const char *start, const char *end, const char *name)
{
    size_t length = strlen(name);
    return (size_t)(end - start) == length && strncasecmp(start, name, length) == 0;
}

static struct spot find(const char *text, const char *section, const char *key)
{
    struct spot spot = {0, 0, 0, 0, NULL, NULL};
    const char *line = text;
    int inside = 0;
    while (*line)
    {
        const char *newline = strchr(line, '\n');
        const char *next = newline ? newline + 1 : line + strlen(line);
        const char *start = line, *end = newline ? newline : next;
        trim(&start, &end);
        if (start < end && *start == '[')
        {
            const char *name = start + 1, *close = memchr(start, ']', end - start);
            const char *name_end = close ? close : end;
            trim(&name, &name_end);
            inside = same(name, name_end, section);
            if (inside && !spot.section)
                spot.section = 1, spot.insert = next - text;
        }
        else if (inside && start < end)
        {
            const char *equals = memchr(start, '=', end - start);
            spot.insert = next - text;
            if (equals && !spot.value)
            {
                const char *name_end = equals, *value = equals + 1, *value_end = end;
                trim(&start, &name_end);
                trim(&value, &value_end);
                if (same(start, name_end, key))
                {
                    spot.line = line - text;
                    spot.line_end = next - text;
                    spot.value = value;
                    spot.value_end = value_end;
                }
            }
        }
        line = next;
    }
    return spot;
}

/* Copies the key's value, else the default, cut to the buffer; returns the count copied. */
int GetPrivateProfileString(const char *section, const char *key, const char *fallback, char *buffer, int size, const char *path)
{
    char *text = read_all(path);
    struct spot spot = find(text ? text : "", section, key);
    const char *value = spot.value ? spot.value : fallback ? fallback : "";
    size_t length = spot.value ? (size_t)(spot.value_end - spot.value) : strlen(value);
    if (size <= 0)
        length = 0;
    else
    {
        if (length > (size_t)size - 1)
            length = size - 1;
        memcpy(buffer, value, length);
        buffer[length] = 0;
    }
    free(text);
    return (int)length;
}

/* Creates the file, section or key, or replaces the value; a null value removes the key. */
int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    char *text = read_all(path);
    const char *old = text ? text : "";
    struct spot spot = find(old, section, key);
    size_t cut = strlen(old), resume = cut;
    FILE *file;
    if (spot.value)
        cut = spot.line, resume = spot.line_end;
    else if (!value)
    {
        free(text);
        return 1;
    }
    else if (spot.section)
        cut = resume = spot.insert;
    file = fopen(path, "wb");
    if (file)
    {
        fwrite(old, 1, cut, file);
        if (value)
        {
            if (cut > 0 && old[cut - 1] != '\n')
                fputs("\r\n", file);
            if (!spot.section)
                fprintf(file, "[%s]\r\n", section);
            fprintf(file, "%s=%s\r\n", key, value);
        }
        fputs(old + resume, file);
        fclose(file);
    }
    free(text);
    return file != NULL;
}
