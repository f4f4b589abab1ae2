/* Stand-in for the native P2P engine (lnp2pnative.dll) that p2pclient.P2PClientManager imports.
   It does the engine's work over a small broker that is part of the backend stand-in: one TCP
   connection to peer_host:peer_port carrying UTF-8 lines of tab-separated fields (LOGIN, OPEN,
   NEW, ACCEPT, REJECT, OPENED, CLOSE, GONE, LOGOUT, TERMINATE). A connection to a peer is an
   agreement made through the broker, which carries no packets, and the "virtual address" is the
   address the broker sees. There is no licence server: a licence block handed to it is refused
   through license_error and nothing is logged in. Hosts and ports come only from set_param_*.
   Listener callbacks come from one reader thread and never after stop_p2p_native returns; the
   progress callbacks of an open happen inside that call, on the caller's thread. */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <poll.h>
#include <pthread.h>
#include <stdarg.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

/* The blocks the managed side lays out (x64; StdCall is plain C there). */
typedef struct {
    void (*license_error)(int errid, const char *s);
    void (*new_connection)(const char *peer, const char *conn, int enctype, const char *adata);
    void (*before_close_connection)(const char *peer, const char *conn, int type);
    void (*close_connection)(const char *peer, const char *conn, int type);
    void (*lost_server_connection)(void);
    void (*restore_server_connection)(void);
    void (*terminate)(int flag); /* 0 stop, 1 logged in elsewhere */
    void (*terminated)(void);
    void *data;
} P2PListener;

typedef struct { void (*log_message)(const char *s); void *data; } P2PLogListener;

typedef struct {
    void (*opened)(void);
    int (*network_data_changed)(const char *ip, const char *mask, const char *gw, int metric);
    void (*closed)(void);
    void *data;
} P2PAdapterListener;

typedef struct {
    void (*new_try)(const char *peer);
    void (*progress_max)(const char *peer, int max);
    void (*progress_next)(const char *peer);
    void (*progress_done)(const char *peer);
    void (*progress_error)(const char *peer, int cls, int code, const char *s);
    void (*encryption_none)(const char *peer);
    void (*encryption_error)(const char *peer, int id);
    void (*connected)(const char *peer, const char *peerIp);
    void *data;
} P2PConnPgrsHandler;

typedef struct __attribute__((packed)) {
    char peer[255];
    char peerIp[48];
    char peerHostIp[48];
    char pad1[1];
    int32_t connectionTry, connectionProtocol, connectionDirection, connectionMethod;
    int32_t role, initiator, encryptionType;
    char connectAsName[255];
    char pad2[1];
    int32_t connectionVersion;
} P2PConnInfo;

typedef struct { int32_t id; char *str; } P2PLicense;

_Static_assert(sizeof(P2PListener) == 72, "P2PListener");
_Static_assert(sizeof(P2PLogListener) == 16, "P2PLogListener");
_Static_assert(sizeof(P2PAdapterListener) == 32, "P2PAdapterListener");
_Static_assert(sizeof(P2PConnPgrsHandler) == 72, "P2PConnPgrsHandler");
_Static_assert(offsetof(P2PConnInfo, peerIp) == 255 && offsetof(P2PConnInfo, peerHostIp) == 303, "P2PConnInfo ips");
_Static_assert(offsetof(P2PConnInfo, connectionTry) == 352 && offsetof(P2PConnInfo, encryptionType) == 376, "P2PConnInfo ints");
_Static_assert(offsetof(P2PConnInfo, connectAsName) == 380 && offsetof(P2PConnInfo, connectionVersion) == 636, "P2PConnInfo tail");
_Static_assert(sizeof(P2PConnInfo) == 640, "P2PConnInfo size");
_Static_assert(offsetof(P2PLicense, str) == 8 && sizeof(P2PLicense) == 16, "P2PLicense");

enum { MESG, INFO, WARN, FAIL, NONE };                 /* the debug levels */
#define CONNECT_MS 5000                                 /* connecting to the broker */
#define LOGIN_MS 5000                                   /* waiting for the LOGIN answer */
#define OPEN_MS 20000                                   /* waiting for OPENED */
#define RETRY_MS 2000                                   /* between logins after a loss */
#define MAX_LINE (16 << 20)                             /* longest line taken from the broker */

/* One login to the broker, from start to stop (or TERMINATE). */
typedef struct sess {
    P2PListener *l;
    P2PAdapterListener *a;
    char user[256], pw[256], ip[48];
    int fd;              /* broker socket, -1 while the broker is lost (g_mu + snd_mu to change) */
    int wake[2];         /* written by stop: wakes the reader from any wait */
    int live;            /* listener callbacks allowed (cb_mu) */
    int ended;           /* stopped or terminated: the reader quits (g_mu) */
    int terminated;      /* this login was replaced by another: no LOGOUT (g_mu) */
    int has_reader, orphan;
    pthread_t reader;
    char *rb;            /* the reader's line buffer */
    size_t rlen, rcap, rskip;
} sess_t;

struct kv { struct kv *next; char *k, *v; };
struct conn { struct conn *next; char *peer, *name; char ip[48]; int role, initiator, enc; };
struct pend { struct pend *next; int id, enc; char *from, *name; char ip[48]; };
struct waiter { struct waiter *next; int id, state, linked, abandoned; char *peer; char ip[48]; char why[256]; };
struct rule { struct rule *next; char *src, *dst, *peer; int sport, dport, proto, dir; };

