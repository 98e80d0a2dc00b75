/* Stand-in for the native BlueTools.dll Bluetooth stack and its radio, which 007 (Privitix.BlueTools)
   calls. One local radio; the remote devices and their services are the ones the settings file names
   (env BLUETOOLS_CONFIG, else BlueTools.cfg in the working folder), read again at each discovery,
   which finds only the devices that the file names then:
     device  ADDRESS CLASS PIN NAME      (CLASS as 0x..., PIN "-" for none)
     service CHANNEL UUID16 PORT NAME    (a service of the device above)
     listen  PORT                        (a local service on channel N listens on PORT+N)
   A connected service's stream is a TCP socket to 127.0.0.1:PORT; a client that connects to a local
   service's port is a remote client. Every handle starts with an error state (Obj); the Destroy calls
   free nothing, since the managed wrappers share handles. The licence key is always refused. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <ctype.h>
#include <pthread.h>
#include <unistd.h>
#include <sys/socket.h>
#include <sys/ioctl.h>
#include <netinet/in.h>
#include <arpa/inet.h>

typedef uint16_t wchar16;

enum { InvalidLicense = 1, NotDiscovered = 150003, ConnectionFailed = 150051, NotAuthorized = 150053,
	NotOpened = 150055, AlreadyAcquired = 150101, LineError = 150102, ServiceNotAdvertised = 150151,
	DeviceError = 150160, AddressFormat = 150200, InvalidSdpType = 150202, ArrayRange = 150009, InvalidArgument = 150007, NotOpen = 150103 };
enum { DeviceDiscovered = 1, ServiceDiscovered, DeviceDiscoveryCompleted, ServiceDiscoveryCompleted,
	ServiceAdvertised = 7, ServiceDeadvertised, ClientConnected, ClientDisconnected, DeviceDiscoveryStarted = 14,
	ServiceDiscoveryStarted, BondStarted, BondCompleted, UnbondStarted, UnbondCompleted };
enum { TNull, TUnsigned, TSigned, TUuid, TString, TBoolean, TSequence, TAlternative, TUrl };

typedef struct { int err; char msg[160]; } Obj;
typedef struct { Obj o; int n, cap; void **v; } List;
typedef struct { Obj o; uint64_t bits; int scn; } Address;
typedef struct { Obj o; int type, size; int64_t i; uint8_t guid[16]; wchar16 *str; List *list; } DataElement;
typedef struct { Obj o; int id; DataElement *value; } Attribute;
typedef struct { Obj o; List *attrs; } Record;
typedef struct { Obj o; int fd, last; } Provider;
typedef struct { Obj o; wchar16 *name; Address *addr; int cls, remote, bonded, named; char pin[32]; List *services; } Device;
typedef struct { Obj o; wchar16 *name; Address *addr; int remote, channel, port, timeout, listenfd;
	Device *device; Record *record; Provider *provider; } Service;
typedef struct { Obj o; Service *service; Device *remote; Provider *provider; } Session;
typedef struct Event { Obj o; void *source; int type; void *object; struct Event *next; } Event;
typedef struct { Obj o; int policy, autoPowerOn; } Manager;
typedef struct { Obj o; List *devices; int radio, autoDiscover, refresh, discoverAll; } Network;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER, qlock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t qcond = PTHREAD_COND_INITIALIZER;
static Event *qhead, *qtail;
static int released, stackID = -1, listenBase;
static Manager *manager;
static Network *network;
static Device *server;
static Obj dispatcher, sink;
static List *known;
static uint32_t nextRecordHandle = 0x10000;

static void *ok(void *o) { if (o) ((Obj *)o)->err = 0; return o; }
#define OK(p) ((__typeof__(p))ok(p))
static void *fail(void *o, int code, const char *msg)
{
	((Obj *)o)->err = code;
	snprintf(((Obj *)o)->msg, sizeof ((Obj *)o)->msg, "%s", msg);
	return NULL;
}
static void *alloc(size_t n) { return calloc(1, n); }

/* ---- strings: UTF-16 in and out, BSTRs freed by the oleaut32 stand-in */
static int wlen(const wchar16 *s) { int n = 0; while (s && s[n]) n++; return n; }
static wchar16 *wdup(const wchar16 *s)
{
	int n = wlen(s);
	wchar16 *r = malloc(2 * (n + 1));
	if (n) memcpy(r, s, 2 * n);
	r[n] = 0;
	return r;
}
static wchar16 *widen(const char *s)
{
	int n = strlen(s), i;
	wchar16 *r = malloc(2 * (n + 1));
	for (i = 0; i <= n; i++) r[i] = (unsigned char)s[i];
	return r;
}
static void narrow(const wchar16 *s, char *out, int size)
{
	int i;
	for (i = 0; s && s[i] && i < size - 1; i++) out[i] = s[i] < 0x80 ? (char)s[i] : '?';
	out[i] = 0;
}
static void *bstr(const wchar16 *s)
{
	int n = wlen(s);
	char *p = malloc(4 + 2 * n + 2);
	*(uint32_t *)p = 2 * n;
	memcpy(p + 4, s, 2 * n);
	((wchar16 *)(p + 4))[n] = 0;
	return p + 4;
}
static void *bstrA(const char *s) { wchar16 *w = widen(s); void *r = bstr(w); free(w); return r; }

