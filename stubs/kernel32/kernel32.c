/*
 * Stand-in of the two kernel32 private-profile functions that CmTray's IniFile calls, for running
 * it under Mono off Windows, where kernel32 is missing. Built as libkernel32.so next to CmTray.exe,
 * where Mono finds it. It reads and writes a plain INI file; '\' in the path is taken as '/'.
 * Section and key names compare without regard to case, as on Windows.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define LINE_MAX_LEN 1024

static char *unix_path(const char *path)
{
    char *p = strdup(path ? path : "");
    for (char *c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

static char *trim(char *s)
{
    while (isspace((unsigned char)*s))
        s++;
    char *end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* "[name]" sets *section to name and returns 1; "key=value" splits into *key, *value and returns 2. */
static int parse_line(char *line, char **section, char **key, char **value)
{
    char *s = trim(line);
    if (*s == '[') {
        char *close = strchr(s, ']');
        if (close) {
            *close = '\0';
            *section = trim(s + 1);
            return 1;
        }
        return 0;
    }
    char *eq = strchr(s, '=');
    if (*s == ';' || *s == '#' || !eq)
        return 0;
    *eq = '\0';
    *key = trim(s);
    *value = trim(eq + 1);
    return 2;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size,
                            const char *file_path)
{
    const char *found = def ? def : "";
    char *path = unix_path(file_path);
    FILE *f = fopen(path, "r");
    free(path);
    char line[LINE_MAX_LEN], *k, *v, *sec;
    char *copy = NULL;
    int in_section = 0;
    while (f && fgets(line, sizeof line, f)) {
        int kind = parse_line(line, &sec, &k, &v);
        if (kind == 1)
            in_section = section && strcasecmp(sec, section) == 0;
        else if (kind == 2 && in_section && key && strcasecmp(k, key) == 0) {
            copy = strdup(v);
            found = copy;
            break;
        }
    }
    if (f)
        fclose(f);
    int n = 0;
    if (size > 0) {
        n = (int)strlen(found);
        if (n > size - 1)
            n = size - 1;
        memcpy(ret, found, n);
        ret[n] = '\0';
    }
    free(copy);
    return n;
}

int64_t WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file_path)
{
    if (!section || !key)
        return 0;
    char *path = unix_path(file_path);
    FILE *f = fopen(path, "r");
    size_t cap = 4096, len = 0;
    char *out = malloc(cap);
    out[0] = '\0';
    char line[LINE_MAX_LEN], work[LINE_MAX_LEN], *k, *v, *sec;
    int in_section = 0, section_seen = 0, written = 0;

#define APPEND(text)                                                                                   \
    do {                                                                                               \
        const char *t_ = (text);                                                                       \
        size_t l_ = strlen(t_);                                                                        \
        while (len + l_ + 1 > cap)                                                                     \
            out = realloc(out, cap *= 2);                                                              \
        memcpy(out + len, t_, l_ + 1);                                                                 \
        len += l_;                                                                                     \
    } while (0)

    char entry[LINE_MAX_LEN];
    snprintf(entry, sizeof entry, "%s=%s\n", key, value ? value : "");
    while (f && fgets(line, sizeof line, f)) {
        strcpy(work, line);
        int kind = parse_line(work, &sec, &k, &v);
        if (kind == 1) {
            if (in_section && !written) {
                APPEND(entry);
                written = 1;
            }
            in_section = strcasecmp(sec, section) == 0;
            section_seen |= in_section;
        } else if (kind == 2 && in_section && strcasecmp(k, key) == 0) {
            if (!written)
                APPEND(entry);
            written = 1;
            continue;
        }
        APPEND(line);
        if (len > 0 && out[len - 1] != '\n')
            APPEND("\n");
    }
    if (f)
        fclose(f);
    if (!written) {
        if (!section_seen) {
            char head[LINE_MAX_LEN];
            snprintf(head, sizeof head, "[%s]\n", section);
            APPEND(head);
        }
        APPEND(entry);
    }
    f = fopen(path, "w");
    free(path);
    if (!f) {
        free(out);
        return 0;
    }
    fputs(out, f);
    fclose(f);
    free(out);
    return 1;
}