/* Lock order: cb_mu -> g_mu -> snd_mu, and log_mu -> g_mu; no callback runs under g_mu/snd_mu. */
static pthread_mutex_t g_mu = PTHREAD_MUTEX_INITIALIZER;   /* everything in G and sess flags */
static pthread_mutex_t snd_mu = PTHREAD_MUTEX_INITIALIZER; /* writes to the broker socket */
static pthread_mutex_t cb_mu = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP; /* listener callbacks */
static pthread_mutex_t log_mu = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP; /* the log listener */
static pthread_cond_t g_cv;                                 /* OPENED answers (monotonic clock) */
static P2PLogListener *g_log;
static volatile int g_debug = WARN;

static struct {
    int inited, starting, next_id;
    sess_t *cur;
    struct kv *params;
    struct conn *conns;
    struct pend *pends;
    struct waiter *waits;
    struct rule *rules;
} G;

__attribute__((constructor)) static void lib_init(void)
{
    pthread_condattr_t ca;
    pthread_condattr_init(&ca);
    pthread_condattr_setclock(&ca, CLOCK_MONOTONIC);
    pthread_cond_init(&g_cv, &ca);
    pthread_condattr_destroy(&ca);
}

/* ---- small helpers ---- */

static const char *nz(const char *s) { return s ? s : ""; }
static char *sdup(const char *s) { return strdup(nz(s)); }
static int same(const char *a, const char *b) { return strcmp(nz(a), nz(b)) == 0; }

/* Copies src into dst[n], cut short if needed without splitting a UTF-8 sequence. */
static void copyz(char *dst, size_t n, const char *src)
{
    size_t len = strlen(nz(src));
    if (len >= n) {
        len = n - 1;
        while (len > 0 && ((unsigned char)src[len] & 0xC0) == 0x80)
            len--;
    }
    memmove(dst, nz(src), len);
    dst[len] = 0;
}

/* The broker may see an IPv4 client through a dual-stack socket: "::ffff:a.b.c.d" -> "a.b.c.d". */
static void copy_ip(char dst[48], const char *ip)
{
    ip = nz(ip);
    if (strncasecmp(ip, "::ffff:", 7) == 0 && strchr(ip + 7, '.'))
        ip += 7;
    copyz(dst, 48, ip);
}

static void logm(int level, const char *fmt, ...)
{
    static const char *tag[] = { "MESG", "INFO", "WARN", "FAIL" };
    char buf[1024];
    va_list ap;
    if (level < g_debug)
        return;
    pthread_mutex_lock(&log_mu);
    if (g_log && g_log->log_message) {
        int n = snprintf(buf, sizeof buf, "lnp2p %s: ", tag[level]);
        va_start(ap, fmt);
        vsnprintf(buf + n, sizeof buf - n, fmt, ap);
        va_end(ap);
        g_log->log_message(buf);
    }
    pthread_mutex_unlock(&log_mu);
}

/* A listener (or adapter) callback from the reader thread, unless stop has begun. */
#define LCALL(s, f, ...) do { pthread_mutex_lock(&cb_mu); \
    if ((s)->live && (s)->l && (s)->l->f) (s)->l->f(__VA_ARGS__); \
    pthread_mutex_unlock(&cb_mu); } while (0)
/* A progress callback, inside the open call. */
#define HCALL(h, f, ...) do { if ((h) && (h)->f) (h)->f(__VA_ARGS__); } while (0)

static const char *kv_get(struct kv *t, const char *k)
{
    for (; t; t = t->next)
        if (strcmp(t->k, k) == 0)
            return t->v;
    return NULL;
}

static void kv_set(struct kv **t, const char *k, const char *v)
{
    struct kv *e;
    for (e = *t; e && strcmp(e->k, k) != 0; e = e->next)
        ;
    if (!e) {
        e = calloc(1, sizeof *e);
        e->k = sdup(k);
        e->next = *t;
        *t = e;
    } else
        free(e->v);
    e->v = sdup(v);
}

static void kv_clear(struct kv **t)
{
    while (*t) {
        struct kv *e = *t;
        *t = e->next;
        free(e->k);
        free(e->v);
        free(e);
    }
}

/* ---- the broker connection ---- */

/* Waits for ev on fd (or just the time, fd -1) unless the wake pipe fires: 1 ready, 0 timed
   out, -1 woken or failed. */
static int wait_fd(sess_t *s, int fd, short ev, int ms)
{
    struct pollfd p[2] = { { fd, ev, 0 }, { s->wake[0], POLLIN, 0 } };
    int r;
    while ((r = poll(p, 2, ms)) < 0 && errno == EINTR)
        ;
    if (r <= 0)
        return r < 0 ? -1 : 0;
    return p[1].revents ? -1 : 1;
}

/* Sends one line of fields, tabs and newlines in them turned to spaces. */
static int send_fields(int fd, int nf, const char **f)
{
    size_t len = 0, off = 0;
    for (int i = 0; i < nf; i++)
        len += strlen(nz(f[i])) + 1;
    char *line = malloc(len + 1), *o = line;
    for (int i = 0; i < nf; i++) {
        for (const char *p = nz(f[i]); *p; p++)
            *o++ = (*p == '\t' || *p == '\n' || *p == '\r') ? ' ' : *p;
        *o++ = i + 1 < nf ? '\t' : '\n';
    }
    len = (size_t)(o - line);
    while (off < len) {
        ssize_t w = send(fd, line + off, len - off, MSG_NOSIGNAL);
        if (w < 0 && errno == EINTR)
            continue;
        if (w <= 0)
            break;
        off += (size_t)w;
    }
    free(line);
    return off == len ? 0 : -1;
}