/* ---- errors and lists */
int Object_GetErrorNumber(Obj *o) { return o ? o->err : 0; }
void *Object_GetErrorMessage(Obj *o) { return bstrA(o ? o->msg : ""); }
int Object_Destroy(void *o) { return 0; }
int UseUnicodeStrings(void) { return 1; }

static List *list_new(void) { return alloc(sizeof(List)); }
static void list_add(List *l, void *p)
{
	if (l->n == l->cap) l->v = realloc(l->v, sizeof(void *) * (l->cap = l->cap * 2 + 4));
	l->v[l->n++] = p;
}
static void list_remove_at(List *l, int i) { memmove(l->v + i, l->v + i + 1, sizeof(void *) * (--l->n - i)); }
static int list_index(List *l, void *p) { int i; for (i = 0; i < l->n; i++) if (l->v[i] == p) return i; return -1; }

List *List_Create(void) { return list_new(); }
int List_Destroy(List *l) { return 0; }
int List_GetLength(List *l) { return l ? l->n : 0; }
void *List_Get(List *l, int i)
{
	OK(l);
	if (i < 0 || i >= l->n) return fail(l, ArrayRange, "Index outside the list");
	return l->v[i];
}
void List_Add(List *l, void *p) { OK(l); pthread_mutex_lock(&lock); list_add(l, p); pthread_mutex_unlock(&lock); }
void List_Remove(List *l, void *p)
{
	int i = list_index(OK(l), p);
	if (i < 0) fail(l, InvalidArgument, "Item not in the list"); else list_remove_at(l, i);
}
void List_RemoveAt(List *l, int i)
{
	OK(l);
	if (i < 0 || i >= l->n) fail(l, ArrayRange, "Index outside the list"); else list_remove_at(l, i);
}
void NetworkList_Destroy(List *l) {}
int NetworkList_GetCount(List *l) { return List_GetLength(l); }
void *NetworkList_Get(List *l, int i) { return List_Get(l, i); }
void DeviceList_Destroy(List *l) {}
int DeviceList_GetDeviceCount(List *l) { return List_GetLength(l); }
void *DeviceList_GetDevice(List *l, int i) { return List_Get(l, i); }
void ServiceList_Destroy(List *l) {}
int ServiceList_GetServiceCount(List *l) { return List_GetLength(l); }
void *ServiceList_GetService(List *l, int i) { return List_Get(l, i); }
static List *list_copy(List *l) { List *r = list_new(); int i; for (i = 0; i < l->n; i++) list_add(r, l->v[i]); return r; }

/* ---- addresses: NAP is the top 16 bits, SAP the low 32 */
static Address *addr_new(uint64_t bits, int scn) { Address *a = alloc(sizeof(Address)); a->bits = bits; a->scn = scn; return a; }
void *Address_Create0(Address *host, int scn) { return addr_new(host->bits, scn); }
void *Address_Create2(int nap, int sap, int scn) { return addr_new(((uint64_t)(nap & 0xFFFF) << 32) | (uint32_t)sap, scn); }
static int parse_address(const char *s, uint64_t *bits, int *scn)
{
	int i;
	char *end;
	*bits = 0;
	*scn = -1;
	for (i = 0; i < 6; i++, s += 3) {
		if (!isxdigit((unsigned char)s[0]) || !isxdigit((unsigned char)s[1]) || (i < 5 && s[2] != ':')) return 0;
		*bits = (*bits << 8) | strtoul((char[]){ s[0], s[1], 0 }, NULL, 16);
	}
	s--;
	if (*s == 0) return 1;
	if (*s != ':' || !isdigit((unsigned char)s[1])) return 0;
	*scn = strtol(s + 1, &end, 10);
	return *end == 0;
}
void *Address_Create1(const wchar16 *text)
{
	char s[64];
	Address *a = addr_new(0, -1);
	narrow(text, s, sizeof s);
	if (!parse_address(s, &a->bits, &a->scn)) fail(a, AddressFormat, "Not a Bluetooth address (XX:XX:XX:XX:XX:XX[:channel])");
	return a;
}
void Address_Destroy(Address *a) {}
void *Address_GetHostAddress(Address *a) { return addr_new(OK(a) ? a->bits : 0, -1); }
int Address_GetSAP(Address *a) { return (int)(uint32_t)((Address *)OK(a))->bits; }
int Address_GetNAP(Address *a) { return (int)(((Address *)OK(a))->bits >> 32); }
int Address_GetServiceChannelNumber(Address *a) { return ((Address *)OK(a))->scn; }
void *Address_ToString(Address *a)
{
	char s[40];
	int n;
	OK(a);
	n = sprintf(s, "%02X:%02X:%02X:%02X:%02X:%02X", (int)(a->bits >> 40) & 255, (int)(a->bits >> 32) & 255,
		(int)(a->bits >> 24) & 255, (int)(a->bits >> 16) & 255, (int)(a->bits >> 8) & 255, (int)a->bits & 255);
	if (a->scn >= 0) sprintf(s + n, ":%d", a->scn);
	return bstrA(s);
}

