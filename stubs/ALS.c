/* Stand-in for the native licence library ALS, which can't be had here: a licence is
   "Key=value" lines, imported into $HOME/.als. Strings handed back are UTF-16. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <uchar.h>
#include <sys/stat.h>

typedef const char *S;
typedef struct { S macCode, name, organization, session, sn; } Assignee;
typedef struct { S organization, name, uri; } Assignor;
typedef struct { S name, uid, version; } Asset;
typedef struct { S expireTime, lastUpdateTime, updateRate, updateTime; } Constraint;

static char license[4096], text[4096], path[1024], id[128];
static char16_t wide[4096];

static const char16_t *toWide(S s)
{
    int n = 0;
    while (*s && n < 4094)
    {
        unsigned c = (unsigned char)*s++, extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0;
        for (c &= 0x7F >> extra; extra && (*s & 0xC0) == 0x80; extra--)
            c = c << 6 | (*s++ & 0x3F);
        if (c > 0xFFFF)
            wide[n++] = 0xD7C0 + (c >> 10), c = 0xDC00 | (c & 0x3FF);
        wide[n++] = c;
    }
    wide[n] = 0;
    return wide;
}

static int load(S file)
{
    FILE *f = fopen(file, "rb");
    if (!f)
        return 0;
    text[0] = '\n';
    text[1 + fread(text + 1, 1, sizeof text - 2, f)] = 0;
    fclose(f);
    return 1;
}

static int machineID(void)
{
    return load("/etc/machine-id") && sscanf(text, "%127s", id) == 1;
}

static char *find(S key, S value)
{
    char pattern[256], *p;
    snprintf(pattern, sizeof pattern, value ? "\n%s=%s\n" : "\n%s=", key, value);
    return (p = strstr(text, pattern)) ? p + strlen(pattern) : NULL;
}

static S store(S softID)
{
    int n = snprintf(path, sizeof path, "%s/.als", getenv("HOME"));
    mkdir(path, 0700);
    snprintf(path + n, sizeof path - n, "/%s", softID);
    return path;
}

int ALS_Initialize(int mode)
{
    return 0;
}

int ALS_GetMachineCode(const char16_t **machineCode)
{
    if (!machineID())
        return 1;
    *machineCode = toWide(id);
    return 0;
}

int ALS_CreateLicense(S version, int mode)
{
    snprintf(license, sizeof license, "Version=%s\n", version);
    return 1;
}

int ALS_AddPartyInfo(int licenseID, Assignor assignor, Assignee assignee)
{
    size_t n = strlen(license);
    snprintf(license + n, sizeof license - n, "SN=%s\nMacCode=%s\nOrganization=%s\nURI=%s\n",
        assignee.sn, assignee.macCode, assignee.organization, assignor.uri);
    return 0;
}

int ALS_AddPermissionInfo(int licenseID, Asset asset, Constraint constraint, S rights)
{
    size_t n = strlen(license);
    snprintf(license + n, sizeof license - n, "SoftID=%s\nRights=%s\nExpireTime=%s\nLastUpdateTime=%s\nUpdateRate=%s\nUpdateTime=%s\n",
        asset.uid, rights, constraint.expireTime, constraint.lastUpdateTime, constraint.updateRate, constraint.updateTime);
    return 0;
}

int ALS_GetLicense(int licenseID, const char16_t **text)
{
    *text = toWide(license);
    return 0;
}

int ALS_ImportLicense(S licenseFile, S softID)
{
    FILE *f;
    int known = machineID();
    if (!load(licenseFile))
        return -2;
    if (!known || !find("MacCode", id))
        return -4;
    if (!find("SoftID", softID))
        return -5;
    if (!(f = fopen(store(softID), "wb")))
        return -6;
    fputs(text + 1, f);
    fclose(f);
    return 0;
}

int ALS_GetStatusEx(S softID)
{
    struct tm t = { .tm_isdst = -1 };
    char *p;
    if (!load(store(softID)))
        return -1;
    if (!(p = find("ExpireTime", NULL)) || !strptime(p, "%Y-%m-%d %H:%M:%S", &t))
        return -3;
    double late = difftime(time(NULL), mktime(&t));
    return late <= 0 ? 1 : late <= 30 * 86400.0 ? 2 : 3;
}

int ALS_GetErrorMessage(int errorNo, const char16_t **message)
{
    static const char16_t *texts[] = { u"未导入证书", u"无法读取证书文件", u"证书格式错误", u"证书与本机不符", u"证书与软件不符" };
    *message = errorNo <= -1 && errorNo >= -5 ? texts[-1 - errorNo] : u"未知错误";
    return 0;
}