/* Sends on the current session's broker socket; -1 if there is none. */
static int send_cur(int nf, const char **f)
{
    int r = -1;
    pthread_mutex_lock(&g_mu);
    sess_t *s = G.cur;
    if (s && !s->ended && s->fd >= 0) {
        pthread_mutex_lock(&snd_mu);
        pthread_mutex_unlock(&g_mu);
        r = send_fields(s->fd, nf, f);
        pthread_mutex_unlock(&snd_mu);
        return r;
    }
    pthread_mutex_unlock(&g_mu);
    return r;
}

/* Next line from fd into the session's buffer (valid until the next call): 1 line, 0 timed out,
   -1 closed, failed or woken. */
static int read_line(sess_t *s, int fd, int ms, char **line)
{
    for (;;) {
        if (s->rskip) {
            memmove(s->rb, s->rb + s->rskip, s->rlen - s->rskip);
            s->rlen -= s->rskip;
            s->rskip = 0;
        }
        char *nl = memchr(s->rb, '\n', s->rlen);
        if (nl) {
            *nl = 0;
            if (nl > s->rb && nl[-1] == '\r')
                nl[-1] = 0;
            s->rskip = (size_t)(nl - s->rb) + 1;
            *line = s->rb;
            return 1;
        }
        if (s->rlen + 4096 > s->rcap) {
            if (s->rcap >= MAX_LINE)
                return -1;
            s->rcap = s->rcap ? s->rcap * 2 : 65536;
            s->rb = realloc(s->rb, s->rcap);
        }
        int w = wait_fd(s, fd, POLLIN, ms);
        if (w <= 0)
            return w;
        ssize_t n = recv(fd, s->rb + s->rlen, s->rcap - s->rlen, 0);
        if (n < 0 && (errno == EINTR || errno == EAGAIN))
            continue;
        if (n <= 0)
            return -1;
        s->rlen += (size_t)n;
    }
}

static int split(char *line, char **f, int max)
{
    int n = 0;
    f[n++] = line;
    for (char *p = line; *p && n < max; p++)
        if (*p == '\t') {
            *p = 0;
            f[n++] = p + 1;
        }
    for (int i = n; i < max; i++)
        f[i] = "";
    return n;
}

/* Connects to peer_host:peer_port; the socket, or -1 with the reason in why. */
static int connect_broker(sess_t *s, char *why, size_t wn)
{
    char host[256], port[32];
    struct addrinfo hints = { 0 }, *res, *ai;
    int fd = -1, err, one = 1;
    pthread_mutex_lock(&g_mu);
    copyz(host, sizeof host, kv_get(G.params, "peer_host"));
    copyz(port, sizeof port, kv_get(G.params, "peer_port"));
    pthread_mutex_unlock(&g_mu);
    if (!*host || !*port) {
        snprintf(why, wn, "peer_host and peer_port are not set");
        return -1;
    }
    hints.ai_family = AF_UNSPEC;
    hints.ai_socktype = SOCK_STREAM;
    if ((err = getaddrinfo(host, port, &hints, &res)) != 0) {
        snprintf(why, wn, "%s:%s: %s", host, port, gai_strerror(err));
        return -1;
    }
    snprintf(why, wn, "%s:%s: cannot connect", host, port);
    for (ai = res; ai && fd < 0; ai = ai->ai_next) {
        fd = socket(ai->ai_family, SOCK_STREAM | SOCK_NONBLOCK | SOCK_CLOEXEC, 0);
        if (fd < 0)
            continue;
        socklen_t el = sizeof err;
        err = connect(fd, ai->ai_addr, ai->ai_addrlen) < 0 ? errno : 0;
        if (err == EINPROGRESS) {
            int w = wait_fd(s, fd, POLLOUT, CONNECT_MS);
            if (w <= 0)
                err = w == 0 ? ETIMEDOUT : EINTR;
            else if (getsockopt(fd, SOL_SOCKET, SO_ERROR, &err, &el) < 0)
                err = errno;
        }
        if (err) {
            snprintf(why, wn, "%s:%s: %s", host, port, strerror(err));
            close(fd);
            fd = -1;
        }
    }
    freeaddrinfo(res);
    if (fd >= 0) {
        struct timeval tv = { 5, 0 }; /* a stalled broker cannot block a sender for long */
        fcntl(fd, F_SETFL, fcntl(fd, F_GETFL) & ~O_NONBLOCK);
        setsockopt(fd, SOL_SOCKET, SO_SNDTIMEO, &tv, sizeof tv);
        setsockopt(fd, IPPROTO_TCP, TCP_NODELAY, &one, sizeof one);
    }
    return fd;
}

/* Connects and logs in as s->user; the socket with the address in ip, or -1 with why. */
static int broker_login(sess_t *s, char ip[48], char *why, size_t wn)
{
    int fd = connect_broker(s, why, wn);
    char *line, *f[3];
    const char *login[] = { "LOGIN", s->user, s->pw };
    if (fd < 0)
        return -1;
    s->rlen = s->rskip = 0;
    if (send_fields(fd, 3, login) < 0) {
        snprintf(why, wn, "cannot send LOGIN");
    } else {
        for (;;) {
            if (read_line(s, fd, LOGIN_MS, &line) != 1) {
                snprintf(why, wn, "no answer to LOGIN");
                break;
            }
            split(line, f, 3);
            if (strcmp(f[0], "LOGIN") != 0)
                continue;
            if (strcmp(f[1], "OK") == 0) {
                copy_ip(ip, f[2]);
                return fd;
            }
            snprintf(why, wn, "refused: %s", *f[2] ? f[2] : "no reason");
            break;
        }
    }
    close(fd);
    return -1;
}