/* ---- SDP data elements, attributes and records */
static DataElement *de_new(int type, int size) { DataElement *d = alloc(sizeof(DataElement)); d->type = type; d->size = size; return d; }
void *DataElement_Create(int type, int length) { return de_new(type, length); }
void *DataElement_CreateEmpty(void) { return de_new(TNull, 0); }
void DataElement_Destroy(DataElement *d) {}
int DataElement_GetSize(DataElement *d) { return d->size; }
int DataElement_GetType(DataElement *d) { return d->type; }
static int is(DataElement *d, int type)
{
	OK(d);
	if (d->type == type) return 1;
	fail(d, InvalidSdpType, "The data element holds another SDP type");
	return 0;
}
static void set(DataElement *d, int type, int size, int64_t value) { OK(d); d->type = type; d->size = size; d->i = value; }
int DataElement_GetBooleanValue(DataElement *d) { return is(d, TBoolean) ? (int)d->i : 0; }
int DataElement_SetBooleanValue(DataElement *d, int b) { set(d, TBoolean, 1, b != 0); return 1; }
int DataElement_GetInt8(DataElement *d) { return is(d, TSigned) ? (int8_t)d->i : 0; }
void DataElement_SetInt8(DataElement *d, int v) { set(d, TSigned, 1, (int8_t)v); }
int DataElement_GetInt16(DataElement *d) { return is(d, TSigned) ? (int16_t)d->i : 0; }
void DataElement_SetInt16(DataElement *d, int v) { set(d, TSigned, 2, (int16_t)v); }
int DataElement_GetInt32(DataElement *d) { return is(d, TSigned) ? (int32_t)d->i : 0; }
void DataElement_SetInt32(DataElement *d, int v) { set(d, TSigned, 4, v); }
int64_t DataElement_GetInt64(DataElement *d) { return is(d, TSigned) ? d->i : 0; }
void DataElement_SetInt64(DataElement *d, int64_t v) { set(d, TSigned, 8, v); }
uint8_t DataElement_GetUInt8(DataElement *d) { return is(d, TUnsigned) ? (uint8_t)d->i : 0; }
void DataElement_SetUInt8(DataElement *d, uint8_t v) { set(d, TUnsigned, 1, v); }
uint32_t DataElement_GetUInt16(DataElement *d) { return is(d, TUnsigned) ? (uint16_t)d->i : 0; }
void DataElement_SetUInt16(DataElement *d, uint32_t v) { set(d, TUnsigned, 2, (uint16_t)v); }
uint32_t DataElement_GetUInt32(DataElement *d) { return is(d, TUnsigned) ? (uint32_t)d->i : 0; }
void DataElement_SetUInt32(DataElement *d, uint32_t v) { set(d, TUnsigned, 4, v); }
uint64_t DataElement_GetUInt64(DataElement *d) { return is(d, TUnsigned) ? (uint64_t)d->i : 0; }
void DataElement_SetUInt64(DataElement *d, uint64_t v) { set(d, TUnsigned, 8, (int64_t)v); }
void DataElement_GetGUID(DataElement *d, uint8_t *data) { if (is(d, TUuid)) memcpy(data, d->guid, 16); }
void DataElement_SetGUID(DataElement *d, const uint8_t *data) { set(d, TUuid, 16, 0); memcpy(d->guid, data, 16); }
static void *get_string(DataElement *d, int type) { return is(d, type) ? bstr(d->str) : NULL; }
static void set_string(DataElement *d, int type, const wchar16 *v) { set(d, type, wlen(v), 0); d->str = wdup(v); }
void *DataElement_GetStringValue(DataElement *d) { return get_string(d, TString); }
void DataElement_SetStringValue(DataElement *d, const wchar16 *v) { set_string(d, TString, v); }
void *DataElement_GetURLValue(DataElement *d) { return get_string(d, TUrl); }
void DataElement_SetURLValue(DataElement *d, const wchar16 *v) { set_string(d, TUrl, v); }
void *DataElement_GetSequenceValue(DataElement *d) { return is(d, TSequence) ? d->list : NULL; }
void DataElement_SetSequenceValue(DataElement *d, List *l) { set(d, TSequence, l->n, 0); d->list = l; }
void *DataElement_GetAlternativeValue(DataElement *d) { return is(d, TAlternative) ? d->list : NULL; }
void DataElement_SetAlternativeValue(DataElement *d, List *l) { set(d, TAlternative, l->n, 0); d->list = l; }

