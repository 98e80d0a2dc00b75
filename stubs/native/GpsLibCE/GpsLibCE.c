/* Stand-in for GpsLibCE, the native shape engine that GpsShapeNET (009) wraps: each shape keeps its
   parts and nodes (X, Y, Z, M) in memory and answers the geometry calls in its own X/Y units; a
   shapefile object reads and writes the shapefile's main file (.shp) for the point, polyline,
   polygon and multipoint types and their Z and M forms. Positions are GpsToolsNET's own: the
   wrapper registers a callback (GpsShapeNET's Positions) through which their handles are read,
   made and held. Errors come back through Error_ErrNum and Error_ErrDesc (a BSTR that
   stubs/native/oleaut32's SysFreeString frees). */
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { ERR_ARG = 10003, ERR_BOUNDS = 10004, ERR_FILE = 10010 };
enum { SHAPE = 1, SHAPEFILE = 2 };
enum { POS_READ, POS_MAKE, POS_HOLD, POS_RELEASE };

typedef struct { short err; const char *desc; int kind; } Obj;
typedef struct { double x, y, z, m; int id; } Node;
typedef struct { Node *nodes; int count, cap; } Part;
typedef struct {
	Obj o;
	Part *parts; int nparts, cap, part, node;
	int id, next_id, modified, tmpl, pixel, fixed, compact;
	pthread_mutex_t lock;
} Shape;
typedef struct {
	Obj o;
	FILE *f; int mode, type, count, cursor, selected, boxed, tmpl, readonly, compact;
	long *offsets; double box[8], sel[4], resolution;
} ShapeFile;

typedef int (*PositionCall)(int op, int pos, int tmpl, double *x, double *y);
static PositionCall position_call;
static pthread_mutex_t table_lock = PTHREAD_MUTEX_INITIALIZER;
static Obj **objs;
static int nobjs;

void GpsLibCE_SetPositionCallback(PositionCall call) { position_call = call; }

static void set_err(void *o, int num)
{
	((Obj *)o)->err = num;
	((Obj *)o)->desc = num == ERR_ARG ? "Invalid argument" : num == ERR_BOUNDS ? "Index out of bounds" : "File error";
}

static int add_obj(Obj *o)
{
	pthread_mutex_lock(&table_lock);
	int h = 1;
	while (h < nobjs && objs[h])
		h++;
	if (h >= nobjs) {
		nobjs = nobjs ? nobjs * 2 : 64;
		objs = realloc(objs, nobjs * sizeof *objs);
		memset(objs + h, 0, (nobjs - h) * sizeof *objs);
	}
	objs[h] = o;
	pthread_mutex_unlock(&table_lock);
	return h;
}

/* The object behind a handle, its pending error cleared (every call starts afresh). */
static void *get(int h, int kind, int clear)
{
	pthread_mutex_lock(&table_lock);
	Obj *o = h > 0 && h < nobjs && objs[h] && (!kind || objs[h]->kind == kind) ? objs[h] : 0;
	pthread_mutex_unlock(&table_lock);
	if (o && clear)
		o->err = 0;
	return o;
}

static void *take(int h, int kind)
{
	pthread_mutex_lock(&table_lock);
	Obj *o = h > 0 && h < nobjs && objs[h] && objs[h]->kind == kind ? objs[h] : 0;
	if (o)
		objs[h] = 0;
	pthread_mutex_unlock(&table_lock);
	return o;
}

/* X and Y of a position in the grid of a template (lon/lat without one). */
static int read_position(void *o, int pos, int tmpl, double *x, double *y)
{
	if (pos && position_call && position_call(POS_READ, pos, tmpl, x, y) == 0)
		return 1;
	set_err(o, ERR_ARG);
	return 0;
}

static int make_position(int tmpl, double x, double y)
{
	return position_call ? position_call(POS_MAKE, 0, tmpl, &x, &y) : -1;
}

static void hold(int pos, int *slot)
{
	double x = 0, y = 0;
	if (pos && position_call)
		position_call(POS_HOLD, pos, 0, &x, &y);
	if (*slot && position_call)
		position_call(POS_RELEASE, *slot, 0, &x, &y);
	*slot = pos;
}

short Error_ErrNum(int h)
{
	Obj *o = get(h, 0, 0);
	return o ? o->err : 0;
}

short Error_ErrDesc(int h, uint16_t **msg)
{
	Obj *o = get(h, 0, 0);
	const char *d = o && o->err ? o->desc : "";
	size_t n = strlen(d);
	char *b = malloc(4 + 2 * n + 2);
	*(uint32_t *)b = 2 * n;
	uint16_t *s = (uint16_t *)(b + 4);
	for (size_t i = 0; i <= n; i++)
		s[i] = (unsigned char)d[i];
	*msg = s;
	return o ? o->err : 0;
}

/* ---- shapes ---------------------------------------------------------------------------- */

#define SHAPE_OF(h, ret) Shape *s = get(h, SHAPE, 1); if (!s) return ret;