/* The gateway shown to the adapter: the address with its last octet 1 (or the address itself). */
static void gateway(char gw[48], const char *ip)
{
    unsigned a, b, c, d;
    char end;
    if (sscanf(ip, "%u.%u.%u.%u%c", &a, &b, &c, &d, &end) == 4)
        snprintf(gw, 48, "%u.%u.%u.1", a, b, c);
    else
        copyz(gw, 48, ip);
}

/* ---- tables (under g_mu) ---- */

static void free_conn(struct conn *c) { free(c->peer); free(c->name); free(c); }
static void free_pend(struct pend *p) { free(p->from); free(p->name); free(p); }

static struct conn **find_conn(const char *peer)
{
    struct conn **c;
    for (c = &G.conns; *c && strcmp((*c)->peer, nz(peer)) != 0; c = &(*c)->next)
        ;
    return c;
}

/* Unlinks the connection to peer; the caller frees it. */
static struct conn *take_conn(const char *peer)
{
    struct conn **c = find_conn(peer), *r = *c;
    if (r)
        *c = r->next;
    return r;
}

static void add_conn(const char *peer, const char *name, const char *ip, int role, int initiator, int enc)
{
    struct conn *c = take_conn(peer);
    if (!c)
        c = calloc(1, sizeof *c);
    else {
        free(c->peer);
        free(c->name);
    }
    c->peer = sdup(peer);
    c->name = sdup(name);
    copyz(c->ip, 48, ip);
    c->role = role;
    c->initiator = initiator;
    c->enc = enc;
    c->next = G.conns;
    G.conns = c;
}

/* Forgets the connections and requests and fails the waiting opens (stop or a lost broker). */
static void forget_all(const char *why)
{
    while (G.conns) {
        struct conn *c = G.conns;
        G.conns = c->next;
        free_conn(c);
    }
    while (G.pends) {
        struct pend *p = G.pends;
        G.pends = p->next;
        free_pend(p);
    }
    while (G.waits) {
        struct waiter *w = G.waits;
        G.waits = w->next;
        w->linked = 0;
        if (w->abandoned) {
            free(w->peer);
            free(w);
        } else if (w->state == 0) {
            w->state = -1;
            copyz(w->why, sizeof w->why, why);
        }
    }
    pthread_cond_broadcast(&g_cv);
}

static void unlink_waiter(struct waiter *w)
{
    struct waiter **p;
    for (p = &G.waits; *p && *p != w; p = &(*p)->next)
        ;
    if (*p)
        *p = w->next;
    w->linked = 0;
}

/* ---- the reader thread ---- */

static void free_sess(sess_t *s)
{
    if (s->fd >= 0)
        close(s->fd);
    if (s->wake[0] >= 0) {
        close(s->wake[0]);
        close(s->wake[1]);
    }
    free(s->rb);
    free(s);
}

static int is_mine(sess_t *s) { return G.cur == s && !s->ended; }

static int is_ended(sess_t *s)
{
    pthread_mutex_lock(&g_mu);
    int r = s->ended;
    pthread_mutex_unlock(&g_mu);
    return r;
}

/* The peer closed (CLOSE) or left the broker (GONE): the close callbacks if it was connected. */
static void peer_closed(sess_t *s, const char *peer, int gone)
{
    struct conn *c = NULL;
    pthread_mutex_lock(&g_mu);
    if (is_mine(s)) {
        c = take_conn(peer);
        for (struct pend **p = &G.pends; gone && *p;) {
            struct pend *e = *p;
            if (strcmp(e->from, peer) == 0) {
                *p = e->next;
                free_pend(e);
            } else
                p = &e->next;
        }
    }
    pthread_mutex_unlock(&g_mu);
    if (!c)
        return;
    logm(INFO, "connection %s with %s closed by %s", c->name, peer, gone ? "its logout" : "the peer");
    LCALL(s, before_close_connection, c->peer, c->name, 0);
    LCALL(s, close_connection, c->peer, c->name, 0);
    free_conn(c);
}

