/* Stand-in for MeshProcessInterfaceCPP.dll, the native mesh engine and its view, with the reader of the
   drawing file that GeoSigmaDrawLib.DrawerData opens. The view is a renderer stand-in: it keeps its state and
   draws nothing. Built by gcc into libMeshProcessInterfaceCPP.so; expressions go to muParser's C API.
   Mono marshals every C# bool as a 4-byte int, so each bool is an int here. */
#include <ctype.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <muParserDLL.h>

typedef struct { double X, Y, Z; } PointData;
typedef struct { long long Position; double Area, Volume; } LineVolume;

/* A drawing: its grid and its objects, each at its 1-based place; a point's xy holds x, y, z. */
typedef struct { char *layer; int curve, n, removed; double *xy; } Object;
typedef struct { int nx, ny; double x0, y0, dx, dy, *z; Object *obj; int nobj; } Drawing;

/* The mesh, copied from a drawing; node k = j * nx + i, rows from y0 upward. */
static struct { int nx, ny; double x0, y0, dx, dy, *z; } m;
static Drawing *drawing;
static char *faultLayer;

static void *window;
static int background[3], wellColor[3], flags[10], circle, polygonOn, decimalNumber = 2, faultControl;
static int markStep, faciesType, progress, stopWells, nPolygon, nWells, nColors;
static char *imagePath;
static double viewLeft, viewTop, viewScale = 1, mouseX, mouseY, circleX, circleY, circleR, wellTxtSize;
static double isopStep, minIsop, maxIsop, zMinP, zMaxP, sampleX, sampleY;
static double *polygon, *snapshot, *dragBase;
static PointData *wells;
static struct { double z; int r, g, b; } *colors;
static int *faciesList;
static void (*mouseMove)(double x, double y);

typedef struct { double **z; int n; } Stack;
static Stack undoStack, redoStack;

static int N(void) { return m.nx * m.ny; }
static double NX(int k) { return m.x0 + (k % m.nx) * m.dx; }
static double NY(int k) { return m.y0 + (k / m.nx) * m.dy; }
static double worldX(int ipx) { return viewLeft + ipx / viewScale; }
static double worldY(int ipy) { return viewTop - ipy / viewScale; }

static double *copyZ(void)
{
    double *c = malloc(N() * sizeof(double) + 1);
    memcpy(c, m.z, N() * sizeof(double));
    return c;
}

static void push(Stack *s, double *z)
{
    s->z = realloc(s->z, (s->n + 1) * sizeof(double *));
    s->z[s->n++] = z;
}

static void clearStack(Stack *s)
{
    while (s->n > 0)
        free(s->z[--s->n]);
}

static void clearHistory(void)
{
    clearStack(&undoStack);
    clearStack(&redoStack);
    free(snapshot);
    free(dragBase);
    snapshot = dragBase = NULL;
}

/* The value at (x, y), bilinear between the nodes and held at the edges. */
static double bilinear(const double *g, double x, double y)
{
    if (!g)
        return 0;
    double fx = fmin(fmax((x - m.x0) / m.dx, 0), m.nx - 1), fy = fmin(fmax((y - m.y0) / m.dy, 0), m.ny - 1);
    int i = (int)fx < m.nx - 1 ? (int)fx : (m.nx > 1 ? m.nx - 2 : 0);
    int j = (int)fy < m.ny - 1 ? (int)fy : (m.ny > 1 ? m.ny - 2 : 0);
    int i1 = m.nx > 1 ? i + 1 : i, j1 = m.ny > 1 ? j + 1 : j;
    double tx = fx - i, ty = fy - j;
    return (g[j * m.nx + i] * (1 - tx) + g[j * m.nx + i1] * tx) * (1 - ty)
        + (g[j1 * m.nx + i] * (1 - tx) + g[j1 * m.nx + i1] * tx) * ty;
}

static double mean4(const double *g, int k)
{
    int i = k % m.nx, j = k / m.nx, n = 0;
    double sum = 0;
    if (i > 0) { sum += g[k - 1]; n++; }
    if (i + 1 < m.nx) { sum += g[k + 1]; n++; }
    if (j > 0) { sum += g[k - m.nx]; n++; }
    if (j + 1 < m.ny) { sum += g[k + m.nx]; n++; }
    return n ? sum / n : g[k];
}