static void reserve(Part *p, int n)
{
	if (n > p->cap) {
		p->cap = n < 8 ? 8 : n * 2;
		p->nodes = realloc(p->nodes, p->cap * sizeof *p->nodes);
	}
}

static void insert_part(Shape *s, int index)
{
	if (s->nparts == s->cap) {
		s->cap = s->cap ? s->cap * 2 : 4;
		s->parts = realloc(s->parts, s->cap * sizeof *s->parts);
	}
	if (index < 0 || index > s->nparts)
		index = s->nparts;
	memmove(s->parts + index + 1, s->parts + index, (s->nparts - index) * sizeof *s->parts);
	memset(s->parts + index, 0, sizeof *s->parts);
	s->nparts++;
	s->part = index;
	s->node = 0;
	s->modified++;
}

static Shape *new_shape(void)
{
	Shape *s = calloc(1, sizeof *s);
	pthread_mutexattr_t a;
	pthread_mutexattr_init(&a);
	pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
	pthread_mutex_init(&s->lock, &a);
	s->o.kind = SHAPE;
	s->next_id = 1;
	insert_part(s, 0);
	s->modified = 0;
	return s;
}

static void clear_parts(Shape *s)
{
	for (int i = 0; i < s->nparts; i++)
		free(s->parts[i].nodes);
	s->nparts = 0;
}

static Part *cur_part(Shape *s) { return s->part >= 0 && s->part < s->nparts ? &s->parts[s->part] : 0; }

static Node *cur_node(Shape *s)
{
	Part *p = cur_part(s);
	if (p && s->node >= 0 && s->node < p->count)
		return &p->nodes[s->node];
	set_err(s, ERR_BOUNDS);
	return 0;
}

static int add_node(Shape *s, int index, double x, double y, double z, double m)
{
	if (s->nparts == 0)
		insert_part(s, 0);
	Part *p = cur_part(s);
	if (!p) {
		set_err(s, ERR_BOUNDS);
		return 0;
	}
	if (index < 0 || index > p->count)
		index = p->count;
	reserve(p, p->count + 1);
	memmove(p->nodes + index + 1, p->nodes + index, (p->count - index) * sizeof *p->nodes);
	p->nodes[index] = (Node){ x, y, z, m, s->next_id++ };
	p->count++;
	s->node = index;
	s->modified++;
	return 1;
}

/* Nodes of a part as a ring: the closing node, when it repeats the first, is left out. */
static int ring_count(Part *p)
{
	int n = p->count;
	if (n > 1 && p->nodes[0].x == p->nodes[n - 1].x && p->nodes[0].y == p->nodes[n - 1].y)
		n--;
	return n;
}

/* Clockwise rings are positive, as the shapefile's outer rings run; holes come out negative. */
static double part_area(Part *p)
{
	int n = ring_count(p);
	double sum = 0;
	if (n < 3)
		return 0;
	for (int i = 0; i < n; i++)
		sum += (p->nodes[(i + 1) % n].x - p->nodes[(i + n - 1) % n].x) * p->nodes[i].y;
	return sum * 0.5;
}

static int inside_part(Part *p, double x, double y)
{
	int n = ring_count(p), in = 0;
	if (n < 3)
		return 0;
	for (int i = 0, j = n - 1; i < n; j = i++) {
		Node *a = &p->nodes[i], *b = &p->nodes[j];
		if ((a->y > y) != (b->y > y) && x < (b->x - a->x) * (y - a->y) / (b->y - a->y) + a->x)
			in = !in;
	}
	return in;
}

static int inside(Shape *s, double x, double y)
{
	int in = 0;
	for (int i = 0; i < s->nparts; i++)
		in ^= inside_part(&s->parts[i], x, y);
	return in;
}

static double seg_dist(double px, double py, Node *a, Node *b)
{
	double dx = b->x - a->x, dy = b->y - a->y, l = dx * dx + dy * dy;
	double t = l > 0 ? ((px - a->x) * dx + (py - a->y) * dy) / l : 0;
	t = t < 0 ? 0 : t > 1 ? 1 : t;
	return sqrt(pow(a->x + t * dx - px, 2) + pow(a->y + t * dy - py, 2));
}

/* Closest node (vector 0) or vector (1) over all parts: it becomes current; the distance back. */
static double closest(Shape *s, double x, double y, int vector)
{
	double best = -1;
	for (int i = 0; i < s->nparts; i++) {
		Part *p = &s->parts[i];
		for (int j = 0; j < p->count; j++) {
			Node *a = &p->nodes[j];
			double d = vector && j + 1 < p->count ? seg_dist(x, y, a, a + 1) : seg_dist(x, y, a, a);
			if (vector && j + 1 == p->count && p->count > 1)
				continue;
			if (best < 0 || d < best) {
				best = d;
				s->part = i;
				s->node = j;
			}
		}
	}
	if (best < 0) {
		set_err(s, ERR_BOUNDS);
		return 0;
	}
	return best;
}