void *Attribute_Create(int id, DataElement *value) { Attribute *a = alloc(sizeof(Attribute)); a->id = id; a->value = value; return a; }
void Attribute_Destroy(Attribute *a) {}
uint32_t Attribute_GetKey(Attribute *a) { return a->id; }
void *Attribute_GetValue(Attribute *a) { return a->value; }

static int attribute_index(Record *r, int id)
{
	int i;
	for (i = 0; i < r->attrs->n; i++) if (((Attribute *)r->attrs->v[i])->id == id) return i;
	return -1;
}
void *ServiceRecord_GetAttribute(Record *r, int id) { int i = attribute_index(OK(r), id); return i < 0 ? NULL : r->attrs->v[i]; }
void ServiceRecord_AddAttribute(Record *r, Attribute *a)
{
	int i = attribute_index(OK(r), a->id);
	if (i < 0) list_add(r->attrs, a); else r->attrs->v[i] = a;
}
void ServiceRecord_RemoveAttribute(Record *r, Attribute *a)
{
	int i = attribute_index(OK(r), a->id);
	if (i >= 0) list_remove_at(r->attrs, i);
}
void ServiceRecord_Destroy(Record *r) {}

/* A record built by the stack: handle, the given service classes, the public browse group and name. */
static void uuid16(uint8_t *g, int uuid)
{
	static const uint8_t base[16] = { 0, 0, 0, 0, 0, 0, 0x00, 0x10, 0x80, 0x00, 0x00, 0x80, 0x5F, 0x9B, 0x34, 0xFB };
	memcpy(g, base, 16);
	g[0] = uuid & 255;
	g[1] = (uuid >> 8) & 255;
}
static DataElement *uuid_element(int uuid) { DataElement *d = de_new(TUuid, 16); uuid16(d->guid, uuid); return d; }
static DataElement *sequence_of(DataElement *item) { DataElement *d = de_new(TSequence, 1); d->list = list_new(); list_add(d->list, item); return d; }
static void put(Record *r, int id, DataElement *value) { ServiceRecord_AddAttribute(r, Attribute_Create(id, value)); }
static Record *record_new(DataElement *serviceClass, const wchar16 *name)
{
	Record *r = alloc(sizeof(Record));
	DataElement *h = de_new(TUnsigned, 4), *n = de_new(TNull, 0);
	r->attrs = list_new();
	h->i = nextRecordHandle++;
	put(r, 0, h);
	put(r, 1, sequence_of(serviceClass));
	put(r, 5, sequence_of(uuid_element(0x1002)));
	set_string(n, TString, name);
	put(r, 0x100, n);
	return r;
}
/* SDP service search: a UUID matches a record that holds it anywhere. */
static int holds_uuid(DataElement *d, const uint8_t *g)
{
	int i;
	if (d->type == TUuid) return memcmp(d->guid, g, 16) == 0;
	if (d->type == TSequence || d->type == TAlternative)
		for (i = 0; i < d->list->n; i++) if (holds_uuid(d->list->v[i], g)) return 1;
	return 0;
}
static int record_holds(Record *r, const uint8_t *g)
{
	int i;
	for (i = 0; i < r->attrs->n; i++) if (holds_uuid(((Attribute *)r->attrs->v[i])->value, g)) return 1;
	return 0;
}

