/* Stand-in for the two kernel32 calls of INI.IniFile, which exist only on Windows:
   they read and write a plain INI file of [Section] lines and Key=Value lines. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *load(const char *path)
{
    FILE *f = fopen(path, "rb");
    long n = 0;
    char *text;
    if (f) {
        fseek(f, 0, SEEK_END);
        n = ftell(f);
        rewind(f);
    }
    text = calloc(n + 1, 1);
    if (f) {
        n = fread(text, 1, n, f);
        fclose(f);
    }
    return text;
}

/* Finds key in section: returns 1 with the key's line in [*at, *end). *section_end is where the
   section's lines end, or -1 when there is no such section. */
static int find(const char *text, const char *section, const char *key, long *at, long *end, long *section_end)
{
    long pos = 0, n = strlen(text), klen = strlen(key), slen = strlen(section);
    int in = 0;
    *section_end = -1;
    while (pos < n) {
        const char *line = text + pos;
        long len = strcspn(line, "\n"), next = pos + len + (pos + len < n);
        if (len && line[len - 1] == '\r')
            len--;
        if (len && line[0] == '[')
            in = len == slen + 2 && line[len - 1] == ']' && !strncasecmp(line + 1, section, slen);
        else if (in && len > klen && line[klen] == '=' && !strncasecmp(line, key, klen)) {
            *at = pos;
            *end = pos + len;
            return 1;
        }
        if (in)
            *section_end = next;
        pos = next;
    }
    return 0;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    char *text = load(path);
    long n = strlen(text), at = n, end = n, section_end;
    int found = find(text, section, key, &at, &end, &section_end);
    FILE *f = fopen(path, "w");
    if (!f) {
        free(text);
        return 0;
    }
    if (!found && section_end >= 0)
        at = end = section_end;
    fwrite(text, 1, at, f);
    if (at > 0 && text[at - 1] != '\n')
        fputc('\n', f);
    if (!found && section_end < 0)
        fprintf(f, "[%s]\n", section);
    fprintf(f, found ? "%s=%s" : "%s=%s\n", key, value);
    fputs(text + end, f);
    fclose(f);
    free(text);
    return 1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buffer, int size, const char *path)
{
    char *text = load(path);
    long at, end, section_end, len = strlen(def);
    const char *value = def;
    if (find(text, section, key, &at, &end, &section_end)) {
        value = text + at + strlen(key) + 1;
        len = end - (value - text);
    }
    if (len > size - 1)
        len = size - 1;
    memcpy(buffer, value, len);
    buffer[len] = 0;
    free(text);
    return len;
}
