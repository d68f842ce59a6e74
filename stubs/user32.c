/* Stand-in for user32.dll under Mono: a message box that nobody answers. MessageBoxTimeout writes caption and
   text to standard error, waits out its time and returns the timed-out code. Built by src/Update.csproj into
   the output as libuser32.so; App.config maps user32.dll to it. */
#include <stdint.h>
#include <stdio.h>
#include <time.h>

static void write_utf16(const uint16_t *text)
{
    for (; text && *text; text++)
    {
        uint32_t c = *text;
        if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
        if (c < 0x80)
            fputc((int)c, stderr);
        else if (c < 0x800)
            fprintf(stderr, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
        else if (c < 0x10000)
            fprintf(stderr, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
        else
            fprintf(stderr, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F), 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
    }
}

int MessageBoxTimeout(void *owner, const uint16_t *text, const uint16_t *caption, int type, int language, int milliseconds)
{
    struct timespec wait = {milliseconds / 1000, (milliseconds % 1000) * 1000000L};
    write_utf16(caption);
    fputs(": ", stderr);
    write_utf16(text);
    fputc('\n', stderr);
    fflush(stderr);
    nanosleep(&wait, NULL);
    return 32000;
}

void *GetActiveWindow(void)
{
    return NULL;
}

int IsWindow(void *window)
{
    return window != NULL;
}