/* ---- events: one global queue that the managed dispatcher thread drains */
static void post(void *source, int type, void *object)
{
	Event *e = alloc(sizeof(Event));
	e->source = source;
	e->type = type;
	e->object = object;
	pthread_mutex_lock(&qlock);
	if (qtail) qtail->next = e; else qhead = e;
	qtail = e;
	pthread_cond_broadcast(&qcond);
	pthread_mutex_unlock(&qlock);
}
void *EventDispatcher_GetGlobalEventSink(void *d) { return &sink; }
int EventDispatcher_IsOpened(void *d) { return !released; }
void EventDispatcher_Destroy(void *d) {}
void EventSink_Destroy(void *s) {}
int EventSink_IsEmpty(void *s) { return qhead == NULL; }
void EventSink_SetConsumeable(void *s, int c) {}
int EventSink_IsConsumeable(void *s) { return 1; }
void *EventSink_Consume(void *s)
{
	Event *e;
	pthread_mutex_lock(&qlock);
	if ((e = qhead) && !(qhead = e->next)) qtail = NULL;
	pthread_mutex_unlock(&qlock);
	return e;
}
int EventSink_WaitForEvent(void *s)
{
	int r;
	pthread_mutex_lock(&qlock);
	while (!qhead && !released) pthread_cond_wait(&qcond, &qlock);
	r = qhead != NULL;
	pthread_mutex_unlock(&qlock);
	return r;
}
void EventSink_ReleaseEvent(void *s)
{
	pthread_mutex_lock(&qlock);
	released = 1;
	pthread_cond_broadcast(&qcond);
	pthread_mutex_unlock(&qlock);
}
void Event_Destroy(Event *e) {}
void *Event_GetSource(Event *e) { return e->source; }
int Event_GetEventType(Event *e) { return e->type; }
void *Event_GetEventObject(Event *e) { return e->object; }

/* ---- devices and services named by the settings file */
static Device *device_new(uint64_t bits, int cls, const char *name, int remote)
{
	Device *d = alloc(sizeof(Device));
	d->addr = addr_new(bits, -1);
	d->cls = cls;
	d->name = widen(name);
	d->remote = remote;
	d->services = list_new();
	return d;
}
static Device *find_device(uint64_t bits)
{
	int i;
	for (i = 0; i < known->n; i++) if (((Device *)known->v[i])->addr->bits == bits) return known->v[i];
	return NULL;
}
static Service *find_service(Device *d, int channel)
{
	int i;
	for (i = 0; i < d->services->n; i++) if (((Service *)d->services->v[i])->channel == channel) return d->services->v[i];
	return NULL;
}
static void load_settings(void)
{
	const char *path = getenv("BLUETOOLS_CONFIG");
	char line[512], word[32], text[256], pin[32];
	FILE *f = fopen(path ? path : "BlueTools.cfg", "r");
	Device *d = NULL;
	Service *s;
	uint64_t bits;
	int scn, cls, channel, uuid, port, i;
	pthread_mutex_lock(&lock);
	for (i = 0; i < known->n; i++) ((Device *)known->v[i])->named = 0;
	while (f && fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (sscanf(line, "device %31s %i %31s %255[^\n]", word, &cls, pin, text) == 4 && parse_address(word, &bits, &scn)) {
			if (!(d = find_device(bits))) list_add(known, d = device_new(bits, cls, text, 1));
			d->named = 1;
			snprintf(d->pin, sizeof d->pin, "%s", strcmp(pin, "-") ? pin : "");
		} else if (d && sscanf(line, "service %i %i %i %255[^\n]", &channel, &uuid, &port, text) == 4) {
			if (!(s = find_service(d, channel))) {
				s = alloc(sizeof(Service));
				s->name = widen(text);
				s->remote = 1;
				s->channel = channel;
				s->device = d;
				s->addr = addr_new(d->addr->bits, channel);
				s->record = record_new(uuid_element(uuid), s->name);
				list_add(d->services, s);
			}
			s->port = port;
		} else
			sscanf(line, "listen %i", &listenBase);
	}
	pthread_mutex_unlock(&lock);
	if (f) fclose(f);
}

/* Devices and services both begin with Obj, name and address. */
typedef struct { Obj o; wchar16 *name; Address *addr; } Entity;
void *Entity_GetName(Entity *e) { return bstr(((Entity *)OK(e))->name); }
void *Entity_GetAddress(Entity *e) { return ((Entity *)OK(e))->addr; }
int Device_GetDeviceClass(Device *d) { return d->cls; }
int Device_IsRemote(Device *d) { return d->remote; }
void *Device_GetServices(Device *d) { return list_copy(((Device *)OK(d))->services); }

