/*
 * Stand-in for Dante_API.dll, the vendor's native library that BiultNet, FrmDeviceManage and
 * DanteOpr (001_WpfApp) call to find Dante devices and to read and set their network settings.
 * The vendor library is not in the tree; this is our own small replacement with only the
 * functions the code calls. On Windows the real library is used.
 *
 * It talks to the devices in a small text format of our own over UDP, one datagram per message,
 * fields separated by '\n'. The devices answer; nothing here is made up:
 *   BROWSE                                 -> NAME \n name \n ip:port   (every device)
 *   INFO  \n name                          -> INFO \n name \n mac \n static(0|1) \n ip \n mask \n dns \n gateway
 *   DHCP  \n name \n 0|1                   -> INFO ...  (the settings it will apply)
 *   SET   \n name \n ip \n mask \n dns \n gateway -> INFO ...
 *   RESET \n name                          -> no answer; the device applies its settings
 * INFO answers go to the socket of the running listener (StartListener), which keeps them for
 * GetMAC / GetIP / ... and then calls the registered callback.
 *
 * Where requests go: the environment variable DANTE_API_ADDRESS ("ip:port") points them at one
 * address (127.0.0.1 and the device stand-in's --dante port for the tests and runs here);
 * otherwise the IPv4 broadcast of the interfaces BrowseDevices was given (nic0 / nic1, interface
 * numbers), or 255.255.255.255, on port DANTE_PORT.
 *
 * One BrowseDevices serves both declarations: FrmDeviceManage's, without arguments, leaves nic0 /
 * nic1 undefined, so its browse goes where DANTE_API_ADDRESS or no matching card sends it.
 *
 * Strings returned are malloc'ed: Mono's marshaller frees them.
 * Build: gcc -shared -fPIC -O2 -o libDante_API.so dante.c -lpthread (Mono finds it for "Dante_API.dll").
 */
#include <arpa/inet.h>
#include <ifaddrs.h>
#include <net/if.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

#define DANTE_API __attribute__((visibility("default")))
#define DANTE_PORT 8700
#define WAIT_MS 500
#define MAX_TARGETS 8

typedef void (*DanteCallback)(void);

struct listener
{
    int fd;
    char name[128];
    DanteCallback callback;
    volatile int stop;
};

struct routing
{
    char address[64];
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct listener *current;
static unsigned lastNic[2];
/* the last INFO answer: mac, static, ip, mask, dns, gateway */
static char info[6][64];

static int open_socket(int timeoutMs)
{
    int fd = socket(AF_INET, SOCK_DGRAM, 0);
    int on = 1;
    struct timeval tv = { timeoutMs / 1000, (timeoutMs % 1000) * 1000 };
    setsockopt(fd, SOL_SOCKET, SO_BROADCAST, &on, sizeof on);
    setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv);
    return fd;
}

static int targets(struct sockaddr_in *to)
{
    int n = 0;
    const char *env = getenv("DANTE_API_ADDRESS");
    memset(to, 0, sizeof(struct sockaddr_in) * MAX_TARGETS);
    if (env && *env)
    {
        char host[64];
        const char *colon = strrchr(env, ':');
        snprintf(host, sizeof host, "%.*s", colon ? (int)(colon - env) : (int)strlen(env), env);
        to[0].sin_family = AF_INET;
        to[0].sin_port = htons(colon ? atoi(colon + 1) : DANTE_PORT);
        inet_pton(AF_INET, host, &to[0].sin_addr);
        return 1;
    }
    struct ifaddrs *list, *a;
    if (getifaddrs(&list) == 0)
    {
        for (a = list; a && n < MAX_TARGETS; a = a->ifa_next)
        {
            unsigned index;
            if (!a->ifa_addr || a->ifa_addr->sa_family != AF_INET || !(a->ifa_flags & IFF_BROADCAST) || !a->ifa_broadaddr)
                continue;
            index = if_nametoindex(a->ifa_name);
            if (index == 0 || (index != lastNic[0] && index != lastNic[1]))
                continue;
            to[n] = *(struct sockaddr_in *)a->ifa_broadaddr;
            to[n++].sin_port = htons(DANTE_PORT);
        }
        freeifaddrs(list);
    }
    if (n == 0)
    {
        to[0].sin_family = AF_INET;
        to[0].sin_port = htons(DANTE_PORT);
        to[0].sin_addr.s_addr = htonl(INADDR_BROADCAST);
        n = 1;
    }
    return n;
}

static void send_all(int fd, const char *msg)
{
    struct sockaddr_in to[MAX_TARGETS];
    int i, n = targets(to);
    for (i = 0; i < n; i++)
        sendto(fd, msg, strlen(msg), 0, (struct sockaddr *)&to[i], sizeof to[i]);
}

/* Splits a message on '\n' in place; returns the number of fields. */
static int split(char *msg, char **field, int max)
{
    int n = 0;
    char *p = msg;
    while (n < max)
    {
        field[n++] = p;
        p = strchr(p, '\n');
        if (!p)
            break;
        *p++ = 0;
    }
    return n;
}