static void handle_line(sess_t *s, char *line)
{
    char *f[8];
    split(line, f, 8);
    if (strcmp(f[0], "NEW") == 0) { /* NEW id from from-ip nconn enctype adata */
        struct pend *p = calloc(1, sizeof *p);
        char gen[32];
        p->id = atoi(f[1]);
        p->from = sdup(f[2]);
        copy_ip(p->ip, f[3]);
        snprintf(gen, sizeof gen, "conn-%d", p->id);
        p->name = sdup(*f[4] ? f[4] : gen);
        p->enc = atoi(f[5]);
        logm(INFO, "connection request %s from %s (%s), encryption %s", p->name, f[2], f[3], f[5]);
        pthread_mutex_lock(&g_mu);
        int mine = is_mine(s);
        if (mine) {
            struct pend **t = &G.pends; /* kept in arrival order */
            while (*t)
                t = &(*t)->next;
            *t = p;
        }
        pthread_mutex_unlock(&g_mu);
        if (!mine) {
            free_pend(p);
            return;
        }
        LCALL(s, new_connection, f[2], *f[4] ? f[4] : gen, atoi(f[5]), f[6]);
    } else if (strcmp(f[0], "OPENED") == 0) { /* OPENED id OK ip | OPENED id ERR reason */
        int id = atoi(f[1]), ok = strcmp(f[2], "OK") == 0;
        char *late = NULL;
        pthread_mutex_lock(&g_mu);
        for (struct waiter *w = G.waits; w; w = w->next)
            if (w->id == id) {
                unlink_waiter(w);
                if (w->abandoned) {
                    late = ok ? w->peer : (free(w->peer), NULL);
                    free(w);
                } else {
                    w->state = ok ? 1 : -1;
                    if (ok)
                        copy_ip(w->ip, f[3]);
                    copyz(w->why, sizeof w->why, *f[3] ? f[3] : "refused");
                    pthread_cond_broadcast(&g_cv);
                }
                break;
            }
        pthread_mutex_unlock(&g_mu);
        if (late) { /* the opener gave up before the answer: undo the connection */
            const char *cl[] = { "CLOSE", late };
            logm(WARN, "late acceptance from %s closed", late);
            send_cur(2, cl);
            free(late);
        }
    } else if (strcmp(f[0], "CLOSE") == 0) {
        peer_closed(s, f[1], 0);
    } else if (strcmp(f[0], "GONE") == 0) {
        peer_closed(s, f[1], 1);
    } else if (strcmp(f[0], "TERMINATE") == 0) {
        int flag = atoi(f[1]);
        pthread_mutex_lock(&g_mu);
        s->terminated = 1;
        pthread_mutex_unlock(&g_mu);
        logm(WARN, "session terminated by the broker (flag %d)", flag);
        LCALL(s, terminate, flag);
        LCALL(s, terminated);
        pthread_mutex_lock(&cb_mu);
        s->live = 0;
        pthread_mutex_unlock(&cb_mu);
        pthread_mutex_lock(&g_mu);
        if (!s->ended) {
            s->ended = 1;
            pthread_mutex_lock(&snd_mu);
            shutdown(s->fd, SHUT_RDWR);
            pthread_mutex_unlock(&snd_mu);
            if (G.cur == s)
                forget_all("terminated");
        }
        pthread_mutex_unlock(&g_mu);
    } else if (*f[0]) {
        logm(MESG, "ignored from the broker: %s", f[0]);
    }
}

static void *reader_main(void *arg)
{
    sess_t *s = arg;
    char *line, ip[48] = "", why[256];
    for (;;) {
        if (read_line(s, s->fd, -1, &line) == 1) {
            handle_line(s, line);
            if (is_ended(s))
                break;
            continue;
        }
        pthread_mutex_lock(&g_mu); /* the broker is gone */
        int ended = s->ended;
        if (!ended) {
            pthread_mutex_lock(&snd_mu);
            close(s->fd);
            s->fd = -1;
            pthread_mutex_unlock(&snd_mu);
            forget_all("lost the broker connection");
        }
        pthread_mutex_unlock(&g_mu);
        if (ended)
            break;
        logm(WARN, "lost the broker connection; retrying every %d ms", RETRY_MS);
        LCALL(s, lost_server_connection);
        int fd = -1;
        while (fd < 0 && wait_fd(s, -1, 0, RETRY_MS) == 0 && !is_ended(s))
            if ((fd = broker_login(s, ip, why, sizeof why)) < 0)
                logm(MESG, "login again: %s", why);
        if (fd < 0) /* stopped (or the wait failed) */
            break;
        pthread_mutex_lock(&g_mu);
        if (!s->ended) {
            pthread_mutex_lock(&snd_mu);
            s->fd = fd;
            pthread_mutex_unlock(&snd_mu);
            fd = -1;
        }
        ended = s->ended;
        int moved = strcmp(ip, s->ip) != 0;
        if (!ended)
            copyz(s->ip, 48, ip);
        pthread_mutex_unlock(&g_mu);
        if (fd >= 0)
            close(fd);
        if (ended)
            break;
        logm(INFO, "broker connection restored, address %s", ip);
        LCALL(s, restore_server_connection);
        if (moved) { /* the address the broker sees has changed */
            char gw[48];
            gateway(gw, ip);
            pthread_mutex_lock(&cb_mu);
            if (s->live && s->a && s->a->network_data_changed)
                s->a->network_data_changed(ip, "255.255.255.0", gw, 1);
            pthread_mutex_unlock(&cb_mu);
        }
    }
    pthread_mutex_lock(&g_mu);
    int orphan = s->orphan;
    pthread_mutex_unlock(&g_mu);
    if (orphan) /* stop was called from one of this thread's callbacks */
        free_sess(s);
    return NULL;
}

/* Ends session s (already taken out of G.cur): no listener callback after this returns. Returns
   whether it was still running (not terminated by the broker). */
static int end_sess(sess_t *s)
{
    pthread_mutex_lock(&g_mu);
    s->ended = 1;
    pthread_mutex_unlock(&g_mu);
    pthread_mutex_lock(&cb_mu); /* waits for a callback in progress on the reader */
    s->live = 0;
    pthread_mutex_unlock(&cb_mu);
    pthread_mutex_lock(&g_mu);
    int running = !s->terminated;
    pthread_mutex_lock(&snd_mu);
    if (s->fd >= 0) {
        const char *bye[] = { "LOGOUT" };
        if (running)
            send_fields(s->fd, 1, bye);
        shutdown(s->fd, SHUT_RDWR);
    }
    pthread_mutex_unlock(&snd_mu);
    if (G.cur == NULL)
        forget_all("stopped");
    if (write(s->wake[1], "x", 1) < 0) { /* the pipe is non-blocking; one byte is enough */ }
    int self = s->has_reader && pthread_equal(s->reader, pthread_self());
    int join = s->has_reader && !self;
    if (self) {
        s->orphan = 1;
        pthread_detach(s->reader);
    }
    pthread_mutex_unlock(&g_mu);
    if (join)
        pthread_join(s->reader, NULL);
    if (!self)
        free_sess(s);
    return running;
}