/* The most common value of the node's 3 x 3 block. */
static double majority(const double *g, int k)
{
    double v[9], best = g[k];
    int n = 0, bestCount = 0;
    for (int j = k / m.nx - 1; j <= k / m.nx + 1; j++)
        for (int i = k % m.nx - 1; i <= k % m.nx + 1; i++)
            if (i >= 0 && j >= 0 && i < m.nx && j < m.ny)
                v[n++] = g[j * m.nx + i];
    for (int a = 0; a < n; a++)
    {
        int count = 0;
        for (int b = 0; b < n; b++)
            count += v[a] == v[b];
        if (count > bestCount)
        {
            bestCount = count;
            best = v[a];
        }
    }
    return best;
}

static int nearWell(double x, double y, double wellrad)
{
    for (int w = 0; wellrad > 0 && w < nWells; w++)
        if (hypot(x - wells[w].X, y - wells[w].Y) < wellrad)
            return 1;
    return 0;
}

/* w = 1 - d / r for the nodes within r units of (cx, cy) and not within wellrad units of a well, else 0. */
static double *weights(double cx, double cy, double r, double wellrad)
{
    double *w = calloc(N() + 1, sizeof(double));
    for (int k = 0; k < N(); k++)
    {
        double d = hypot(NX(k) - cx, NY(k) - cy);
        if (d < r && !nearWell(NX(k), NY(k), wellrad))
            w[k] = 1 - d / r;
    }
    return w;
}

static int inside(const double *xy, int n, double x, double y)
{
    int in = 0;
    for (int a = 0, b = n - 1; a < n; b = a++)
        if ((xy[2 * a + 1] > y) != (xy[2 * b + 1] > y)
            && x < xy[2 * b] + (y - xy[2 * b + 1]) * (xy[2 * a] - xy[2 * b]) / (xy[2 * a + 1] - xy[2 * b + 1]))
            in = !in;
    return in;
}

/* 1 for the nodes inside the polygon (state true) or outside it (state false); NULL under 3 vertices. */
static double *polygonMask(int state, double wellrad)
{
    if (nPolygon < 3)
        return NULL;
    double *w = calloc(N() + 1, sizeof(double));
    for (int k = 0; k < N(); k++)
        w[k] = inside(polygon, nPolygon, NX(k), NY(k)) == (state != 0) && !nearWell(NX(k), NY(k), wellrad);
    return w;
}

/* A layer and the layers below it (layer\...). */
static int inLayer(const char *objLayer, const char *layer)
{
    size_t n = layer ? strlen(layer) : 0;
    return layer && strncmp(objLayer, layer, n) == 0 && (objLayer[n] == 0 || objLayer[n] == '\\');
}

static int insideLayer(Drawing *d, const char *layer, double x, double y)
{
    for (int o = 0; d && o < d->nobj; o++)
        if (!d->obj[o].removed && d->obj[o].curve && inLayer(d->obj[o].layer, layer)
            && inside(d->obj[o].xy, d->obj[o].n, x, y))
            return 1;
    return 0;
}

static long long addObject(Drawing *d, const char *layer, int curve, int n, double *xy)
{
    d->obj = realloc(d->obj, (d->nobj + 1) * sizeof(Object));
    d->obj[d->nobj] = (Object){ strdup(layer ? layer : ""), curve, n, 0, xy };
    return ++d->nobj;
}

static void setMouse(double x, double y)
{
    if (x == mouseX && y == mouseY)
        return;
    mouseX = x;
    mouseY = y;
    if (mouseMove)
        mouseMove(x, y);
}

/* ---------------- the drawing file ---------------- */

/* The start of the next token, or NULL at the end of the file, or of the line when inLine. */
static char *next(char **p, int inLine)
{
    char *s = *p;
    while (*s && isspace((unsigned char)*s) && !(inLine && *s == '\n'))
        s++;
    *p = s;
    if (!*s || *s == '\n')
        return NULL;
    while (**p && !isspace((unsigned char)**p))
        (*p)++;
    return s;
}

static double number(char **p, int inLine)
{
    char *t = next(p, inLine);
    return t ? atof(t) : 0;
}

