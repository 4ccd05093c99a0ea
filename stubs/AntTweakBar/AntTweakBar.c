/* Stand-in for the native AntTweakBar library: keeps bars and their variables, fails with a
   message as AntTweakBar does, applies keyincr/keydecr/key shortcuts, and draws by printing. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define say(...) (printf(__VA_ARGS__), fflush(stdout))

typedef struct Var { char name[64], label[64], def[256]; int type; void *ptr; struct Var *next; } Var;
typedef struct Bar { char label[64]; int color[3], alpha, dark, visible; Var *vars; struct Bar *next; } Bar;

static int inited, width, height;
static Bar *bars;
static const char *error = "";

static int fail(const char *message) { error = message; return 0; }

static Bar *findBar(void *bar)
{
	Bar *b = bars;
	while (b && b != bar) b = b->next;
	if (!b) fail(inited ? "unknown bar" : "AntTweakBar is not initialized");
	return b;
}

static Var **findVar(Bar *b, const char *name)
{
	Var **v = &b->vars;
	while (*v && (!name || strcmp((*v)->name, name))) v = &(*v)->next;
	if (!*v) fail("unknown variable");
	return v;
}

/* Walks a definition's name=value tokens (value may be quoted with '): -1 if a token is
   malformed, else 1 with its value in out when key is among them, else 0. */
static int token(const char *d, const char *key, char *out)
{
	char n[64], v[256];
	int found = 0, k;
	while (d && *d) {
		if (*d == ' ') { d++; continue; }
		for (k = 0; *d && *d != '=' && *d != ' ' && k < 63; ) n[k++] = *d++;
		n[k] = 0;
		if (*d++ != '=' || !k) return -1;
		k = 0;
		if (*d == '\'') {
			for (d++; *d && *d != '\'' && k < 255; ) v[k++] = *d++;
			if (*d++ != '\'') return -1;
		} else
			while (*d && *d != ' ' && k < 255) v[k++] = *d++;
		v[k] = 0;
		if (!strcmp(n, key)) { strcpy(out, v); found = 1; }
	}
	return found;
}

int TwInit(int graphAPI, void *device)
{
	if (!device) return fail("NULL device");
	inited = 1;
	return 1;
}

int TwDeleteBar(void *bar)
{
	Bar **p = &bars, *b = findBar(bar);
	if (!b) return 0;
	while (*p != b) p = &(*p)->next;
	*p = b->next;
	while (b->vars) { Var *v = b->vars; b->vars = v->next; free(v); }
	free(b);
	return 1;
}

int TwTerminate(void)
{
	if (!inited) return fail("AntTweakBar is not initialized");
	while (bars) TwDeleteBar(bars);
	inited = 0;
	return 1;
}

int TwWindowSize(int w, int h)
{
	if (!inited) return fail("AntTweakBar is not initialized");
	width = w;
	height = h;
	return 1;
}

void *TwNewBar(const char *name)
{
	if (!inited) { fail("AntTweakBar is not initialized"); return NULL; }
	Bar *b = calloc(1, sizeof(Bar));
	snprintf(b->label, sizeof b->label, "%s", name);
	b->color[0] = 17; b->color[1] = 109; b->color[2] = 143; b->alpha = 64; b->visible = 1;
	b->next = bars;
	bars = b;
	return b;
}

static int addVar(void *bar, const char *name, int type, void *ptr, const char *def)
{
	char value[256];
	Bar *b = findBar(bar);
	if (!b) return 0;
	if (name && *findVar(b, name)) return fail("a variable of this name already exists");
	if (token(def, "", value) < 0) return fail("bad definition: a token is not name=value");
	Var *v = calloc(1, sizeof(Var)), **last = findVar(b, NULL);
	snprintf(v->name, sizeof v->name, "%s", name ? name : "");
	snprintf(v->label, sizeof v->label, "%s", v->name);
	snprintf(v->def, sizeof v->def, "%s", def ? def : "");
	v->type = type;
	v->ptr = ptr;
	*last = v;
	return 1;
}

int TwAddVarRW(void *bar, const char *name, int type, void *var, const char *def) { return addVar(bar, name, type, var, def); }

int TwAddSeparator(void *bar, const char *name, const char *def) { return addVar(bar, name, 0, NULL, def); }