static double side(Node *a, Node *b, Node *c) { return (b->x - a->x) * (c->y - a->y) - (b->y - a->y) * (c->x - a->x); }

/* Segments a-b and c-d cross at a point inside both (touching ends don't count). */
static int crossing(Node *a, Node *b, Node *c, Node *d)
{
	double d1 = side(c, d, a), d2 = side(c, d, b), d3 = side(a, b, c), d4 = side(a, b, d);
	return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
}

static int parts_cross(Part *p, Part *q)
{
	for (int i = 0; i + 1 < p->count; i++)
		for (int j = 0; j + 1 < q->count; j++)
			if (crossing(&p->nodes[i], &p->nodes[i + 1], &q->nodes[j], &q->nodes[j + 1]))
				return 1;
	return 0;
}

int Shape_New(void) { return add_obj(&new_shape()->o); }
int Shape_GetErrHandle(int h) { return h; }

static void free_shape(Shape *s)
{
	hold(0, &s->tmpl);
	clear_parts(s);
	free(s->parts);
	pthread_mutex_destroy(&s->lock);
	free(s);
}

void Shape_Delete(int h)
{
	Shape *s = take(h, SHAPE);
	if (s)
		free_shape(s);
}

void Shape_LockObject(int h) { SHAPE_OF(h, ) pthread_mutex_lock(&s->lock); }
void Shape_UnlockObject(int h) { SHAPE_OF(h, ) pthread_mutex_unlock(&s->lock); }

void Shape_InvertPart(int h)
{
	SHAPE_OF(h, )
	Part *p = cur_part(s);
	if (!p) {
		set_err(s, ERR_BOUNDS);
		return;
	}
	for (int i = 0, j = p->count - 1; i < j; i++, j--) {
		Node t = p->nodes[i];
		p->nodes[i] = p->nodes[j];
		p->nodes[j] = t;
	}
	s->modified++;
}

int Shape_IsIntersecting(int h, int other)
{
	SHAPE_OF(h, 0)
	Shape *t = get(other, SHAPE, 0);
	if (!t) {
		set_err(s, ERR_ARG);
		return 0;
	}
	for (int i = 0; i < s->nparts; i++)
		for (int j = 0; j < t->nparts; j++)
			if (parts_cross(&s->parts[i], &t->parts[j]))
				return 1;
	return 0;
}

int Shape_IsInside(int h, double *x, double *y) { SHAPE_OF(h, 0) return inside(s, *x, *y); }

int Shape_IsInside2(int h, int pos)
{
	SHAPE_OF(h, 0)
	double x, y;
	return read_position(s, pos, s->tmpl, &x, &y) && inside(s, x, y);
}

void Shape_FindClosestNode(int h, double *x, double *y, double *ret) { SHAPE_OF(h, ) *ret = closest(s, *x, *y, 0); }
void Shape_FindClosestVector(int h, double *x, double *y, double *ret) { SHAPE_OF(h, ) *ret = closest(s, *x, *y, 1); }

void Shape_FindClosestNode2(int h, int pos, double *ret)
{
	SHAPE_OF(h, )
	double x, y;
	if (read_position(s, pos, s->tmpl, &x, &y))
		*ret = closest(s, x, y, 0);
}

void Shape_FindClosestVector2(int h, int pos, double *ret)
{
	SHAPE_OF(h, )
	double x, y;
	if (read_position(s, pos, s->tmpl, &x, &y))
		*ret = closest(s, x, y, 1);
}

void Shape_NewPart(int h, int index) { SHAPE_OF(h, ) insert_part(s, index); }

void Shape_DeletePart(int h)
{
	SHAPE_OF(h, )
	Part *p = cur_part(s);
	if (!p) {
		set_err(s, ERR_BOUNDS);
		return;
	}
	free(p->nodes);
	memmove(p, p + 1, (s->nparts - s->part - 1) * sizeof *p);
	s->nparts--;
	if (s->part >= s->nparts && s->part > 0)
		s->part--;
	s->node = 0;
	s->modified++;
}

void Shape_NewNode(int h, int index) { SHAPE_OF(h, ) add_node(s, index, 0, 0, 0, 0); }

void Shape_DeleteNode(int h)
{
	SHAPE_OF(h, )
	Node *n = cur_node(s);
	if (!n)
		return;
	Part *p = cur_part(s);
	memmove(n, n + 1, (p->count - s->node - 1) * sizeof *n);
	p->count--;
	if (s->node >= p->count && s->node > 0)
		s->node--;
	s->modified++;
}

void Shape_SetNode(int h, double *x, double *y, double *z, double *m)
{
	SHAPE_OF(h, )
	Node *n = cur_node(s);
	if (n) {
		n->x = *x, n->y = *y, n->z = *z, n->m = *m;
		s->modified++;
	}
}

void Shape_GetNode(int h, double *x, double *y, double *z, double *m)
{
	SHAPE_OF(h, )
	Node *n = cur_node(s);
	*x = n ? n->x : 0, *y = n ? n->y : 0, *z = n ? n->z : 0, *m = n ? n->m : 0;
}