/* ---- exports: life cycle ---- */

int init_p2p_native(void)
{
    pthread_mutex_lock(&g_mu);
    G.inited = 1;
    pthread_mutex_unlock(&g_mu);
    logm(INFO, "engine initialized (broker stand-in, no licence server)");
    return 0;
}

void init_log_p2p_native(P2PLogListener *l)
{
    pthread_mutex_lock(&log_mu);
    g_log = l;
    pthread_mutex_unlock(&log_mu);
}

void stop_p2p_native(void)
{
    pthread_mutex_lock(&g_mu);
    sess_t *s = G.cur;
    G.cur = NULL;
    pthread_mutex_unlock(&g_mu);
    if (!s)
        return;
    P2PAdapterListener *a = s->a;
    end_sess(s);
    logm(INFO, "stopped");
    if (a && a->closed) /* the adapter goes down inside stop */
        a->closed();
}

void destroy_p2p_native(void)
{
    stop_p2p_native();
    logm(INFO, "engine destroyed");
    pthread_mutex_lock(&log_mu);
    g_log = NULL;
    pthread_mutex_unlock(&log_mu);
    pthread_mutex_lock(&g_mu);
    G.inited = 0;
    while (G.rules) {
        struct rule *r = G.rules;
        G.rules = r->next;
        free(r->src);
        free(r->dst);
        free(r->peer);
        free(r);
    }
    pthread_mutex_unlock(&g_mu);
}

/* ---- exports: parameters ---- */

/* t: where the value is kept, NULL for the p2pparams, which this engine only logs. */
static void set_param(struct kv **t, const char *kind, const char *name, const char *val)
{
    if (!name || !*name)
        return;
    if (t) {
        pthread_mutex_lock(&g_mu);
        kv_set(t, name, val);
        pthread_mutex_unlock(&g_mu);
    }
    if (t == &G.params && strcmp(name, "debug") == 0) {
        int d = atoi(nz(val));
        g_debug = d < MESG ? MESG : d > NONE ? NONE : d;
    }
    logm(MESG, "%s %s = %s", kind, name, strstr(name, "password") ? "***" : nz(val));
}

void set_param_strn_p2p_native(const char *name, const char *val) { set_param(&G.params, "param", name, val); }
void set_p2pparam_strn_p2p_native(const char *name, const char *val) { set_param(NULL, "p2pparam", name, val); }

void set_param_intn_p2p_native(const char *name, int val)
{
    char v[16];
    snprintf(v, sizeof v, "%d", val);
    set_param(&G.params, "param", name, v);
}

void set_p2pparam_intn_p2p_native(const char *name, int val)
{
    char v[16];
    snprintf(v, sizeof v, "%d", val);
    set_param(NULL, "p2pparam", name, v);
}

void cleanup_param_all_p2p_native(void)
{
    pthread_mutex_lock(&g_mu);
    kv_clear(&G.params);
    pthread_mutex_unlock(&g_mu);
    g_debug = WARN;
}

/* ---- exports: login ---- */

int start_p2p_alstnr_native(const char *user, const char *pw, P2PListener *l, P2PAdapterListener *a)
{
    char ip[48], gw[48], why[256];
    pthread_mutex_lock(&g_mu);
    sess_t *old = G.cur;
    int busy = !G.inited ? -1 : (G.starting || (old && !old->ended)) ? -2 : 0;
    if (!busy) {
        G.cur = NULL; /* a session ended by TERMINATE and never stopped is reaped */
        G.starting = 1;
    }
    pthread_mutex_unlock(&g_mu);
    if (busy) {
        logm(FAIL, busy == -1 ? "start before init" : "start: already started");
        return busy;
    }
    if (old)
        end_sess(old);
    sess_t *s = calloc(1, sizeof *s);
    s->fd = s->wake[0] = s->wake[1] = -1;
    s->l = l;
    s->a = a;
    s->live = 1;
    copyz(s->user, sizeof s->user, user);
    copyz(s->pw, sizeof s->pw, pw);
    if (pipe2(s->wake, O_CLOEXEC | O_NONBLOCK) < 0)
        s->wake[0] = s->wake[1] = -1, snprintf(why, sizeof why, "no pipe");
    if (s->wake[0] < 0 || (s->fd = broker_login(s, ip, why, sizeof why)) < 0) {
        logm(FAIL, "login of %s: %s", nz(user), why);
        free_sess(s);
        pthread_mutex_lock(&g_mu);
        G.starting = 0;
        pthread_mutex_unlock(&g_mu);
        return -3;
    }
    copyz(s->ip, 48, ip);
    logm(INFO, "logged in as %s, address %s", s->user, ip);
    gateway(gw, ip);
    if (a && a->opened)
        a->opened();
    if (a && a->network_data_changed)
        a->network_data_changed(ip, "255.255.255.0", gw, 1);
    /* published together with its reader, which handles no line before this unlocks */
    pthread_mutex_lock(&g_mu);
    G.cur = s;
    G.starting = 0;
    if (pthread_create(&s->reader, NULL, reader_main, s) == 0)
        s->has_reader = 1;
    pthread_mutex_unlock(&g_mu);
    if (!s->has_reader)
        logm(FAIL, "no reader thread: nothing will be received");
    return 0;
}