/* A request to a device: sent from the listener's socket, so that its answer reaches it. */
static void request(const char *msg)
{
    pthread_mutex_lock(&lock);
    if (current)
        send_all(current->fd, msg);
    else
    {
        int fd = open_socket(0);
        send_all(fd, msg);
        close(fd);
    }
    pthread_mutex_unlock(&lock);
}

/*
 * Sends BROWSE and collects the NAME answers for WAIT_MS. With `name` set it stops at that
 * device's answer and copies its address into `address`; else it joins all names with ';'.
 */
static char *browse(const char *name, char *address)
{
    char *names = calloc(1, 1);
    char buf[512];
    char *f[3];
    struct timeval start, now;
    int fd = open_socket(50);
    send_all(fd, "BROWSE");
    gettimeofday(&start, NULL);
    do
    {
        ssize_t n = recv(fd, buf, sizeof buf - 1, 0);
        if (n > 0)
        {
            buf[n] = 0;
            if (split(buf, f, 3) == 3 && strcmp(f[0], "NAME") == 0)
            {
                if (name && strcmp(f[1], name) == 0)
                {
                    snprintf(address, 64, "%s", f[2]);
                    break;
                }
                if (!name)
                {
                    names = realloc(names, strlen(names) + strlen(f[1]) + 2);
                    strcat(strcat(names, f[1]), ";");
                }
            }
        }
        gettimeofday(&now, NULL);
    } while ((now.tv_sec - start.tv_sec) * 1000 + (now.tv_usec - start.tv_usec) / 1000 < WAIT_MS);
    close(fd);
    return names;
}

DANTE_API char *BrowseDevices(unsigned nic0, unsigned nic1)
{
    lastNic[0] = nic0;
    lastNic[1] = nic1;
    return browse(NULL, NULL);
}

DANTE_API void *InitRouting(const char *deviceName)
{
    struct routing *r = calloc(1, sizeof *r);
    free(browse(deviceName, r->address));
    return r;
}

DANTE_API void CleanUpRouting(void *ptr)
{
    free(ptr);
}

DANTE_API char *GetAddress(void *ptr)
{
    return strdup(ptr ? ((struct routing *)ptr)->address : "");
}

static void *listen_loop(void *arg)
{
    struct listener *l = arg;
    char buf[512];
    char *f[8];
    int i;
    while (!l->stop)
    {
        ssize_t n = recv(l->fd, buf, sizeof buf - 1, 0);
        if (n <= 0)
            continue;
        buf[n] = 0;
        if (split(buf, f, 8) != 8 || strcmp(f[0], "INFO") != 0 || strcmp(f[1], l->name) != 0)
            continue;
        pthread_mutex_lock(&lock);
        for (i = 0; i < 6; i++)
            snprintf(info[i], sizeof info[i], "%s", f[i + 2]);
        pthread_mutex_unlock(&lock);
        if (!l->stop && l->callback)
            l->callback();
    }
    close(l->fd);
    free(l);
    return NULL;
}

DANTE_API void StopListener(void)
{
    pthread_mutex_lock(&lock);
    if (current)
        current->stop = 1;
    current = NULL;
    pthread_mutex_unlock(&lock);
}

DANTE_API void StartListener(const char *deviceName, DanteCallback callback)
{
    pthread_t thread;
    struct listener *l = calloc(1, sizeof *l);
    StopListener();
    l->fd = open_socket(200);
    snprintf(l->name, sizeof l->name, "%s", deviceName ? deviceName : "");
    l->callback = callback;
    pthread_mutex_lock(&lock);
    current = l;
    pthread_mutex_unlock(&lock);
    pthread_create(&thread, NULL, listen_loop, l);
    pthread_detach(thread);
}

DANTE_API void GetInformation(const char *deviceName)
{
    char msg[256];
    snprintf(msg, sizeof msg, "INFO\n%s", deviceName);
    request(msg);
}

DANTE_API void SetDHCP(const char *deviceName, int dhcp)
{
    char msg[256];
    snprintf(msg, sizeof msg, "DHCP\n%s\n%d", deviceName, dhcp ? 1 : 0);
    request(msg);
}

DANTE_API void SetInformation(const char *deviceName, const char *ip, const char *mask, const char *dns, const char *gateway)
{
    char msg[512];
    snprintf(msg, sizeof msg, "SET\n%s\n%s\n%s\n%s\n%s", deviceName, ip, mask, dns, gateway);
    request(msg);
}

DANTE_API void SysReset(const char *deviceName)
{
    char msg[256];
    snprintf(msg, sizeof msg, "RESET\n%s", deviceName);
    request(msg);
}

static char *get(int i)
{
    char *s;
    pthread_mutex_lock(&lock);
    s = strdup(info[i]);
    pthread_mutex_unlock(&lock);
    return s;
}

DANTE_API char *GetMAC(void) { return get(0); }
DANTE_API int GetStatic(void) { return strcmp(info[1], "1") == 0; }
DANTE_API char *GetIP(void) { return get(2); }
DANTE_API char *GetMask(void) { return get(3); }
DANTE_API char *GetDNS(void) { return get(4); }
DANTE_API char *GetGateway(void) { return get(5); }