/* ---- the manager, its one network (the local radio) and the local server */
void *Manager_Create(void)
{
	pthread_mutex_lock(&lock);
	if (!manager) {
		manager = alloc(sizeof(Manager));
		manager->policy = 1;
		network = alloc(sizeof(Network));
		network->devices = list_new();
		network->radio = 2;
		server = device_new(1, 0x100, "localhost", 0);
		known = list_new();
	}
	pthread_mutex_unlock(&lock);
	return manager;
}
void Manager_Destroy(void *m) {}
void Manager_Dispose(void *m) {}
void *Manager_GetLoadErrorMessage(void) { return NULL; }
void *Manager_GetNetworks(Manager *m) { List *l = list_new(); list_add(l, network); return l; }
void *Manager_GetEventDispatcher(Manager *m) { return &dispatcher; }
int Manager_GetSecurityPolicy(Manager *m) { return m->policy; }
void Manager_SetSecurityPolicy(Manager *m, int policy) { m->policy = policy; }
int Manager_GetStackID(void) { return stackID; }
void Manager_SetStackID(int id) { stackID = id; }
void Manager_GetBlueToolsVersion(int *major, int *minor, int *revision, int *build) { *major = 1; *minor = *revision = *build = 0; }
int Manager_GetAutoPowerOn(Manager *m) { return m->autoPowerOn; }
void Manager_SetAutoPowerOn(Manager *m, int on) { OK(m)->autoPowerOn = on; }

void Network_Destroy(Network *n) {}
static List *discover(Network *n, int cls, int gps)
{
	List *found = list_new();
	uint8_t serialPort[16];
	int i, j, match;
	OK(n);
	load_settings();
	uuid16(serialPort, 0x1101);
	for (i = 0; i < known->n; i++) {
		Device *d = known->v[i];
		/* the class filter's major and minor fields must be equal, its service bits all set */
		match = (!(cls & 0x1F00) || (d->cls & 0x1F00) == (cls & 0x1F00)) && (!(cls & 0xFC) || (d->cls & 0xFC) == (cls & 0xFC))
			&& (d->cls & cls & ~0x1FFF) == (cls & ~0x1FFF) && !gps;
		/* a GPS receiver offers the serial port profile */
		for (j = 0; gps && j < d->services->n; j++) match = match || record_holds(((Service *)d->services->v[j])->record, serialPort);
		if (!match || !d->named) continue;
		list_add(found, d);
		if (list_index(n->devices, d) < 0) list_add(n->devices, d);
	}
	return found;
}
void *Network_DiscoverDevices(Network *n, int cls) { return discover(n, cls, 0); }
void Network_DiscoverDevicesAsync(Network *n, int cls)
{
	List *found;
	int i;
	post(n, DeviceDiscoveryStarted, NULL);
	found = discover(n, cls, 0);
	for (i = 0; i < found->n; i++) post(n, DeviceDiscovered, found->v[i]);
	post(n, DeviceDiscoveryCompleted, found);
}
void *Network_FindGpsReceivers(Network *n) { return discover(n, 0, 1); }
void *Network_GetDevices(Network *n) { return list_copy(OK(n) ? n->devices : NULL); }
void *Network_GetServer(Network *n) { return OK(server); }
void *Network_ConnectDevice(Network *n, Address *a, const wchar16 *name)
{
	Device *d;
	discover(n, 0, 0);
	if (!(d = find_device(a->bits)) || !d->named) return fail(n, NotDiscovered, "No such device in range");
	if (list_index(n->devices, d) < 0) list_add(n->devices, d);
	return d;
}
void Network_CancelDeviceDiscovery(Network *n) { OK(n); }
int Network_IsDiscoveryPending(Network *n) { return 0; }
void Network_SetAutoDiscover(Network *n, int on) { OK(n)->autoDiscover = on; }
int Network_GetAutoDiscover(Network *n) { return n->autoDiscover; }
void Network_SetAutoRefreshInterval(Network *n, int ms) { n->refresh = ms; }
int Network_GetAutoRefreshInterval(Network *n) { return n->refresh; }
void Network_GetStackVersion(Network *n, int *major, int *minor, int *revision, int *build) { *major = 1; *minor = *revision = *build = 0; }
int Network_HardwareAvailable(Network *n) { return 1; }
int Network_GetDiscoverAll(Network *n) { return n->discoverAll; }
void Network_SetDiscoverAll(Network *n, int all) { n->discoverAll = all; }
void Network_SetRadioStatus(Network *n, int status) { OK(n)->radio = status; }
int Network_GetRadioStatus(Network *n) { OK(n); return n->radio; }