void Shape_SetPosition(int h, int pos)
{
	SHAPE_OF(h, )
	Node *n = cur_node(s);
	double x, y;
	if (n && read_position(s, pos, s->tmpl, &x, &y)) {
		n->x = x, n->y = y;
		s->modified++;
	}
}

void Shape_SetNode2(int h, int pos) { Shape_SetPosition(h, pos); }

int Shape_GetPosition(int h)
{
	SHAPE_OF(h, 0)
	Node *n = cur_node(s);
	int pos = n ? make_position(s->tmpl, n->x, n->y) : 0;
	if (pos < 0)
		set_err(s, ERR_ARG);
	return pos > 0 ? pos : 0;
}

void Shape_PartArea(int h, double *ret)
{
	SHAPE_OF(h, )
	Part *p = cur_part(s);
	if (p)
		*ret = part_area(p);
	else
		set_err(s, ERR_BOUNDS);
}

void Shape_Area(int h, double *ret)
{
	SHAPE_OF(h, )
	*ret = 0;
	for (int i = 0; i < s->nparts; i++)
		*ret += part_area(&s->parts[i]);
}

void Shape_Distance(int h, int start, int stop, double *ret)
{
	SHAPE_OF(h, )
	Part *p = cur_part(s);
	int n = p ? p->count : 0;
	start = start == -1 ? n - 1 : start, stop = stop == -1 ? n - 1 : stop;
	if (start < 0 || stop < 0 || start >= n || stop >= n) {
		set_err(s, ERR_BOUNDS);
		return;
	}
	*ret = 0;
	for (int i = start < stop ? start : stop; i < (start < stop ? stop : start); i++)
		*ret += seg_dist(p->nodes[i].x, p->nodes[i].y, &p->nodes[i + 1], &p->nodes[i + 1]);
}

/* Every node goes from the present template's grid into the grid of pos, which becomes the
   template. */
void Shape_ConvertDatumGrid(int h, int pos)
{
	SHAPE_OF(h, )
	for (int i = 0; i < s->nparts; i++)
		for (int j = 0; j < s->parts[i].count; j++) {
			Node *n = &s->parts[i].nodes[j];
			if (!read_position(s, make_position(s->tmpl, n->x, n->y), pos, &n->x, &n->y))
				return;
		}
	hold(pos, &s->tmpl);
	s->modified++;
}

void Shape_ClearPart(int h)
{
	SHAPE_OF(h, )
	Part *p = cur_part(s);
	if (!p) {
		set_err(s, ERR_BOUNDS);
		return;
	}
	p->count = 0;
	s->node = 0;
	s->modified++;
}

void Shape_ClearShape(int h)
{
	SHAPE_OF(h, )
	clear_parts(s);
	insert_part(s, 0);
}

static Shape *copy(Shape *s, int start, int stop)
{
	Shape *c = new_shape();
	c->id = s->id, c->pixel = s->pixel, c->next_id = s->next_id;
	hold(s->tmpl, &c->tmpl);
	if (start >= 0) {
		Part *p = cur_part(s);
		for (int i = start; i <= stop; i++) {
			Node *n = &p->nodes[i];
			add_node(c, -1, n->x, n->y, n->z, n->m);
			c->parts[0].nodes[i - start].id = n->id;
		}
		c->node = 0;
	} else {
		clear_parts(c);
		for (int i = 0; i < s->nparts; i++) {
			insert_part(c, -1);
			reserve(&c->parts[i], s->parts[i].count);
			memcpy(c->parts[i].nodes, s->parts[i].nodes, s->parts[i].count * sizeof(Node));
			c->parts[i].count = s->parts[i].count;
		}
		c->part = s->part, c->node = s->node;
	}
	c->modified = 0;
	return c;
}

int Shape_Copy(int h) { SHAPE_OF(h, 0) return add_obj(&copy(s, -1, -1)->o); }

int Shape_Copy2(int h, int start, int stop)
{
	SHAPE_OF(h, 0)
	Part *p = cur_part(s);
	int n = p ? p->count : 0;
	start = start == -1 ? n - 1 : start, stop = stop == -1 ? n - 1 : stop;
	if (start < 0 || start > stop || stop >= n) {
		set_err(s, ERR_BOUNDS);
		return 0;
	}
	return add_obj(&copy(s, start, stop)->o);
}

static void bounds(Shape *s, double *b)
{
	int first = 1;
	memset(b, 0, 8 * sizeof *b);
	for (int i = 0; i < s->nparts; i++)
		for (int j = 0; j < s->parts[i].count; j++) {
			double *v = &s->parts[i].nodes[j].x;
			for (int k = 0; k < 4; k++) {
				if (first || v[k] < b[2 * k])
					b[2 * k] = v[k];
				if (first || v[k] > b[2 * k + 1])
					b[2 * k + 1] = v[k];
			}
			first = 0;
		}
}