int TwRemoveVar(void *bar, const char *name)
{
	Bar *b = findBar(bar);
	Var **p = b ? findVar(b, name) : NULL, *v;
	if (!p || !*p) return 0;
	v = *p;
	*p = v->next;
	free(v);
	return 1;
}

const char *TwGetLastError(void) { return error; }

int TwSetParam(void *bar, const char *varName, const char *param, int valueType, unsigned count, const void *values)
{
	const int *i = values;
	const char *s = values;
	Bar *b = findBar(bar);
	if (!b) return 0;
	if (varName) {
		Var *v = *findVar(b, varName);
		if (!v) return 0;
		if (strcmp(param, "label")) return fail("unknown parameter");
		snprintf(v->label, sizeof v->label, "%s", s);
	} else if (!strcmp(param, "label"))
		snprintf(b->label, sizeof b->label, "%s", s);
	else if (!strcmp(param, "color"))
		memcpy(b->color, i, sizeof b->color);
	else if (!strcmp(param, "alpha"))
		b->alpha = *i;
	else if (!strcmp(param, "visible"))
		b->visible = *i;
	else if (!strcmp(param, "text") && (!strcasecmp(s, "dark") || !strcasecmp(s, "light")))
		b->dark = !strcasecmp(s, "dark");
	else
		return fail("unknown parameter");
	return 1;
}

int TwDraw(void)
{
	if (!inited) return fail("AntTweakBar is not initialized");
	say("TwDraw %dx%d\n", width, height);
	for (Bar *b = bars; b; b = b->next) {
		if (!b->visible) continue;
		say("bar '%s' color %d %d %d alpha %d text %s\n", b->label, b->color[0], b->color[1], b->color[2], b->alpha, b->dark ? "dark" : "light");
		for (Var *v = b->vars; v; v = v->next) {
			int *n = v->ptr;
			float *f = v->ptr;
			double *d = v->ptr;
			switch (v->type) {
			case 0: say("  --------\n"); break;
			case 1: say("  %s = %d\n", v->label, *(char *)v->ptr); break;
			case 10: say("  %s = %d\n", v->label, *n); break;
			case 13: say("  %s = %g\n", v->label, *d); break;
			case 16: say("  %s = %g %g %g %g\n", v->label, f[0], f[1], f[2], f[3]); break;
			case 20: say("  %s = %g %g %g %g\n", v->label, d[0], d[1], d[2], d[3]); break;
			case 22: say("  %s = %g %g %g\n", v->label, d[0], d[1], d[2]); break;
			default: say("  %s = %s\n", v->label, (char *)v->ptr);
			}
		}
	}
	return 1;
}

int TwMouseMotion(int x, int y) { say("TwMouseMotion %d %d\n", x, y); return 1; }

int TwMouseButton(int action, int button) { say("TwMouseButton %s %d\n", action ? "pressed" : "released", button); return 1; }

/* Steps an Integer or Double by the definition's step (default 1) within its min and max. */
static void step(Var *v, int direction)
{
	char value[256];
	double x = v->type == 10 ? *(int *)v->ptr : *(double *)v->ptr;
	x += direction * (token(v->def, "step", value) == 1 ? atof(value) : 1);
	if (token(v->def, "min", value) == 1 && x < atof(value)) x = atof(value);
	if (token(v->def, "max", value) == 1 && x > atof(value)) x = atof(value);
	if (v->type == 10) *(int *)v->ptr = (int)x; else *(double *)v->ptr = x;
}

int TwKeyPressed(int key, int modifiers)
{
	char c[256];
	say("TwKeyPressed %d %d\n", key, modifiers);
	for (Bar *b = bars; b; b = b->next)
		for (Var *v = b->vars; v; v = v->next) {
			if (v->type == 10 || v->type == 13) {
				if (token(v->def, "keyincr", c) == 1 && c[0] == key && !c[1]) step(v, 1);
				if (token(v->def, "keydecr", c) == 1 && c[0] == key && !c[1]) step(v, -1);
			}
			if (v->type == 1 && token(v->def, "key", c) == 1 && c[0] == key && !c[1]) *(char *)v->ptr = !*(char *)v->ptr;
		}
	return 1;
}