/* ---- remote devices: bonding, service discovery and connection */
void *RemoteDevice_Bond(Device *d, const wchar16 *pin)
{
	char given[32];
	narrow(pin, given, sizeof given);
	OK(d);
	if (d->pin[0] && strcmp(d->pin, given)) return fail(d, NotAuthorized, "The remote device refused the PIN");
	d->bonded = 1;
	return d;
}
void *RemoteDevice_BondAsync(Device *d, const wchar16 *pin)
{
	post(d, BondStarted, NULL);
	if (!RemoteDevice_Bond(d, pin)) return NULL;
	post(d, BondCompleted, d);
	return d;
}
void RemoteDevice_Unbond(Device *d) { OK(d)->bonded = 0; }
void RemoteDevice_UnbondAsync(Device *d) { post(d, UnbondStarted, NULL); RemoteDevice_Unbond(d); post(d, UnbondCompleted, d); }
int RemoteDevice_Bonded(Device *d) { return OK(d)->bonded; }
int RemoteDevice_IsBondPending(Device *d) { OK(d); return 0; }
int RemoteDevice_IsDiscoveryPending(Device *d) { OK(d); return 0; }
int RemoteDevice_GetSignalStrength(Device *d) { OK(d); return -60; }
void *RemoteDevice_DiscoverServices(Device *d, DataElement *type)
{
	List *found = list_new();
	int i;
	OK(d);
	for (i = 0; i < d->services->n; i++)
		if (record_holds(((Service *)d->services->v[i])->record, type->guid)) list_add(found, d->services->v[i]);
	return found;
}
void RemoteDevice_DiscoverServicesAsync(Device *d, DataElement *type)
{
	List *found;
	int i;
	post(d, ServiceDiscoveryStarted, NULL);
	found = RemoteDevice_DiscoverServices(d, type);
	for (i = 0; i < found->n; i++) post(d, ServiceDiscovered, found->v[i]);
	post(d, ServiceDiscoveryCompleted, found);
}
static Provider *provider_new(int fd) { Provider *p = alloc(sizeof(Provider)); p->fd = fd; return p; }
static struct sockaddr_in loopback(int port)
{
	struct sockaddr_in a;
	memset(&a, 0, sizeof a);
	a.sin_family = AF_INET;
	a.sin_port = htons(port);
	a.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
	return a;
}
void *RemoteDevice_ConnectService(Device *d, int channel, const wchar16 *name)
{
	Service *s = find_service(OK(d), channel), *c;
	struct sockaddr_in a;
	int fd;
	if (!s) return fail(d, ConnectionFailed, "No service on that channel");
	a = loopback(s->port);
	fd = socket(AF_INET, SOCK_STREAM, 0);
	if (connect(fd, (struct sockaddr *)&a, sizeof a) < 0) {
		close(fd);
		return fail(d, ConnectionFailed, "The service did not answer");
	}
	c = alloc(sizeof(Service));
	*c = *s;
	c->provider = provider_new(fd);
	return c;
}

/* ---- services */
int Service_IsRemote(Service *s) { return s->remote; }
void *Service_GetServiceRecord(Service *s) { return ((Service *)OK(s))->record; }
void Service_GetServiceID(Service *s, uint8_t *data)
{
	Attribute *id = ServiceRecord_GetAttribute(OK(s)->record, 3);
	DataElement *classes = ((Attribute *)ServiceRecord_GetAttribute(s->record, 1))->value;
	memcpy(data, id ? id->value->guid : classes->list->n ? ((DataElement *)classes->list->v[0])->guid : data, 16);
}
void *RemoteService_GetProvider(Service *s)
{
	if (!OK(s)->provider) return fail(s, NotOpened, "The service is not connected");
	return s->provider;
}
int RemoteService_GetConnectionTimeout(Service *s) { return s->timeout; }
void RemoteService_SetConnectionTimeout(Service *s, int timeout) { s->timeout = timeout; }
void *LocalService_Create(DataElement *type, const wchar16 *name, const wchar16 *comment)
{
	Service *s = alloc(sizeof(Service));
	DataElement *c = de_new(TNull, 0);
	s->name = wdup(name);
	s->addr = addr_new(server->addr->bits, -1);
	s->listenfd = -1;
	s->record = record_new(type, name);
	set_string(c, TString, comment);
	put(s->record, 0x101, c);
	return s;
}
void LocalService_SetServiceID(Service *s, const uint8_t *data)
{
	DataElement *id = de_new(TUuid, 16);
	memcpy(id->guid, data, 16);
	put(OK(s)->record, 3, id);
}
void *LocalService_GetServiceClassIDList(Service *s)
{
	return ((Attribute *)ServiceRecord_GetAttribute(OK(s)->record, 1))->value->list;
}

