/*
 * Stand-in for the camera maker's native temperature library FPGA_CalcTemp_List.dll, which can't
 * be had. Own code: it reads the thermal image file in the layout the C# library reads
 * (IR160struct.cs) and does the calls FPGAFuntionClass makes.
 *
 * File: ... sections ... | File_Para_t (84 bytes) | TypeNum x Type_Data_t (12 bytes) | int32 offset
 * of File_Para_t. Section type 0 holds IR_Header_t (38 bytes) at its pointer and the
 * width x height little-endian 16-bit AD samples 1792 bytes past it.
 *
 * Temperature of an AD value: linear between the frame's lowest and highest AD (65535 left out)
 * and the header's Min_Temp and Max_Temp (tenths of a degree with 100 added); that apparent
 * temperature is corrected for emissivity, reflected temperature and the air's transmission
 * (distance, humidity, ambient) by the Stefan-Boltzmann fourth-power law, then the offset added.
 */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FILE_PARA_SIZE 84
#define TYPE_DATA_SIZE 12
#define IR_HEADER_SIZE 38
#define AD_START 1792
#define MAX_HANDLES 1024

/* Mirrors IR160struct._IR_Para_Setup (C# default sequential layout = C natural alignment). */
typedef struct
{
    uint8_t emiss, laser_flag;
    int16_t distance, temp_offset, rh, temp_a, temp_b, temp_min, temp_max2, rfl_t, nd, Nuc, HVStatus;
    int32_t laserConst;
    int16_t agc1_max, agc1_min, agc2_max, agc2_min, agc3_max, agc3_min, agc4_max, agc4_min;
    int16_t Angle, ptat_t, Nuc_t, Laser;
    float Emiss, Dist, Offset, Env, Humid, Reflec;
} IR_Para_Setup;

/* IR160struct.IR_Header_t, Pack=1 */
#pragma pack(push, 1)
typedef struct
{
    int16_t Emiss, Max_Temp, Min_Temp, Temp_Range, Color;
    int32_t FPGA_Level, FPGA_Span;
    float Env, Humid, Ref_Temp, Distance, Offset;
} IR_Header;
#pragma pack(pop)

typedef struct
{
    uint8_t *file;      /* the whole file */
    long size;
    int para;           /* offset of File_Para_t */
    int typeNum;        /* directory entries that fit */
    int irPointer;      /* offset of the type 0 section */
    int width, height;
    IR_Header head;
    int minAD, maxAD;
    IR_Para_Setup setup;
} Handle;

static Handle *handles[MAX_HANDLES + 1];

static int32_t rd32(const uint8_t *p) { int32_t v; memcpy(&v, p, 4); return v; }
static uint16_t rd16(const uint8_t *p) { uint16_t v; memcpy(&v, p, 2); return v; }
static int fits(const Handle *h, long off, long len) { return off >= 0 && len >= 0 && off + len <= h->size; }
static Handle *get(uint32_t id) { return id >= 1 && id <= MAX_HANDLES ? handles[id] : NULL; }

static void freeHandle(Handle *h)
{
    if (h) free(h->file);
    free(h);
}

