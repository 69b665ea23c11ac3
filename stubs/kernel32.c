/*
 * Stand-in for the two kernel32.dll functions that IniFileReader declares, GetPrivateProfileString
 * and GetPrivateProfileInt, for Mono off Windows (mapped by ZipInterop.dll.config). It reads the
 * INI file itself: "[section]" lines and "key=value" lines, names matched without regard to case,
 * spaces around names and values dropped. A backslash in the file name stands for the path
 * separator, as the callers build Windows paths.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* The value of key in section, to be freed by the caller, or NULL when the file, section or key is missing. */
static char *lookup(const char *section, const char *key, const char *fileName)
{
    char *path, *p, *line = NULL, *value = NULL;
    size_t capacity = 0;
    int inSection = 0;
    FILE *file;

    if (section == NULL || key == NULL || fileName == NULL)
        return NULL;
    path = strdup(fileName);
    for (p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    file = fopen(path, "r");
    free(path);
    if (file == NULL)
        return NULL;

    while (value == NULL && getline(&line, &capacity, file) != -1)
    {
        char *text = line, *equals;
        if (strncmp(text, "\xEF\xBB\xBF", 3) == 0)
            text += 3;
        text = trim(text);
        if (*text == '[')
        {
            char *close = strchr(text, ']');
            if (close != NULL)
                *close = '\0';
            inSection = strcasecmp(trim(text + 1), section) == 0;
        }
        else if (inSection && (equals = strchr(text, '=')) != NULL)
        {
            *equals = '\0';
            if (strcasecmp(trim(text), key) == 0)
                value = strdup(trim(equals + 1));
        }
    }
    free(line);
    fclose(file);
    return value;
}

/* Copies the value, else lpDefault, into at most nSize characters with the terminator; returns the count copied. */
int GetPrivateProfileString(const char *lpAppName, const char *lpKeyName, const char *lpDefault,
                            char *lpReturnedString, int nSize, const char *lpFileName)
{
    char *value = lookup(lpAppName, lpKeyName, lpFileName);
    const char *source = value != NULL ? value : (lpDefault != NULL ? lpDefault : "");
    int length = 0;

    if (nSize > 0)
    {
        length = (int)strlen(source);
        if (length > nSize - 1)
            length = nSize - 1;
        memcpy(lpReturnedString, source, length);
        lpReturnedString[length] = '\0';
    }
    free(value);
    return length;
}

/* The value as an integer, else nDefault when it is missing or not a number. */
int GetPrivateProfileInt(const char *lpAppName, const char *lpKeyName, int nDefault, const char *lpFileName)
{
    char *value = lookup(lpAppName, lpKeyName, lpFileName), *end;
    int result = nDefault;

    if (value != NULL)
    {
        long number = strtol(value, &end, 10);
        if (end != value)
            result = (int)number;
    }
    free(value);
    return result;
}
