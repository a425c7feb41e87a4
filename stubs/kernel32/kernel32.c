/* Stand-in for the Windows kernel32 profile function that XADSInfo's IniFile reads with,
   GetPrivateProfileString, built as libkernel32.so so that Mono finds it next to the exe for
   DllImport("kernel32"). Only section and key reads: names match without regard to case, names
   and values are trimmed of blanks, and the path is opened as given. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *load(const char *path, long *len)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    char *buf;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    *len = ftell(f);
    rewind(f);
    buf = malloc(*len + 1);
    *len = fread(buf, 1, *len, f);
    buf[*len] = 0;
    fclose(f);
    return buf;
}

static int same(const char *s, long n, const char *name)
{
    while (n > 0 && isspace((unsigned char)*s)) s++, n--;
    while (n > 0 && isspace((unsigned char)s[n - 1])) n--;
    return (long)strlen(name) == n && strncasecmp(s, name, n) == 0;
}

/* Finds key in section; *val..*vend is its value. */
static int find(const char *buf, long len, const char *sec, const char *key, long *val, long *vend)
{
    long p, e, a, b, k;
    int in = 0;
    for (p = 0; p < len; p = e + 1) {
        for (e = p; e < len && buf[e] != '\n'; e++) ;
        for (a = p; a < e && isspace((unsigned char)buf[a]); a++) ;
        for (b = e; b > a && isspace((unsigned char)buf[b - 1]); b--) ;
        if (a < b && buf[a] == '[') {
            if (in) return 0;
            for (k = a + 1; k < b && buf[k] != ']'; k++) ;
            if (!(in = same(buf + a + 1, k - a - 1, sec))) continue;
        } else if (!in || a == b)
            continue;
        for (k = a; k < b && buf[k] != '='; k++) ;
        if (buf[a] != '[' && k < b && same(buf + a, k - a, key)) {
            for (k++; k < b && isspace((unsigned char)buf[k]); k++) ;
            *val = k, *vend = b;
            return 1;
        }
    }
    return 0;
}

/* Copies the value, or def when the file, section or key is missing, into ret (at most size - 1
   characters) and returns the number copied. */
int GetPrivateProfileString(const char *sec, const char *key, const char *def, char *ret, int size, const char *path)
{
    long len, val, vend, n;
    char *buf = load(path, &len);
    const char *src = def ? def : "";
    if (buf && find(buf, len, sec, key, &val, &vend))
        src = buf + val, n = vend - val;
    else
        n = strlen(src);
    if (n > size - 1) n = size - 1;
    memcpy(ret, src, n);
    ret[n] = 0;
    free(buf);
    return n;
}