uint32_t FPGA_open(const char *name)
{
    FILE *f = fopen(name, "rb");
    if (!f) return 0;
    Handle *h = calloc(1, sizeof(Handle));
    fseek(f, 0, SEEK_END);
    h->size = ftell(f);
    fseek(f, 0, SEEK_SET);
    h->file = malloc(h->size > 0 ? h->size : 1);
    long got = fread(h->file, 1, h->size, f);
    fclose(f);
    h->irPointer = -1;
    if (got != h->size || h->size < 4) { freeHandle(h); return 0; }
    h->para = rd32(h->file + h->size - 4);
    if (!fits(h, h->para, FILE_PARA_SIZE)) { freeHandle(h); return 0; }
    h->width = rd16(h->file + h->para + 64);
    h->height = rd16(h->file + h->para + 66);
    int n = rd32(h->file + h->para + 80);
    for (int i = 0; i < n; i++)
    {
        long e = h->para + FILE_PARA_SIZE + (long)i * TYPE_DATA_SIZE;
        if (!fits(h, e, TYPE_DATA_SIZE)) break;
        h->typeNum = i + 1;
        if (rd32(h->file + e) == 0 && h->irPointer < 0) h->irPointer = rd32(h->file + e + 4);
    }
    long samples = (long)h->width * h->height;
    if (h->irPointer < 0 || samples == 0 || !fits(h, h->irPointer, AD_START + samples * 2)) { freeHandle(h); return 0; }
    memcpy(&h->head, h->file + h->irPointer, IR_HEADER_SIZE);
    h->minAD = UINT16_MAX;
    h->maxAD = 0;
    for (long i = 0; i < samples; i++)
    {
        int ad = rd16(h->file + h->irPointer + AD_START + i * 2);
        if (ad == UINT16_MAX) continue;
        if (ad < h->minAD) h->minAD = ad;
        if (ad > h->maxAD) h->maxAD = ad;
    }
    if (h->minAD > h->maxAD) h->minAD = h->maxAD = 0;
    h->setup.Emiss = h->head.Emiss / 100.0f;
    h->setup.Dist = h->head.Distance;
    h->setup.Offset = h->head.Offset;
    h->setup.Env = h->head.Env;
    h->setup.Humid = h->head.Humid / 100.0f;
    h->setup.Reflec = h->head.Ref_Temp;
    for (uint32_t id = 1; id <= MAX_HANDLES; id++)
        if (__sync_bool_compare_and_swap(&handles[id], NULL, h)) return id;
    freeHandle(h);
    return 0;
}

int FPGA_close(uint32_t id)
{
    Handle *h = get(id);
    if (!h) return -1;
    freeHandle(h);
    handles[id] = NULL;
    return 0;
}

IR_Para_Setup getIRParaSetup(uint32_t id)
{
    IR_Para_Setup none = {0};
    Handle *h = get(id);
    return h ? h->setup : none;
}

void setIRParaSetup(uint32_t id, IR_Para_Setup setup)
{
    Handle *h = get(id);
    if (h) h->setup = setup;
}

/* Linear calibration: AD to apparent temperature and back, in degrees Celsius. */
static double apparent(const Handle *h, double ad)
{
    double lo = h->head.Min_Temp / 10.0 - 100, hi = h->head.Max_Temp / 10.0 - 100;
    if (h->maxAD == h->minAD) return lo;
    return lo + (ad - h->minAD) * (hi - lo) / (h->maxAD - h->minAD);
}

static double apparentToAD(const Handle *h, double t)
{
    double lo = h->head.Min_Temp / 10.0 - 100, hi = h->head.Max_Temp / 10.0 - 100;
    if (hi == lo) return h->minAD;
    return h->minAD + (t - lo) * (h->maxAD - h->minAD) / (hi - lo);
}

/* Transmission of the air: absorption grows with the water vapour (humidity 0..1 times the
 * saturation pressure at the ambient temperature, Magnus formula, hPa) and with the distance. */
static double transmission(double dist, double humid, double env)
{
    double vapour = humid * 6.1078 * exp(17.27 * env / (env + 237.3));
    double tau = exp(-(dist > 0 ? dist : 0) * (0.0002 + 0.00005 * vapour));
    return tau < 0.01 ? 0.01 : (tau > 1 ? 1 : tau);
}

static double radiance(double c) { double k = c + 273.15; return k * k * k * k; }

/* Seen = tau * (e * object + (1 - e) * reflected) + (1 - tau) * air, solved for the object. */
static double objectTemp(double app, double e, double dist, double offset, double env, double humid, double reflec)
{
    double tau = transmission(dist, humid, env);
    if (e < 0.01) e = 0.01;
    if (e > 1) e = 1;
    double w = (radiance(app) - (1 - tau) * radiance(env) - tau * (1 - e) * radiance(reflec)) / (tau * e);
    return (w > 0 ? pow(w, 0.25) : 0) - 273.15 + offset;
}

