/*
 * Stand-in for filter.dll, the native filter library that AppControl's EQ controls
 * (MyEqualizer, MyEqIcon, EqualizerList) call to draw their curves. The vendor library is not
 * in the tree; this is our own small replacement with only the four functions they import.
 *
 * Each function returns, for every pixel column, the combined response of the PEQ bands and the
 * high/low-pass filters: gain in dB (FilterCurve, FilterY) or phase in degrees, -180..180
 * (FilterPhaseCurve, FilterPhaseY). Responses are those of the analog prototypes.
 * Pixel i lies at minHz * (maxHz / minHz)^(i / pixel); FilterCurve and FilterPhaseCurve use the
 * MyEqualizer / MyEqIcon axis, 10 Hz to 22 kHz over the pixel count.
 *
 * Peq.Type (position in the model's PEQ type list): 0 PEQ (peaking), 1 LSLV (low shelf),
 *   2 HSLV (high shelf), 3 ALLPASS-1 (first order), 4 ALLPASS-2 (second order, Q).
 * Hlp.Type: 0 high-pass, 1 low-pass. Hlp.Slope (the byte of the model's HPF type list):
 *   family = Slope % 3 (0 Butterworth, 1 Bessel, 2 Linkwitz-Riley),
 *   slope = 12 dB/oct * (Slope / 3 + 1), so 0..5 = BW12, BL12, LR12, BW24, BL24, LR24.
 * Peq.Bypass and Hlp.Enable hold the bypass flag: a nonzero value leaves the band out.
 *
 * Build: gcc -shared -fPIC -O2 -o libfilter.so filter.c -lm (Mono finds it for "filter.dll").
 */
#include <complex.h>
#include <math.h>
#include <stdint.h>

#ifdef _WIN32
#define FILTER_API __declspec(dllexport)
#define FILTER_CALL __cdecl
#else
#define FILTER_API __attribute__((visibility("default")))
#define FILTER_CALL
#endif

/* Same layout as MyEqualizer.Hlp / Peq (sequential, natural alignment). */
typedef struct
{
    uint16_t Fc;
    uint8_t Type;
    uint8_t Slope;
    uint8_t Enable;
} Hlp;

typedef struct
{
    uint32_t Fc;
    float Gain;
    float Q;
    uint8_t Type;
    uint8_t Bypass;
} Peq;

/* Bessel polynomial theta_n(s): theta_n = (2n-1) theta_n-1 + s^2 theta_n-2. */
static double complex bessel_poly(int n, double complex s)
{
    double complex a = 1, b = s + 1, c;
    int k;
    if (n == 0)
        return a;
    for (k = 2; k <= n; k++)
    {
        c = (2 * k - 1) * b + s * s * a;
        a = b;
        b = c;
    }
    return b;
}

/* Bessel low-pass of order n, scaled to -3 dB at s = j (the scale found by bisection). */
static double complex bessel_lp(int n, double complex s)
{
    double lo = 0, hi = 2.0 * n + 2, mid, d0 = creal(bessel_poly(n, 0));
    int k;
    for (k = 0; k < 60; k++)
    {
        mid = (lo + hi) / 2;
        if (cabs(d0 / bessel_poly(n, I * mid)) > M_SQRT1_2)
            lo = mid;
        else
            hi = mid;
    }
    return d0 / bessel_poly(n, s * (lo + hi) / 2);
}

/* Butterworth low-pass of order n, -3 dB at s = j. */
static double complex butter_lp(int n, double complex s)
{
    double complex d = 1;
    int k;
    for (k = 0; k < n; k++)
        d *= s - cexp(I * M_PI * (2 * k + n + 1) / (2.0 * n));
    return 1 / d;
}

/* One high- or low-pass filter at frequency f. */
static double complex hlp_response(const Hlp *h, double f)
{
    int family = h->Slope % 3, order = 2 * (h->Slope / 3 + 1);
    /* Normalised s: j f/fc for the low-pass, its inverse for the high-pass. */
    double complex s = h->Type == 0 ? -I * h->Fc / f : I * f / h->Fc;
    double complex r;
    if (family == 0)
        return butter_lp(order, s);
    if (family == 1)
        return bessel_lp(order, s);
    r = butter_lp(order / 2, s);
    return r * r;
}

/* One PEQ band at frequency f. */
static double complex peq_response(const Peq *p, double f)
{
    double complex s = I * f / p->Fc;
    double A = pow(10.0, p->Gain / 40.0), q = p->Q, sa = sqrt(A);
    switch (p->Type)
    {
    case 0:
        return (s * s + s * A / q + 1) / (s * s + s / (A * q) + 1);
    case 1:
        return A * (s * s + s * sa / q + A) / (A * s * s + s * sa / q + 1);
    case 2:
        return A * (A * s * s + s * sa / q + 1) / (s * s + s * sa / q + A);
    case 3:
        return (1 - s) / (1 + s);
    case 4:
        return (s * s - s / q + 1) / (s * s + s / q + 1);
    default:
        return 1;
    }
}

/* Product of all active bands and filters at frequency f. */
static double complex total_response(const Peq *peq, int peq_size, const Hlp *hlp, int hlp_size, double f)
{
    double complex r = 1;
    int i;
    for (i = 0; i < peq_size; i++)
    {
        if (peq[i].Bypass || peq[i].Fc == 0 || !(peq[i].Q > 0))
            continue;
        r *= peq_response(&peq[i], f);
    }
    for (i = 0; i < hlp_size; i++)
    {
        if (hlp[i].Enable || hlp[i].Fc == 0 || hlp[i].Type > 1)
            continue;
        r *= hlp_response(&hlp[i], f);
    }
    return r;
}

static void curve(const Peq *peq, int peq_size, const Hlp *hlp, int hlp_size, float *y_out, int pixel,
                  float minHz, float maxHz, int phase)
{
    double complex r;
    double f;
    int i;
    for (i = 0; i < pixel; i++)
    {
        f = minHz * pow((double)maxHz / minHz, (double)i / pixel);
        r = total_response(peq, peq_size, hlp, hlp_size, f);
        y_out[i] = (float)(phase ? carg(r) * 180.0 / M_PI : 20.0 * log10(cabs(r)));
    }
}

FILTER_API void FILTER_CALL FilterCurve(const Peq *peq, int peq_size, const Hlp *hlp, int hlp_size, float *y_Out, int pixel)
{
    curve(peq, peq_size, hlp, hlp_size, y_Out, pixel, 10.0f, 22000.0f, 0);
}

FILTER_API void FILTER_CALL FilterPhaseCurve(const Peq *peq, int peq_size, const Hlp *hlp, int hlp_size, float *y_Out, int pixel)
{
    curve(peq, peq_size, hlp, hlp_size, y_Out, pixel, 10.0f, 22000.0f, 1);
}

FILTER_API void FILTER_CALL FilterY(const Peq *peq, int peq_size, const Hlp *hlp, int hlp_size, float *y_Out, int pixel,
                                    float minHz, float maxHz)
{
    curve(peq, peq_size, hlp, hlp_size, y_Out, pixel, minHz, maxHz, 0);
}

FILTER_API void FILTER_CALL FilterPhaseY(const Peq *peq, int peq_size, const Hlp *hlp, int hlp_size, float *y_Out, int pixel,
                                         float minHz, float maxHz)
{
    curve(peq, peq_size, hlp, hlp_size, y_Out, pixel, minHz, maxHz, 1);
}