void Shape_GetBoundingBox(int h, double *xmin, double *xmax, double *ymin, double *ymax, double *zmin, double *zmax, double *mmin, double *mmax)
{
	SHAPE_OF(h, )
	double b[8];
	bounds(s, b);
	*xmin = b[0], *xmax = b[1], *ymin = b[2], *ymax = b[3], *zmin = b[4], *zmax = b[5], *mmin = b[6], *mmax = b[7];
}

/* Every part closed with three corners or more, no edges crossing, outer rings clockwise (positive)
   and holes, inside an odd number of other parts, counter-clockwise. */
int Shape_IsCleanPolygon(int h)
{
	SHAPE_OF(h, 0)
	if (s->nparts == 0)
		return 0;
	for (int i = 0; i < s->nparts; i++) {
		Part *p = &s->parts[i];
		if (p->count < 4 || ring_count(p) == p->count)
			return 0;
		int depth = 0;
		for (int j = 0; j < s->nparts; j++) {
			if (parts_cross(p, &s->parts[j]))
				return 0;
			if (j != i && inside_part(&s->parts[j], p->nodes[0].x, p->nodes[0].y))
				depth++;
		}
		if ((part_area(p) >= 0) == (depth % 2 == 1))
			return 0;
	}
	return 1;
}

int Shape_GetPixelShape(int h) { SHAPE_OF(h, 0) return s->pixel; }
void Shape_SetPixelShape(int h, int v) { SHAPE_OF(h, ) s->pixel = v; s->modified++; }
void Shape_SetDatumGridTemplate(int h, int pos) { SHAPE_OF(h, ) hold(pos, &s->tmpl); s->modified++; }
int Shape_GetDatumGridTemplate(int h) { SHAPE_OF(h, 0) return s->tmpl; }
int Shape_GetPartCount(int h) { SHAPE_OF(h, 0) return s->nparts; }
int Shape_GetNodeCount(int h) { SHAPE_OF(h, 0) Part *p = cur_part(s); return p ? p->count : 0; }

int Shape_GetTotalNodeCount(int h)
{
	SHAPE_OF(h, 0)
	int n = 0;
	for (int i = 0; i < s->nparts; i++)
		n += s->parts[i].count;
	return n;
}

int Shape_GetModifiedCount(int h) { SHAPE_OF(h, 0) return s->modified; }
int Shape_GetPartIndex(int h) { SHAPE_OF(h, 0) return s->part; }
int Shape_GetNodeIndex(int h) { SHAPE_OF(h, 0) return s->node; }
int Shape_GetShapeID(int h) { SHAPE_OF(h, 0) return s->id; }
void Shape_SetShapeID(int h, int v) { SHAPE_OF(h, ) s->id = v; }
int Shape_GetNodeID(int h) { SHAPE_OF(h, 0) Node *n = cur_node(s); return n ? n->id : 0; }

/* Index -1 stands for the last part or node. */
void Shape_SetPartIndex(int h, int v)
{
	SHAPE_OF(h, )
	v = v == -1 ? s->nparts - 1 : v;
	if (v < 0 || v >= s->nparts)
		set_err(s, ERR_BOUNDS);
	else
		s->part = v, s->node = 0;
}

void Shape_SetNodeIndex(int h, int v)
{
	SHAPE_OF(h, )
	Part *p = cur_part(s);
	int n = p ? p->count : 0;
	v = v == -1 ? n - 1 : v;
	if (v < 0 || v >= n)
		set_err(s, ERR_BOUNDS);
	else
		s->node = v;
}

static void get_value(int h, int k, double *v)
{
	SHAPE_OF(h, )
	Node *n = cur_node(s);
	if (n)
		*v = (&n->x)[k];
}

static void set_value(int h, int k, double *v)
{
	SHAPE_OF(h, )
	Node *n = cur_node(s);
	if (n) {
		(&n->x)[k] = *v;
		s->modified++;
	}
}

void Shape_GetX(int h, double *v) { get_value(h, 0, v); }
void Shape_SetX(int h, double *v) { set_value(h, 0, v); }
void Shape_GetY(int h, double *v) { get_value(h, 1, v); }
void Shape_SetY(int h, double *v) { set_value(h, 1, v); }
void Shape_GetZ(int h, double *v) { get_value(h, 2, v); }
void Shape_SetZ(int h, double *v) { set_value(h, 2, v); }
void Shape_GetM(int h, double *v) { get_value(h, 3, v); }
void Shape_SetM(int h, double *v) { set_value(h, 3, v); }

int Shape_GetFixedSize(int h) { SHAPE_OF(h, 0) return s->fixed; }
void Shape_SetFixedSize(int h, int v) { SHAPE_OF(h, ) s->fixed = v; }
int Shape_GetCompactSize(int h) { SHAPE_OF(h, 0) return s->compact; }
void Shape_SetCompactSize(int h, int v) { SHAPE_OF(h, ) s->compact = v; }

/* Parts are made up to the count; a part's node array is sized for the count. */
void Shape_FixedPartCount(int h, int count)
{
	SHAPE_OF(h, )
	while (s->nparts < count)
		insert_part(s, -1);
}