float getSpotTemp_para(uint32_t id, int ad, float emiss, float dist, float offset, float env, float humid, float reflec)
{
    Handle *h = get(id);
    if (!h) return 0;
    return (float)objectTemp(apparent(h, ad), emiss, dist, offset, env, humid, reflec);
}

uint16_t getAD(uint32_t id, float temp)
{
    Handle *h = get(id);
    if (!h) return 0;
    const IR_Para_Setup *s = &h->setup;
    double e = s->Emiss < 0.01 ? 0.01 : (s->Emiss > 1 ? 1 : s->Emiss);
    double tau = transmission(s->Dist, s->Humid, s->Env);
    double w = tau * (e * radiance(temp - s->Offset) + (1 - e) * radiance(s->Reflec)) + (1 - tau) * radiance(s->Env);
    double ad = floor(apparentToAD(h, pow(w, 0.25) - 273.15) + 0.5);
    return ad < 0 ? 0 : (ad > UINT16_MAX ? UINT16_MAX : (uint16_t)ad);
}

typedef struct { uint8_t *data; long len, cap; } Buffer;

static long put(Buffer *b, const void *data, long len)
{
    long at = b->len;
    if (at + len > b->cap)
    {
        b->cap = (at + len) * 2;
        b->data = realloc(b->data, b->cap);
    }
    memcpy(b->data + at, data, len);
    b->len += len;
    return at;
}

/* Writes jpeg, the opened file's sections (user data replaced by user when userLen > 0, added when
 * absent; the IR header carrying the current parameters), File_Para_t, the directory and the
 * 4-byte offset of File_Para_t. */
int saveas(uint32_t id, const char *name, const uint8_t *jpeg, int jpegLen, const uint8_t *user, int userLen)
{
    Handle *h = get(id);
    if (!h || jpegLen < 0 || userLen < 0) return 0;
    long irLen = AD_START + (long)h->width * h->height * 2;
    Buffer out = {0};
    int32_t *dir = calloc(h->typeNum + 1, TYPE_DATA_SIZE);
    int entries = 0, userDone = 0;
    put(&out, jpeg, jpegLen);
    for (int i = 0; i < h->typeNum; i++)
    {
        const uint8_t *e = h->file + h->para + FILE_PARA_SIZE + i * TYPE_DATA_SIZE;
        int32_t type = rd32(e), pointer = rd32(e + 4), length = rd32(e + 8);
        const uint8_t *data = h->file + pointer;
        if (type == 0 && pointer == h->irPointer)
        {
            IR_Header head = h->head;
            head.Emiss = (int16_t)lround(h->setup.Emiss * 100);
            head.Distance = h->setup.Dist;
            head.Offset = h->setup.Offset;
            head.Env = h->setup.Env;
            head.Humid = h->setup.Humid * 100;
            head.Ref_Temp = h->setup.Reflec;
            dir[entries * 3 + 1] = put(&out, data, irLen);
            memcpy(out.data + dir[entries * 3 + 1], &head, IR_HEADER_SIZE);
            length = irLen;
        }
        else if (type == 6 && userLen > 0)
        {
            if (userDone) continue;
            userDone = 1;
            dir[entries * 3 + 1] = put(&out, user, userLen);
            length = userLen;
        }
        else
        {
            if (!fits(h, pointer, length)) continue;
            dir[entries * 3 + 1] = put(&out, data, length);
        }
        dir[entries * 3] = type;
        dir[entries * 3 + 2] = length;
        entries++;
    }
    if (!userDone && userLen > 0)
    {
        dir[entries * 3] = 6;
        dir[entries * 3 + 1] = put(&out, user, userLen);
        dir[entries * 3 + 2] = userLen;
        entries++;
    }
    int32_t para = put(&out, h->file + h->para, FILE_PARA_SIZE);
    memcpy(out.data + para + 80, &entries, 4);
    put(&out, dir, (long)entries * TYPE_DATA_SIZE);
    put(&out, &para, 4);
    free(dir);
    FILE *f = fopen(name, "wb");
    int ok = f && fwrite(out.data, 1, out.len, f) == (size_t)out.len;
    if (f && fclose(f) != 0) ok = 0;
    free(out.data);
    return ok;
}
