/*
 * Stands in for the host's native StudioOpcUa.dll. A server connection is the file
 * <config><name>.uas of Key=Value lines. The host's "new server" and browse dialogs are
 * replaced by questions on the standard input and output.
 * Under Mono on Linux the strings arrive as UTF-16 and the buffers are UTF-8, 1025 chars.
 */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define SIZE 1025

static const char *keys[] = { "Url", "UserName", "Password", "SecurityPolicy", "MessageSecurity", "TrustList", "IssuerList" };

/* UTF-16 to UTF-8, cut to fit out. */
static void utf8(const unsigned short *in, char *out, size_t size)
{
    size_t n = 0;
    for (; in && *in; in++)
    {
        unsigned long c = *in;
        if (c >= 0xD800 && c < 0xDC00 && in[1] >= 0xDC00 && in[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++in - 0xDC00);
        int len = c < 0x80 ? 1 : c < 0x800 ? 2 : c < 0x10000 ? 3 : 4;
        if (n + len >= size)
            break;
        if (len == 1)
            out[n++] = (char)c;
        else
        {
            out[n++] = (char)((0xF0 << (4 - len)) | (c >> (6 * (len - 1))));
            for (int i = len - 2; i >= 0; i--)
                out[n++] = (char)(0x80 | ((c >> (6 * i)) & 0x3F));
        }
    }
    out[n] = 0;
}

/* Asks one question and reads the answer, unbuffered, so that the input can change between calls. */
static void ask(const char *question, char *answer)
{
    size_t n = 0;
    char c;
    printf("%s: ", question);
    fflush(stdout);
    while (read(0, &c, 1) == 1 && c != '\n')
    {
        if (c != '\r' && n < SIZE - 1)
            answer[n++] = c;
    }
    answer[n] = 0;
}

static void uas_path(const unsigned short *config, const char *server, char *path)
{
    utf8(config, path, 4096 - SIZE - 5);
    strcat(strcat(path, server), ".uas");
}

void LoadUaConfigServer(const unsigned short *config, const unsigned short *server, char *url, char *userName,
    char *password, char *securityPolicy, char *messageSecurity, char *trustList, char *issuerList)
{
    char *values[] = { url, userName, password, securityPolicy, messageSecurity, trustList, issuerList };
    char name[SIZE], path[4096], line[4096];
    for (int i = 0; i < 7; i++)
        values[i][0] = 0;
    utf8(server, name, SIZE);
    uas_path(config, name, path);
    FILE *file = fopen(path, "r");
    if (!file)
        return;
    while (fgets(line, sizeof line, file))
    {
        char *value = strchr(line, '=');
        if (!value)
            continue;
        *value++ = 0;
        value[strcspn(value, "\r\n")] = 0;
        for (int i = 0; i < 7; i++)
        {
            if (strcmp(line, keys[i]) == 0)
            {
                strncpy(values[i], value, SIZE - 1);
                values[i][SIZE - 1] = 0;
            }
        }
    }
    fclose(file);
}

void CreateUaConfigServer(const unsigned short *config)
{
    char name[SIZE], path[4096], value[SIZE];
    ask("New server name", name);
    if (!name[0])
        return;
    uas_path(config, name, path);
    FILE *file = fopen(path, "w");
    if (!file)
    {
        perror(path);
        return;
    }
    for (int i = 0; i < 7; i++)
    {
        ask(keys[i], value);
        fprintf(file, "%s=%s\n", keys[i], value);
    }
    fclose(file);
}

void RootBrowse(const unsigned short *config, const unsigned short *server, char *browsePath, char *nodeId)
{
    char name[SIZE];
    utf8(server, name, SIZE);
    printf("Root node of server %s\n", name);
    ask("Browse path", browsePath);
    ask("Node id", nodeId);
}