void Shape_FixedNodeCount(int h, int part, int count)
{
	SHAPE_OF(h, )
	if (part < 0 || part >= s->nparts)
		set_err(s, ERR_BOUNDS);
	else
		reserve(&s->parts[part], count);
}

/* ---- shapefiles: the main file, 100-byte header then records ---------------------------- */

#define FILE_OF(h, ret) ShapeFile *f = get(h, SHAPEFILE, 1); if (!f) return ret;
enum { FILE_READ = 1, FILE_WRITE = 2, FILE_APPEND = 3 };

static uint32_t be32(const unsigned char *p) { return (uint32_t)p[0] << 24 | p[1] << 16 | p[2] << 8 | p[3]; }
static void put_be32(unsigned char *p, uint32_t v) { p[0] = v >> 24, p[1] = v >> 16, p[2] = v >> 8, p[3] = v; }

typedef struct { unsigned char *b; size_t n, cap; } Buf;

static void put(Buf *b, const void *v, size_t n)
{
	if (b->n + n > b->cap) {
		b->cap = (b->n + n) * 2;
		b->b = realloc(b->b, b->cap);
	}
	memcpy(b->b + b->n, v, n);
	b->n += n;
}

static void put_int(Buf *b, int32_t v) { put(b, &v, 4); }
static void put_double(Buf *b, double v) { put(b, &v, 8); }

int ShapeFile_New(void)
{
	ShapeFile *f = calloc(1, sizeof *f);
	f->o.kind = SHAPEFILE;
	return add_obj(&f->o);
}

int ShapeFile_GetErrHandle(int h) { return h; }

static void close_file(ShapeFile *f)
{
	if (!f->f)
		return;
	if (f->mode != FILE_READ) {
		unsigned char head[100] = { 0 };
		fseek(f->f, 0, SEEK_END);
		put_be32(head, 9994);
		put_be32(head + 24, ftell(f->f) / 2);
		int32_t v[2] = { 1000, f->type };
		memcpy(head + 28, v, 8);
		double box[8] = { f->box[0], f->box[2], f->box[1], f->box[3], f->box[4], f->box[5], f->box[6], f->box[7] };
		memcpy(head + 36, box, 64);
		fseek(f->f, 0, SEEK_SET);
		fwrite(head, 1, 100, f->f);
	}
	fclose(f->f);
	f->f = 0;
	free(f->offsets);
	f->offsets = 0;
	f->mode = f->count = f->cursor = f->selected = f->boxed = 0;
	memset(f->box, 0, sizeof f->box);
}

/* Reads the header and the offset of every record. */
static int read_index(ShapeFile *f)
{
	unsigned char head[100], rec[8];
	if (fread(head, 1, 100, f->f) != 100 || be32(head) != 9994)
		return 0;
	long end = (long)be32(head + 24) * 2, at = 100;
	double box[8];
	memcpy(&f->type, head + 32, 4);
	memcpy(box, head + 36, 64);
	f->box[0] = box[0], f->box[1] = box[2], f->box[2] = box[1], f->box[3] = box[3];
	memcpy(f->box + 4, box + 4, 32);
	while (at + 8 <= end && fseek(f->f, at, SEEK_SET) == 0 && fread(rec, 1, 8, f->f) == 8) {
		f->offsets = realloc(f->offsets, (f->count + 1) * sizeof *f->offsets);
		f->offsets[f->count++] = at;
		at += 8 + (long)be32(rec + 4) * 2;
	}
	f->boxed = f->count > 0;
	return 1;
}