/* No licence server stands behind this engine: every key is refused and nothing logs in. */
int start_p2p_alstnr_lkey_native(const char *user, const char *pw, P2PLicense *lic, P2PListener *l, P2PAdapterListener *a)
{
    const char *text = "licence keys are not accepted: this engine stand-in has no licence server";
    logm(FAIL, "start with a licence key for %s refused", nz(user));
    if (l && l->license_error)
        l->license_error(1, text);
    return -4;
}

int get_ip_p2p_native(char *buf)
{
    int r = -1;
    pthread_mutex_lock(&g_mu);
    if (G.cur && !G.cur->ended && buf) {
        copyz(buf, 48, G.cur->ip);
        r = 0;
    }
    pthread_mutex_unlock(&g_mu);
    return r;
}

/* ---- exports: connections ---- */

static void fill_info(P2PConnInfo *ci, const char *peer, const char *ip, int role, int initiator, int enc)
{
    if (!ci)
        return;
    copyz(ci->peer, sizeof ci->peer, peer);
    copyz(ci->peerIp, sizeof ci->peerIp, ip);
    copyz(ci->peerHostIp, sizeof ci->peerHostIp, ip);
    ci->connectionTry = 1;
    ci->connectionProtocol = 6;
    ci->connectionDirection = 0;
    ci->connectionMethod = 0;
    ci->role = role;
    ci->initiator = initiator;
    ci->encryptionType = enc;
}

/* The last steps of a successful open, inside the call. */
static int opened_ok(P2PConnPgrsHandler *h, P2PConnInfo *ci, const char *peer, const char *ip,
                     int role, int initiator, int enc, int steps)
{
    while (steps-- > 0)
        HCALL(h, progress_next, peer);
    fill_info(ci, peer, ip, role, initiator, enc);
    if (enc == 0)
        HCALL(h, encryption_none, peer);
    HCALL(h, progress_done, peer);
    HCALL(h, connected, peer, ip);
    return 0;
}

static int open_failed(P2PConnPgrsHandler *h, const char *peer, int code, const char *why)
{
    logm(WARN, "connection to %s failed: %s", peer, why);
    HCALL(h, progress_error, peer, 1, code, why);
    return -code;
}

/* Both open_* exports: answers a pending request named nconn from peer (named), completes at
   once for a connected peer, or asks the broker and waits for the answer. */
static int do_open(const char *peer, const char *nconn, int enc, P2PConnPgrsHandler *h,
                   P2PConnInfo *ci, int named)
{
    char ids[16], encs[16], ip[48], name[256], why[256];
    peer = nz(peer);
    nconn = nz(nconn);
    HCALL(h, new_try, peer);
    HCALL(h, progress_max, peer, 3);
    if (!*peer)
        return open_failed(h, peer, 5, "no peer name");
    pthread_mutex_lock(&g_mu);
    sess_t *s = G.cur;
    if (!s || s->ended || s->fd < 0) {
        pthread_mutex_unlock(&g_mu);
        return open_failed(h, peer, 3, s && !s->ended ? "no connection to the broker" : "not started");
    }
    struct pend **pp = &G.pends;
    for (; named && *pp; pp = &(*pp)->next)
        if (strcmp((*pp)->from, peer) == 0 && (!*nconn || strcmp((*pp)->name, nconn) == 0))
            break;
    if (named && *pp) { /* the answer to NEW */
        struct pend *p = *pp;
        *pp = p->next;
        pthread_mutex_unlock(&g_mu);
        snprintf(ids, sizeof ids, "%d", p->id);
        const char *acc[] = { "ACCEPT", ids, p->from };
        if (send_cur(3, acc) < 0) {
            free_pend(p);
            return open_failed(h, peer, 4, "cannot send ACCEPT");
        }
        pthread_mutex_lock(&g_mu);
        if (is_mine(s))
            add_conn(peer, p->name, p->ip, 1, 0, p->enc);
        pthread_mutex_unlock(&g_mu);
        logm(INFO, "accepted %s from %s (%s)", p->name, peer, p->ip);
        opened_ok(h, ci, peer, p->ip, 1, 0, p->enc, 3);
        free_pend(p);
        return 0;
    }
    struct conn *c = *find_conn(peer);
    if (c) { /* already connected */
        int role = c->role, init = c->initiator, cenc = c->enc;
        copyz(ip, sizeof ip, c->ip);
        pthread_mutex_unlock(&g_mu);
        logm(INFO, "already connected to %s (%s)", peer, ip);
        return opened_ok(h, ci, peer, ip, role, init, cenc, 3);
    }
    if (s->has_reader && pthread_equal(s->reader, pthread_self())) {
        pthread_mutex_unlock(&g_mu);
        return open_failed(h, peer, 6, "cannot wait for the broker inside an engine callback");
    }
    struct waiter *w = calloc(1, sizeof *w);
    w->id = ++G.next_id;
    w->peer = sdup(peer);
    w->linked = 1;
    w->next = G.waits;
    G.waits = w;
    pthread_mutex_unlock(&g_mu);
    snprintf(ids, sizeof ids, "%d", w->id);
    snprintf(encs, sizeof encs, "%d", enc);
    if (*nconn)
        copyz(name, sizeof name, nconn);
    else
        snprintf(name, sizeof name, "conn-%s", ids);
    const char *op[] = { "OPEN", ids, peer, nconn, encs, "" }; /* no app data */
    logm(INFO, "opening %s to %s (encryption %d)", name, peer, enc);
    int sent = send_cur(6, op);
    if (sent == 0)
        HCALL(h, progress_next, peer);
    struct timespec dl;
    clock_gettime(CLOCK_MONOTONIC, &dl);
    dl.tv_sec += OPEN_MS / 1000;
    pthread_mutex_lock(&g_mu);
    while (sent == 0 && w->state == 0 && pthread_cond_timedwait(&g_cv, &g_mu, &dl) != ETIMEDOUT)
        ;
    int state = w->state;
    if (state == 1 && is_mine(s))
        add_conn(peer, name, w->ip, 0, 1, enc);
    else if (state == 1)
        state = -1, copyz(w->why, sizeof w->why, "stopped");
    copyz(ip, sizeof ip, w->ip);
    copyz(why, sizeof why, sent ? "cannot send OPEN" : state == 0 ? "no answer" : w->why);
    if (sent == 0 && state == 0)
        w->abandoned = 1; /* stays listed until the answer (or stop) comes */
    else {
        if (w->linked)
            unlink_waiter(w);
        free(w->peer);
        free(w);
    }
    pthread_mutex_unlock(&g_mu);
    if (state == 1) {
        logm(INFO, "connected to %s (%s)", peer, ip);
        return opened_ok(h, ci, peer, ip, 0, 1, enc, 2);
    }
    return open_failed(h, peer, sent ? 4 : state == 0 ? 2 : 1, why);
}