/* ---- a connected service's stream: the socket */
static int open_provider(Provider *p)
{
	OK(p);
	if (p->fd >= 0) return 1;
	fail(p, NotOpen, "The stream is closed");
	return 0;
}
void Provider_Destroy(Provider *p) {}
void Provider_Close(Provider *p)
{
	OK(p);
	if (p->fd >= 0) close(p->fd);
	p->fd = -1;
}
int Provider_StreamRead(Provider *p, uint8_t *buffer, int offset, int length)
{
	int n;
	if (!open_provider(p)) return 0;
	if ((n = recv(p->fd, buffer + offset, length, 0)) < 0) { fail(p, LineError, "Reading from the link failed"); n = 0; }
	return p->last = n;
}
void Provider_StreamWrite(Provider *p, const uint8_t *buffer, int offset, int length)
{
	int n;
	if (!open_provider(p)) return;
	for (; length > 0; offset += n, length -= n)
		if ((n = send(p->fd, buffer + offset, length, MSG_NOSIGNAL)) <= 0) { fail(p, LineError, "Writing to the link failed"); return; }
}
int Provider_StreamReadByte(Provider *p) { uint8_t b; return Provider_StreamRead(p, &b, 0, 1) == 1 ? b : -1; }
void Provider_StreamWriteByte(Provider *p, uint8_t b) { Provider_StreamWrite(p, &b, 0, 1); }
void Provider_StreamBeginRead(Provider *p) { open_provider(p); }
int Provider_StreamEndRead(Provider *p) { OK(p); return p->last; }
void Provider_StreamBeginWrite(Provider *p) { open_provider(p); }
void Provider_StreamEndWrite(Provider *p) { OK(p); }
int Provider_GetStreamLength(Provider *p)
{
	int n = 0;
	if (open_provider(p)) ioctl(p->fd, FIONREAD, &n);
	return n;
}
int Provider_GetStreamCanSeek(Provider *p) { OK(p); return 0; }
int Provider_GetStreamCanRead(Provider *p) { OK(p); return p->fd >= 0; }
int Provider_GetStreamCanWrite(Provider *p) { OK(p); return p->fd >= 0; }

/* ---- local services: advertised on a local port, a client that connects opens a session */
static void *accept_clients(void *arg)
{
	Service *s = arg;
	Session *session;
	struct sockaddr_in peer;
	socklen_t size = sizeof peer;
	int fd;
	while ((fd = accept(s->listenfd, (struct sockaddr *)&peer, &size)) >= 0) {
		session = alloc(sizeof(Session));
		session->service = s;
		session->provider = provider_new(fd);
		session->remote = device_new(((uint64_t)ntohl(peer.sin_addr.s_addr) << 16) | ntohs(peer.sin_port), 0, "client", 1);
		post(s, ClientConnected, session);
		size = sizeof peer;
	}
	return NULL;
}
void Server_Destroy(Device *d) {}
void Server_Advertise2(Device *d, Service *s, int scn)
{
	struct sockaddr_in a;
	pthread_t thread;
	int one = 1;
	OK(d);
	load_settings();
	a = loopback(listenBase + scn);
	if (s->listenfd >= 0) { fail(d, AlreadyAcquired, "The service is already advertised"); return; }
	s->listenfd = socket(AF_INET, SOCK_STREAM, 0);
	setsockopt(s->listenfd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
	if (!listenBase || bind(s->listenfd, (struct sockaddr *)&a, sizeof a) < 0 || listen(s->listenfd, 4) < 0) {
		close(s->listenfd);
		s->listenfd = -1;
		fail(d, DeviceError, "The channel's port can't be opened (see the listen setting)");
		return;
	}
	s->channel = scn;
	s->addr = addr_new(d->addr->bits, scn);
	list_add(d->services, s);
	pthread_create(&thread, NULL, accept_clients, s);
	pthread_detach(thread);
	post(s, ServiceAdvertised, d);
}
void Server_Advertise(Device *d, Service *s)
{
	int scn = 1;
	while (find_service(d, scn)) scn++;
	Server_Advertise2(d, s, scn);
}
void Server_Deadvertise(Device *d, Service *s)
{
	int i = list_index(OK(d)->services, s);
	if (i < 0) { fail(d, ServiceNotAdvertised, "The service is not advertised"); return; }
	list_remove_at(d->services, i);
	shutdown(s->listenfd, SHUT_RDWR);
	close(s->listenfd);
	s->listenfd = -1;
	post(s, ServiceDeadvertised, d);
}
void Session_Destroy(Session *s) {}
void *Session_GetLocalService(Session *s) { return OK(s)->service; }
void *Session_GetLocalHost(Session *s) { OK(s); return server; }
void *Session_GetRemoteDevice(Session *s) { return OK(s)->remote; }
void *Session_GetProvider(Session *s) { return OK(s)->provider; }
void Session_Close(Session *s) { Provider_Close(OK(s)->provider); post(s->service, ClientDisconnected, s); }
int Session_Equals(Session *s, Session *other) { return s == other; }

/* ---- the licence: the stand-in refuses every key */
void *License_Create(void) { return alloc(sizeof(Obj)); }
void License_Destroy(void *l) {}
void *License_LicenseKey(Obj *l, const wchar16 *key) { return fail(l, InvalidLicense, "The licence key was refused"); }