void ShapeFile_Open(int h, const uint16_t *name, int mode)
{
	FILE_OF(h, )
	char path[4096];
	size_t n = 0;
	close_file(f);
	for (; name && *name && n + 4 < sizeof path; name++) {
		uint32_t c = *name;
		if (c >= 0xD800 && c < 0xDC00 && name[1] >= 0xDC00 && name[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++name - 0xDC00);
		if (c < 0x80)
			path[n++] = c;
		else if (c < 0x800)
			path[n++] = 0xC0 | c >> 6, path[n++] = 0x80 | (c & 63);
		else if (c < 0x10000)
			path[n++] = 0xE0 | c >> 12, path[n++] = 0x80 | (c >> 6 & 63), path[n++] = 0x80 | (c & 63);
		else
			path[n++] = 0xF0 | c >> 18, path[n++] = 0x80 | (c >> 12 & 63), path[n++] = 0x80 | (c >> 6 & 63), path[n++] = 0x80 | (c & 63);
	}
	path[n] = 0;
	if (!name || mode < FILE_READ || mode > FILE_APPEND) {
		set_err(f, ERR_ARG);
		return;
	}
	f->f = fopen(path, mode == FILE_READ ? "rb" : mode == FILE_APPEND ? "r+b" : "w+b");
	if (!f->f && mode == FILE_APPEND)
		f->f = fopen(path, "w+b"), mode = FILE_WRITE;
	if (!f->f) {
		set_err(f, ERR_FILE);
		return;
	}
	f->mode = mode;
	if (mode == FILE_WRITE) {
		unsigned char head[100] = { 0 };
		fwrite(head, 1, 100, f->f);
	} else if (!read_index(f)) {
		close_file(f);
		set_err(f, ERR_FILE);
	}
}

void ShapeFile_Close(int h) { FILE_OF(h, ) close_file(f); }

void ShapeFile_Delete(int h)
{
	ShapeFile *f = take(h, SHAPEFILE);
	if (f) {
		close_file(f);
		hold(0, &f->tmpl);
		free(f);
	}
}

void ShapeFile_Seek(int h, int offset)
{
	FILE_OF(h, )
	if (!f->f)
		set_err(f, ERR_FILE);
	else if (offset < 0 || offset > f->count)
		set_err(f, ERR_BOUNDS);
	else if (f->mode == FILE_READ)
		f->cursor = offset;
}

/* Writes the points of a shape for the file's type; a missing or empty shape is a null record. */
void ShapeFile_Write(int h, int shape)
{
	FILE_OF(h, )
	Shape *s = shape ? get(shape, SHAPE, 0) : 0;
	int base = f->type % 10, z = f->type / 10 == 1, m = f->type / 10 == 2 || z, total = 0;
	if (!f->f || f->mode == FILE_READ) {
		set_err(f, ERR_FILE);
		return;
	}
	if ((shape && !s) || (base != 1 && base != 3 && base != 5 && base != 8) || f->type > 28) {
		set_err(f, ERR_ARG);
		return;
	}
	for (int i = 0; s && i < s->nparts; i++)
		total += s->parts[i].count;
	Buf b = { 0 };
	double box[8];
	put_int(&b, total ? f->type : 0);
	if (total && base == 1) {
		int i = 0;
		while (!s->parts[i].count)
			i++;
		Node *n = s->parts[i].nodes;
		double v[8] = { n->x, n->x, n->y, n->y, n->z, n->z, n->m, n->m };
		memcpy(box, v, sizeof box);
		put_double(&b, n->x), put_double(&b, n->y);
		if (z)
			put_double(&b, n->z);
		if (m)
			put_double(&b, n->m);
	} else if (total) {
		int parts = 0;
		bounds(s, box);
		double xy[4] = { box[0], box[2], box[1], box[3] };
		put(&b, xy, 32);
		for (int i = 0; i < s->nparts; i++)
			parts += s->parts[i].count > 0;
		if (base != 8)
			put_int(&b, parts);
		put_int(&b, total);
		for (int i = 0, at = 0; base != 8 && i < s->nparts; at += s->parts[i++].count)
			if (s->parts[i].count)
				put_int(&b, at);
		for (int k = 1; k < 4; k++) {
			if ((k == 2 && !z) || (k == 3 && !m))
				continue;
			if (k > 1)
				put(&b, box + 2 * k, 16);
			for (int i = 0; i < s->nparts; i++)
				for (int j = 0; j < s->parts[i].count; j++)
					put(&b, &s->parts[i].nodes[j].x + (k > 1 ? k : 0), k > 1 ? 8 : 16);
		}
	}
	if (!z)
		box[4] = box[5] = 0;
	if (!m)
		box[6] = box[7] = 0;
	for (int k = 0; total && k < 8; k++)
		if (!f->boxed || (k % 2 ? box[k] > f->box[k] : box[k] < f->box[k]))
			f->box[k] = box[k];
	f->boxed |= total > 0;
	unsigned char rec[8];
	put_be32(rec, f->count + 1);
	put_be32(rec + 4, b.n / 2);
	fseek(f->f, 0, SEEK_END);
	f->offsets = realloc(f->offsets, (f->count + 1) * sizeof *f->offsets);
	f->offsets[f->count++] = ftell(f->f);
	if (fwrite(rec, 1, 8, f->f) != 8 || fwrite(b.b, 1, b.n, f->f) != b.n)
		set_err(f, ERR_FILE);
	free(b.b);
}

static double get_double(const unsigned char *p) { double v; memcpy(&v, p, 8); return v; }
static int32_t get_int(const unsigned char *p) { int32_t v; memcpy(&v, p, 4); return v; }

/* A record's content as a new shape: its parts, X/Y, then Z and M where the type has them. */
static Shape *parse(const unsigned char *c, size_t len, int number)
{
	Shape *s = new_shape();
	int type = len >= 4 ? get_int(c) : 0, base = type % 10, z = type / 10 == 1, m = type / 10 == 2 || z;
	s->id = number;
	if (type == 0 || (base != 1 && base != 3 && base != 5 && base != 8))
		return s;
	if (base == 1) {
		if (len >= 20)
			add_node(s, -1, get_double(c + 4), get_double(c + 12), z && len >= 28 ? get_double(c + 20) : 0,
				m && len >= 28 + 8 * z ? get_double(c + 20 + 8 * z) : 0);
		s->node = 0, s->modified = 0;
		return s;
	}
	int parts = base == 8 ? 1 : get_int(c + 36), points = get_int(c + (base == 8 ? 36 : 40));
	const unsigned char *idx = c + 44, *xy = c + (base == 8 ? 40 : 44 + 4 * parts);
	const unsigned char *zs = xy + 16 * points + 16, *ms = zs + (z ? 8 * points + 16 : 0);
	if (xy + 16 * points > c + len)
		return s;
	clear_parts(s);
	for (int p = 0; p < parts; p++) {
		int from = base == 8 ? 0 : get_int(idx + 4 * p), to = p + 1 < parts ? get_int(idx + 4 * p + 4) : points;
		insert_part(s, -1);
		for (int i = from; i < to && i < points; i++)
			add_node(s, -1, get_double(xy + 16 * i), get_double(xy + 16 * i + 8),
				z && zs + 8 * points <= c + len ? get_double(zs + 8 * i) : 0,
				m && ms + 8 * points <= c + len ? get_double(ms + 8 * i) : 0);
	}
	s->part = s->node = s->modified = 0;
	return s;
}

/* The next record, skipping those outside the selected box; 0 after the last. */
int ShapeFile_Read(int h)
{
	FILE_OF(h, 0)
	if (!f->f || f->mode != FILE_READ) {
		set_err(f, ERR_FILE);
		return 0;
	}
	while (f->cursor < f->count) {
		unsigned char rec[8];
		fseek(f->f, f->offsets[f->cursor++], SEEK_SET);
		if (fread(rec, 1, 8, f->f) != 8) {
			set_err(f, ERR_FILE);
			return 0;
		}
		size_t len = be32(rec + 4) * 2;
		unsigned char *c = malloc(len + 4);
		if (fread(c, 1, len, f->f) != len) {
			free(c);
			set_err(f, ERR_FILE);
			return 0;
		}
		Shape *s = parse(c, len, be32(rec));
		free(c);
		double b[8];
		bounds(s, b);
		if (f->selected && (s->nparts == 0 || s->parts[0].count == 0 || b[0] > f->sel[1] || b[1] < f->sel[0] || b[2] > f->sel[3] || b[3] < f->sel[2])) {
			free_shape(s);
			continue;
		}
		hold(f->tmpl, &s->tmpl);
		return add_obj(&s->o);
	}
	return 0;
}

void ShapeFile_GetBoundingBox(int h, double *xmin, double *xmax, double *ymin, double *ymax, double *zmin, double *zmax, double *mmin, double *mmax)
{
	FILE_OF(h, )
	double *b = f->box;
	*xmin = b[0], *xmax = b[1], *ymin = b[2], *ymax = b[3], *zmin = b[4], *zmax = b[5], *mmin = b[6], *mmax = b[7];
}

/* Later reads give only the shapes whose boxes meet this one, from the first record on. */
void ShapeFile_SelectByBoundingBox(int h, double xmin, double xmax, double ymin, double ymax)
{
	FILE_OF(h, )
	f->selected = 1;
	f->sel[0] = xmin, f->sel[1] = xmax, f->sel[2] = ymin, f->sel[3] = ymax;
	if (f->mode == FILE_READ)
		f->cursor = 0;
}

void ShapeFile_SelectByBoundingBox2(int h, int pos1, int pos2)
{
	FILE_OF(h, )
	double x1, y1, x2, y2;
	if (read_position(f, pos1, f->tmpl, &x1, &y1) && read_position(f, pos2, f->tmpl, &x2, &y2))
		ShapeFile_SelectByBoundingBox(h, fmin(x1, x2), fmax(x1, x2), fmin(y1, y2), fmax(y1, y2));
}

int ShapeFile_GetShapeFileType(int h) { FILE_OF(h, 0) return f->type; }
void ShapeFile_SetShapeFileType(int h, int type) { FILE_OF(h, ) f->type = type; }
int ShapeFile_GetReadOnly(int h) { FILE_OF(h, 0) return f->readonly; }
void ShapeFile_SetReadOnly(int h, int v) { FILE_OF(h, ) f->readonly = v; }
int ShapeFile_GetShapeCount(int h) { FILE_OF(h, 0) return f->count; }
void ShapeFile_SetDatumGridTemplate(int h, int pos) { FILE_OF(h, ) hold(pos, &f->tmpl); }
int ShapeFile_GetDatumGridTemplate(int h) { FILE_OF(h, 0) return f->tmpl; }
void ShapeFile_SetResolution(int h, double v) { FILE_OF(h, ) f->resolution = v; }
double ShapeFile_GetResolution(int h) { FILE_OF(h, 0) return f->resolution; }
int ShapeFile_GetCompact(int h) { FILE_OF(h, 0) return f->compact; }
void ShapeFile_SetCompact(int h, int v) { FILE_OF(h, ) f->compact = v; }

int ShapeFile_GetSize(int h)
{
	FILE_OF(h, 0)
	if (!f->f) {
		set_err(f, ERR_FILE);
		return 0;
	}
	fseek(f->f, 0, SEEK_END);
	return ftell(f->f);
}