void *Drawer_OpenFile(const char *fileName)
{
    char path[4096];
    snprintf(path, sizeof path, "%s", fileName + (fileName[0] && fileName[1] == ':' ? 2 : 0));
    for (char *c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    FILE *f = fopen(path, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    char *text = calloc(size + 1, 1), *p = text, *t;
    fseek(f, 0, SEEK_SET);
    size = (long)fread(text, 1, size, f);
    fclose(f);

    Drawing *d = calloc(1, sizeof(Drawing));
    while ((t = next(&p, 0)))
    {
        size_t len = p - t;
        if (len == 4 && strncmp(t, "GRID", 4) == 0)
        {
            d->nx = (int)number(&p, 1);
            d->ny = (int)number(&p, 1);
            d->x0 = number(&p, 1);
            d->y0 = number(&p, 1);
            d->dx = number(&p, 1);
            d->dy = number(&p, 1);
            free(d->z);
            d->z = malloc(d->nx * d->ny * sizeof(double) + 1);
            for (int k = 0; k < d->nx * d->ny; k++)
                d->z[k] = number(&p, 0);
        }
        else if (len == 5 && (strncmp(t, "POINT", 5) == 0 || strncmp(t, "CURVE", 5) == 0))
        {
            int curve = t[0] == 'C', n = 0;
            char *name = next(&p, 1);
            if (!name)
                continue;
            char *layer = strndup(name, p - name);
            double *xy = malloc(3 * sizeof(double));
            while ((t = next(&p, 1)))
            {
                xy = realloc(xy, (n + 3) * sizeof(double));
                xy[n++] = atof(t);
            }
            addObject(d, layer, curve, curve ? n / 2 : 1, xy);
            free(layer);
        }
        while (next(&p, 1))
            ;
    }
    free(text);
    return d;
}

/* ---------------- the view ---------------- */

/* The mesh, its history and its fault layer. */
static void freeMesh(void)
{
    clearHistory();
    free(m.z);
    memset(&m, 0, sizeof m);
    free(faultLayer);
    faultLayer = NULL;
}

void Editor_FreeAll(void)
{
    freeMesh();
    free(polygon);
    free(wells);
    free(colors);
    free(faciesList);
    free(imagePath);
    imagePath = NULL;
    polygon = NULL;
    wells = NULL;
    colors = NULL;
    faciesList = NULL;
    drawing = NULL;
    mouseMove = NULL;
    nPolygon = nWells = nColors = polygonOn = circle = 0;
    viewLeft = viewTop = mouseX = mouseY = 0;
    viewScale = 1;
}

void Editor_InitView(void *hwnd, const char *imgPath)
{
    void (*callback)(double, double) = mouseMove;
    Editor_FreeAll();
    mouseMove = callback;
    window = hwnd;
    imagePath = imgPath ? strdup(imgPath) : NULL;
}

void Editor_InitViewWithColor(void *hwnd, int r, int g, int b)
{
    Editor_InitView(hwnd, NULL);
    background[0] = r;
    background[1] = g;
    background[2] = b;
}

void Editor_RenderView(void) {}
void Editor_UpdateObjectView(void) {}

void Editor_ZoomView(void)
{
    if (!m.z)
        return;
    double w = (m.nx - 1) * m.dx, h = (m.ny - 1) * m.dy;
    viewLeft = m.x0;
    viewTop = m.y0 + h;
    if (fmax(w, h) > 0)
        viewScale = 1000 / fmax(w, h);
}

void Editor_GetViewPos(double *px, double *py, double *scale)
{
    *px = viewLeft;
    *py = viewTop;
    *scale = viewScale;
}

void Editor_SetViewPos(double px, double py, double scale)
{
    viewLeft = px;
    viewTop = py;
    viewScale = scale;
}

void Editor_GetMousePos(double *px, double *py)
{
    *px = mouseX;
    *py = mouseY;
}

void Editor_SetMousePos(double px, double py)
{
    setMouse(px, py);
    if (polygonOn)
    {
        polygon = realloc(polygon, (nPolygon + 1) * 2 * sizeof(double));
        polygon[2 * nPolygon] = px;
        polygon[2 * nPolygon++ + 1] = py;
    }
}

void SetMouseMoveEvent(void (*callback)(double x, double y)) { mouseMove = callback; }

#define FLAG(name, i) void Editor_##name(int value) { flags[i] = value; }
FLAG(ShowMesh, 0)
FLAG(ShowIsopleth, 1)
FLAG(ShowMeshVertex, 2)
FLAG(ShowControlPoint, 3)
FLAG(ShowFault, 4)
FLAG(ShowBound, 5)
FLAG(ShowOtherLines, 6)
FLAG(EnablePickMeshZ, 7)
FLAG(EnableFillFault, 8)
FLAG(SetMouseWheelState, 9)

void Editor_SetWellColor(int r, int g, int b)
{
    wellColor[0] = r;
    wellColor[1] = g;
    wellColor[2] = b;
}

void Editor_SetWellTxtSize(float size) { wellTxtSize = size; }

void Editor_DrawCircle(int ipx, int ipy, float rad)
{
    circle = 1;
    circleX = worldX(ipx);
    circleY = worldY(ipy);
    circleR = rad / viewScale;
    setMouse(circleX, circleY);
}

void Editor_DrawCircleStampClone(int ipx, int ipy, float rad, int state)
{
    Editor_DrawCircle(ipx, ipy, rad);
}

void Editor_ClearCircle(void) { circle = 0; }

void Editor_EnableDrawPolygon(int enable)
{
    if (enable)
        nPolygon = 0;
    polygonOn = enable;
}

/* ---------------- the mesh, its properties and its history ---------------- */

double Editor_GetZMin(void)
{
    double v = N() ? m.z[0] : 0;
    for (int k = 0; k < N(); k++)
        v = fmin(v, m.z[k]);
    return v;
}

double Editor_GetZMax(void)
{
    double v = N() ? m.z[0] : 0;
    for (int k = 0; k < N(); k++)
        v = fmax(v, m.z[k]);
    return v;
}

int Editor_CreateMesh(Drawing *pXy, const char *contourLayer, const char *fault, const char *pointLayer,
    const char *otherLineLayer, int type)
{
    freeMesh();
    faultLayer = fault ? strdup(fault) : NULL;
    drawing = pXy;
    if (!pXy || !pXy->z || pXy->nx * pXy->ny == 0)
        return 0;
    m.nx = pXy->nx;
    m.ny = pXy->ny;
    m.x0 = pXy->x0;
    m.y0 = pXy->y0;
    m.dx = pXy->dx;
    m.dy = pXy->dy;
    m.z = pXy->z;
    m.z = copyZ();
    zMinP = Editor_GetZMin();
    zMaxP = Editor_GetZMax();
    isopStep = (zMaxP - zMinP) / 10;
    markStep = 5;
    minIsop = zMinP;
    maxIsop = zMaxP;
    return 1;
}

void Editor_SetProperty(double step, int mark, double minI, double maxI, double zMin, double zMax)
{
    isopStep = step;
    markStep = mark;
    minIsop = minI;
    maxIsop = maxI;
    zMinP = zMin;
    zMaxP = zMax;
}

void Editor_GetProperty(double *step, int *mark, double *minI, double *maxI, double *zMin, double *zMax)
{
    *step = isopStep;
    *mark = markStep;
    *minI = minIsop;
    *maxI = maxIsop;
    *zMin = zMinP;
    *zMax = zMaxP;
}

void Editor_SetDecimalNumber(int num) { decimalNumber = num; }
int Editor_GetDecimalNumber(void) { return decimalNumber; }
void Editor_SetFaultControlState(int state) { faultControl = state; }
int Editor_GetFaultControlState(void) { return faultControl; }

void Editor_StartCommand(void)
{
    free(snapshot);
    snapshot = m.z ? copyZ() : NULL;
}

void Editor_EndCommand(void)
{
    if (snapshot && memcmp(snapshot, m.z, N() * sizeof(double)) != 0)
    {
        push(&undoStack, snapshot);
        clearStack(&redoStack);
    }
    else
        free(snapshot);
    snapshot = NULL;
}

int Editor_CanUndo(void) { return undoStack.n > 0; }
int Editor_CanRedo(void) { return redoStack.n > 0; }

static void swapIn(Stack *from, Stack *to)
{
    if (from->n == 0)
        return;
    push(to, m.z);
    m.z = from->z[--from->n];
}

void Editor_Undo(void) { swapIn(&undoStack, &redoStack); }
void Editor_Redo(void) { swapIn(&redoStack, &undoStack); }

/* ---------------- grid tools ---------------- */

static void strech(int ipx, int ipy, float rad, float per, float wellrad, double sign)
{
    double *w = weights(worldX(ipx), worldY(ipy), rad / viewScale, wellrad / viewScale);
    for (int k = 0; k < N(); k++)
        m.z[k] += sign * per * w[k] * isopStep;
    free(w);
}

void Editor_StrechUp(int ipx, int ipy, float rad, float per, int type, float wellrad)
{
    strech(ipx, ipy, rad, per, wellrad, 1);
}

void Editor_StrechDown(int ipx, int ipy, float rad, float per, int type, float wellrad)
{
    strech(ipx, ipy, rad, per, wellrad, -1);
}

/* z += min(1, per * w) * (mean of the 4 neighbours - z) where w > 0. */
static void smoothWhere(double *w, float per)
{
    double *c = copyZ();
    for (int k = 0; w && k < N(); k++)
        if (w[k] > 0)
            m.z[k] += fmin(1, per * w[k]) * (mean4(c, k) - c[k]);
    free(c);
    free(w);
}

void Editor_Smooth(int ipx, int ipy, float rad, float per, int type, float wellrad)
{
    smoothWhere(weights(worldX(ipx), worldY(ipy), rad / viewScale, wellrad / viewScale), per);
}

void Editor_OptimizeMesh(int startx, int starty, int endx, int endy, float rad, float per)
{
    Editor_Smooth(endx, endy, rad, per, 0, 0);
}

/* The nodes around (ipx, ipy) take, blended by min(1, per * w) or min(1, per) * w, the value of g at p - offset. */
static void shift(const double *g, int ipx, int ipy, double ox, double oy, float rad, float per, float wellrad, int scaled)
{
    double *w = weights(worldX(ipx), worldY(ipy), rad / viewScale, wellrad / viewScale);
    for (int k = 0; k < N(); k++)
        if (w[k] > 0)
            m.z[k] = g[k] + (scaled ? fmin(1, per * w[k]) : fmin(1, per) * w[k]) * (bilinear(g, NX(k) - ox, NY(k) - oy) - g[k]);
    free(w);
}

void Editor_DragAway(int startx, int starty, int endx, int endy, float rad, float per, int type, float wellrad)
{
    double *c = copyZ();
    shift(c, endx, endy, (endx - startx) / viewScale, (starty - endy) / viewScale, rad, per, wellrad, 1);
    free(c);
}

void Editor_DragShapeChangeData(void)
{
    free(dragBase);
    dragBase = m.z ? copyZ() : NULL;
}

void Editor_DragShape(int ipx, int ipy, int isx, int isy, float rad, float per)
{
    if (!dragBase)
        return;
    memcpy(m.z, dragBase, N() * sizeof(double));
    shift(dragBase, isx, isy, (isx - ipx) / viewScale, (ipy - isy) / viewScale, rad, per, 0, 0);
}

void Editor_StampCloneSample(int ipx, int ipy, float rad)
{
    sampleX = worldX(ipx);
    sampleY = worldY(ipy);
}

void Editor_StampClone(int ipx, int ipy, float rad)
{
    double *c = copyZ();
    shift(c, ipx, ipy, worldX(ipx) - sampleX, worldY(ipy) - sampleY, rad, INFINITY, 0, 1);
    free(c);
}

static void polygonStrech(float per, int state, float wellRad, double sign)
{
    double *w = polygonMask(state, wellRad / viewScale);
    for (int k = 0; w && k < N(); k++)
        m.z[k] += sign * per * w[k] * isopStep;
    free(w);
}

void Editor_StretchUpPolygon(float per, int state, float wellRad) { polygonStrech(per, state, wellRad, 1); }
void Editor_PushDownPolygon(float per, int state, float wellRad) { polygonStrech(per, state, wellRad, -1); }

void Editor_SmoothPolygon(float per, int state, float wellRad)
{
    smoothWhere(polygonMask(state, wellRad / viewScale), per);
}

void Editor_OffsetFault(void)
{
    for (int k = 0; k < N(); k++)
        if (insideLayer(drawing, faultLayer, NX(k), NY(k)))
            m.z[k] -= isopStep;
}

/* ---------------- the whole grid ---------------- */

void Editor_FilterMesh(float throld)
{
    double *c = copyZ();
    for (int k = 0; k < N(); k++)
        if (fabs(c[k] - mean4(c, k)) > throld)
            m.z[k] = mean4(c, k);
    free(c);
}

/* passes of a weighted mean over the (2 gridNum + 1)^2 window; idw: 1 / d^2 of the other nodes, blended by coef */
static void windowMean(int passes, int gridNum, double sigma, int idw, double coef)
{
    for (int pass = 0; pass < passes; pass++)
    {
        double *c = copyZ();
        for (int k = 0; k < N(); k++)
        {
            double sum = 0, wsum = 0;
            for (int dj = -gridNum; dj <= gridNum; dj++)
                for (int di = -gridNum; di <= gridNum; di++)
                {
                    int i = k % m.nx + di, j = k / m.nx + dj, d2 = di * di + dj * dj;
                    if (i < 0 || j < 0 || i >= m.nx || j >= m.ny || (idw && d2 == 0))
                        continue;
                    double w = idw ? 1.0 / d2 : exp(-d2 / (2 * sigma * sigma));
                    sum += w * c[j * m.nx + i];
                    wsum += w;
                }
            if (wsum > 0)
                m.z[k] = idw ? (1 - coef) * c[k] + coef * sum / wsum : sum / wsum;
        }
        free(c);
    }
}

void Editor_FullSmoothIterativeGaussian(int type, double sigma, int iter, int gridNum)
{
    windowMean(iter, gridNum, sigma, 0, 0);
}

void Editor_FullSmoothIDWMesh(int type, double smoothCoefficient, int smoothTimes, int gridNum)
{
    windowMean(smoothTimes, gridNum, 0, 1, smoothCoefficient);
}

static double varX, varY, varZ;

/* A parser of expr in x, y and z, or NULL when muParser can't parse it. */
static muParserHandle_t parse(const char *expr)
{
    muParserHandle_t p = mupCreate(muBASETYPE_FLOAT);
    mupDefineVar(p, "x", &varX);
    mupDefineVar(p, "y", &varY);
    mupDefineVar(p, "z", &varZ);
    mupSetExpr(p, expr ? expr : "");
    mupEval(p);
    if (mupError(p))
    {
        mupRelease(p);
        return NULL;
    }
    return p;
}

int Editor_CompileExpressionZ(const char *expr)
{
    muParserHandle_t p = parse(expr);
    if (p)
        mupRelease(p);
    return p != NULL;
}

/* z = keep * z + expr at every node */
static int evaluate(const char *expr, double keep)
{
    muParserHandle_t p = parse(expr);
    if (!p)
        return 0;
    for (int k = 0; k < N(); k++)
    {
        varX = NX(k);
        varY = NY(k);
        varZ = m.z[k];
        m.z[k] = keep * m.z[k] + mupEval(p);
    }
    mupRelease(p);
    return 1;
}

int Editor_CalculateZByExpression(const char *expr) { return evaluate(expr, 0); }
int Editor_FittingCorrectionOperation(const char *expr) { return evaluate(expr, 1); }

/* ---------------- wells ---------------- */

int Editor_SetWellPointList(const PointData *points, int count)
{
    free(wells);
    wells = malloc((count + 1) * sizeof(PointData));
    memcpy(wells, points, count * sizeof(PointData));
    return nWells = count;
}

void Editor_WellAdaptiveAdjust(int correctionType, int gridNum, float rad, float range, float miu)
{
    for (int w = 0; w < nWells; w++)
    {
        double r = wells[w].Z - bilinear(m.z, wells[w].X, wells[w].Y);
        for (int k = 0; fabs(r) > range && k < N(); k++)
        {
            double d = hypot(NX(k) - wells[w].X, NY(k) - wells[w].Y);
            if (d < rad)
                m.z[k] += miu * r * (1 - d / rad);
        }
    }
}

int Editor_RectificationMeshWellCompute(double deltaz, int correctionType, int gridNum, int type, double factor)
{
    if (nWells == 0)
        return 0;
    progress = 0;
    for (int w = 0; w < nWells && !stopWells; w++)
    {
        double r = wells[w].Z - bilinear(m.z, wells[w].X, wells[w].Y);
        for (int k = 0; fabs(r) > deltaz && k < N(); k++)
        {
            double d = hypot((NX(k) - wells[w].X) / m.dx, (NY(k) - wells[w].Y) / m.dy);
            if (d < gridNum)
                m.z[k] += factor * r * (1 - d / gridNum);
        }
        progress = 100 * (w + 1) / nWells;
    }
    stopWells = 0;
    return 1;
}

void Editor_MeshWellThreadStop(void) { stopWells = 1; }
int Editor_GetWellRectificationProgress(void) { return progress; }

/* ---------------- the drawing's layers ---------------- */

int Editor_GetPointList(Drawing *pXy, const char *pointLayer, PointData *outArray, int count)
{
    int n = 0;
    for (int o = 0; pXy && o < pXy->nobj; o++)
    {
        Object *ob = &pXy->obj[o];
        if (ob->removed || ob->curve || !inLayer(ob->layer, pointLayer))
            continue;
        if (outArray && n < count)
            outArray[n] = (PointData){ ob->xy[0], ob->xy[1], bilinear(m.z, ob->xy[0], ob->xy[1]) };
        n++;
    }
    return n;
}

/* For each curve of the layer: its place, the area of the nodes inside it and their volume, of z > 0 only in
   mode 1 and z < 0 only in mode 2; for a contour, of the nodes above its level and outside the fault, over it. */
static int statis(Drawing *d, const char *layer, const char *fault, LineVolume *out, int count, int mode, int contour)
{
    int n = 0;
    double cell = m.dx * m.dy;
    for (int o = 0; d && o < d->nobj; o++)
    {
        Object *ob = &d->obj[o];
        if (ob->removed || !ob->curve || !inLayer(ob->layer, layer))
            continue;
        double level = contour ? bilinear(m.z, ob->xy[0], ob->xy[1]) : 0, area = 0, volume = 0;
        for (int k = 0; k < N(); k++)
        {
            if (!inside(ob->xy, ob->n, NX(k), NY(k))
                || (contour && (m.z[k] <= level || insideLayer(d, fault, NX(k), NY(k)))))
                continue;
            area += cell;
            if (contour || mode == 0 || (mode == 1 && m.z[k] > 0) || (mode == 2 && m.z[k] < 0))
                volume += (m.z[k] - level) * cell;
        }
        if (out && n < count)
            out[n] = (LineVolume){ o + 1, area, volume };
        n++;
    }
    return n;
}

int Editor_StatisVolumn(Drawing *pXy, const char *layer, LineVolume *outArray, int count, int volumeMode)
{
    return statis(pXy, layer, NULL, outArray, count, volumeMode, 0);
}

int Editor_ContourStatisVolumn(Drawing *pXy, const char *layer, const char *fault, LineVolume *outArray, int count)
{
    return statis(pXy, layer, fault, outArray, count, 0, 1);
}

static void append(long long **a, int *n, long long v)
{
    *a = realloc(*a, (*n + 1) * sizeof(long long));
    (*a)[(*n)++] = v;
}

int Editor_PushbackData(Drawing *pXy, const char *curveLayer, long long **destroyArray, int *destroyLength,
    long long **insertedArray, int *insertedLength, const char *layerName, const char *layerNoName, int type)
{
    if (!pXy)
        return 0;
    *destroyArray = malloc(sizeof(long long));
    *insertedArray = malloc(sizeof(long long));
    *destroyLength = *insertedLength = 0;
    if (m.z && pXy->z && pXy->nx * pXy->ny == N())
        memcpy(pXy->z, m.z, N() * sizeof(double));
    for (int o = 0; o < pXy->nobj; o++)
        if (!pXy->obj[o].removed && pXy->obj[o].curve && inLayer(pXy->obj[o].layer, curveLayer))
        {
            pXy->obj[o].removed = 1;
            append(destroyArray, destroyLength, o + 1);
        }
    /* marching squares: each cell's crossings of the level, paired into segments */
    for (int level = 0; isopStep > 0 && minIsop + level * isopStep <= maxIsop + 1e-9 * fabs(maxIsop); level++)
    {
        double L = minIsop + level * isopStep;
        for (int k = 0; k < N(); k++)
        {
            if (k % m.nx + 1 >= m.nx || k / m.nx + 1 >= m.ny)
                continue;
            int corner[5] = { k, k + 1, k + 1 + m.nx, k + m.nx, k };
            double xy[8];
            int n = 0;
            for (int e = 0; e < 4; e++)
            {
                int a = corner[e], b = corner[e + 1];
                if ((m.z[a] > L) == (m.z[b] > L))
                    continue;
                double t = (L - m.z[a]) / (m.z[b] - m.z[a]);
                xy[n++] = NX(a) + t * (NX(b) - NX(a));
                xy[n++] = NY(a) + t * (NY(b) - NY(a));
            }
            for (int s = 0; s + 4 <= n; s += 4)
            {
                double *segment = malloc(4 * sizeof(double));
                memcpy(segment, xy + s, 4 * sizeof(double));
                append(insertedArray, insertedLength,
                    addObject(pXy, markStep > 0 && level % markStep == 0 ? layerName : layerNoName, 1, 2, segment));
            }
        }
    }
    return 1;
}

void Editor_DeleteArray(void *ptr) { free(ptr); }

/* ---------------- facies ---------------- */

static int nearestNode(int ipx, int ipy)
{
    int i = (int)lround((worldX(ipx) - m.x0) / m.dx), j = (int)lround((worldY(ipy) - m.y0) / m.dy);
    i = i < 0 ? 0 : (i >= m.nx ? m.nx - 1 : i);
    j = j < 0 ? 0 : (j >= m.ny ? m.ny - 1 : j);
    return j * m.nx + i;
}

void Editor_SetFaciesType(int zValue) { faciesType = zValue; }

void Editor_GetFaciesTypeZ(int ipx, int ipy, int *colorZ)
{
    if (m.z)
        *colorZ = (int)m.z[nearestNode(ipx, ipy)];
}

/* The nodes whose weight is at least least (and above 0) take value. */
static void setWhere(double *w, double least, int value)
{
    for (int k = 0; w && k < N(); k++)
        if (w[k] > 0 && w[k] >= least)
            m.z[k] = value;
    free(w);
}

void Editor_BrushSetZInCircle(int ipx, int ipy, float rad, int zValue)
{
    setWhere(weights(worldX(ipx), worldY(ipy), rad / viewScale, 0), 0, zValue);
}

void Editor_BrushEraseInCircle(int ipx, int ipy, float rad) { Editor_BrushSetZInCircle(ipx, ipy, rad, 0); }

void Editor_FeatherBrushInCircle(int ipx, int ipy, float rad, float per)
{
    setWhere(weights(worldX(ipx), worldY(ipy), rad / viewScale, 0), 1 - fmin(1, per), faciesType);
}

void Editor_FaciesPolygonLassoZ(int zValue) { setWhere(polygonMask(1, 0), 0, zValue); }

/* The nodes with w > 0 take the most common value of their 3 x 3 block, when per > 0. */
static void majorityWhere(double *w, float per)
{
    double *c = copyZ();
    for (int k = 0; w && per > 0 && k < N(); k++)
        if (w[k] > 0)
            m.z[k] = majority(c, k);
    free(c);
    free(w);
}

void Editor_BrushSmoothZInCircle(int ipx, int ipy, float rad, float per)
{
    majorityWhere(weights(worldX(ipx), worldY(ipy), rad / viewScale, 0), per);
}

void Editor_FaciesPolygonLassoSmooth(float per) { majorityWhere(polygonMask(1, 0), per); }

void Editor_FaciesFullImageSmooth(float per)
{
    majorityWhere(weights(0, 0, INFINITY, 0), per);
}

void Editor_MagicWandSetZ(int ipx, int ipy, int zValue)
{
    if (!m.z)
        return;
    int k = nearestNode(ipx, ipy), n = 0, *stack = malloc((N() + 1) * sizeof(int));
    double from = m.z[k];
    if (from == zValue)
    {
        free(stack);
        return;
    }
    m.z[k] = zValue;
    stack[n++] = k;
    while (n > 0)
    {
        k = stack[--n];
        int neighbour[4] = { k % m.nx > 0 ? k - 1 : -1, k % m.nx + 1 < m.nx ? k + 1 : -1, k - m.nx, k + m.nx };
        for (int a = 0; a < 4; a++)
            if (neighbour[a] >= 0 && neighbour[a] < N() && m.z[neighbour[a]] == from)
            {
                m.z[neighbour[a]] = zValue;
                stack[n++] = neighbour[a];
            }
    }
    free(stack);
}

static int compareInts(const void *a, const void *b) { return (*(const int *)a > *(const int *)b) - (*(const int *)a < *(const int *)b); }

int *Editor_GetFaciesList(int *count)
{
    free(faciesList);
    faciesList = malloc((N() + 1) * sizeof(int));
    for (int k = 0; k < N(); k++)
        faciesList[k] = (int)m.z[k];
    qsort(faciesList, N(), sizeof(int), compareInts);
    *count = 0;
    for (int k = 0; k < N(); k++)
        if (*count == 0 || faciesList[*count - 1] != faciesList[k])
            faciesList[(*count)++] = faciesList[k];
    return faciesList;
}

void Editor_SetColorByZ(double z, int r, int g, int b)
{
    int c = 0;
    while (c < nColors && colors[c].z != z)
        c++;
    if (c == nColors)
        colors = realloc(colors, ++nColors * sizeof(*colors));
    colors[c].z = z;
    colors[c].r = r;
    colors[c].g = g;
    colors[c].b = b;
}

void Editor_GetColorByZ(double z, int *r, int *g, int *b)
{
    for (int c = 0; c < nColors; c++)
        if (colors[c].z == z)
        {
            *r = colors[c].r;
            *g = colors[c].g;
            *b = colors[c].b;
            return;
        }
    double zMin = Editor_GetZMin(), zMax = Editor_GetZMax();
    double t = zMax > zMin ? fmin(fmax((z - zMin) / (zMax - zMin), 0), 1) : 0.5;
    *r = *g = *b = (int)lround(255 * t);
}