int open_enc_p2pconn_native(const char *peer, int enc, P2PConnPgrsHandler *h, P2PConnInfo *ci)
{ return do_open(peer, NULL, enc, h, ci, 0); }
int open_named_p2pconn_native(const char *peer, const char *nconn, P2PConnPgrsHandler *h, P2PConnInfo *ci)
{ return do_open(peer, nconn, 0, h, ci, 1); }

int reject_named_p2pconn_native(const char *peer, const char *nconn, const char *reason)
{
    struct pend **pp, *p = NULL;
    char ids[16];
    pthread_mutex_lock(&g_mu);
    for (pp = &G.pends; *pp; pp = &(*pp)->next)
        if (same((*pp)->from, peer) && (!nconn || !*nconn || same((*pp)->name, nconn))) {
            p = *pp;
            *pp = p->next;
            break;
        }
    pthread_mutex_unlock(&g_mu);
    if (!p) {
        logm(WARN, "reject: no request %s from %s", nz(nconn), nz(peer));
        return -1;
    }
    snprintf(ids, sizeof ids, "%d", p->id);
    const char *rej[] = { "REJECT", ids, p->from, *nz(reason) ? reason : "rejected" };
    int r = send_cur(4, rej);
    logm(INFO, "rejected %s from %s: %s", p->name, p->from, nz(reason));
    free_pend(p);
    return r;
}

int close_p2pconn_native(const char *peer)
{
    pthread_mutex_lock(&g_mu);
    struct conn *c = take_conn(peer);
    pthread_mutex_unlock(&g_mu);
    if (!c)
        return -1;
    const char *cl[] = { "CLOSE", c->peer };
    send_cur(2, cl);
    logm(INFO, "closed %s with %s", c->name, c->peer);
    free_conn(c);
    return 0;
}

int get_ip_p2pconn_native(const char *peer, char *buf)
{
    int r = -1;
    pthread_mutex_lock(&g_mu);
    struct conn *c = *find_conn(peer);
    if (c && buf) {
        copyz(buf, 48, c->ip); /* the managed StringBuilder holds 48 */
        r = 0;
    }
    pthread_mutex_unlock(&g_mu);
    return r;
}

/* ---- exports: route rules ---- */

void apply_route_rules_p2p_native(int enable)
{
    logm(INFO, "route rules %s", enable ? "applied" : "not applied");
}

int add_route_rule_p2p_native(const char *src, int sport, const char *dst, int dport, int proto, int dir, const char *peer)
{
    struct rule *r = calloc(1, sizeof *r), **t;
    r->src = src ? strdup(src) : NULL;
    r->dst = dst ? strdup(dst) : NULL;
    r->peer = peer ? strdup(peer) : NULL;
    r->sport = sport, r->dport = dport, r->proto = proto, r->dir = dir;
    pthread_mutex_lock(&g_mu);
    for (t = &G.rules; *t; t = &(*t)->next)
        ;
    *t = r;
    pthread_mutex_unlock(&g_mu);
    logm(INFO, "route rule added: %s:%d -> %s:%d proto %d dir %d peer %s", src ? src : "*", sport,
         dst ? dst : "*", dport, proto, dir, peer ? peer : "*");
    return 0;
}

/* Strings match when both are NULL or both equal. */
static int same_opt(const char *a, const char *b) { return (!a && !b) || (a && b && strcmp(a, b) == 0); }

int del_route_rule_p2p_native(const char *src, int sport, const char *dst, int dport, int proto, int dir, const char *peer)
{
    struct rule **t, *r = NULL;
    pthread_mutex_lock(&g_mu);
    for (t = &G.rules; *t; t = &(*t)->next)
        if (same_opt((*t)->src, src) && same_opt((*t)->dst, dst) && same_opt((*t)->peer, peer) &&
            (*t)->sport == sport && (*t)->dport == dport && (*t)->proto == proto && (*t)->dir == dir) {
            r = *t;
            *t = r->next;
            break;
        }
    pthread_mutex_unlock(&g_mu);
    logm(r ? INFO : WARN, "route rule %s: %s:%d -> %s:%d proto %d dir %d peer %s", r ? "deleted" : "to delete not found",
         src ? src : "*", sport, dst ? dst : "*", dport, proto, dir, peer ? peer : "*");
    if (!r)
        return -1;
    free(r->src);
    free(r->dst);
    free(r->peer);
    free(r);
    return 0;
}
