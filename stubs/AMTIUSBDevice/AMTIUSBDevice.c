/*
 * Stand-in for AMTI's AMTIUSBDevice.dll (the USB driver of AMTI force plate amplifiers), holding
 * only the functions that ELTENOR.AMTIProvider's AMTIAccess calls. It stands for DeviceCount
 * amplifiers, each with a 600 x 400 mm platform, all reading the same load. Once started it makes
 * packets of 16 samples at the acquisition rate, counted from the time since the start; a sample
 * holds, for every device in turn, the channels counter, Fx, Fy, Fz, Mx, My, Mz and trigger, in N
 * and N.m (lb and in-lb in run mode 3). The unloaded plates read a small bias; a zero command
 * sends all-zero channels for a few packets and then leaves a small residual, as the amplifiers'
 * own zeroing does. amtiStubSetLoad and amtiStubSetDeviceCount set the load and device count.
 * No device is opened and no licence is involved.
 */
#include <stdio.h>
#include <string.h>
#include <time.h>

#define MAX_DEVICES 8
#define CHANNELS 8
#define SAMPLES_PER_PACKET 16
#define ZERO_PACKETS 10
#define BIAS 5.0
#define RESIDUAL 0.25
#define N_PER_LB 4.44822162
#define NM_PER_INLB 0.112984829

static int device_count = 2, selected, run_mode = 1, rate = 500, running;
static double load[6], offset[6], start_time;
static long packets_read, zero_from = -1;

static double now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

static long packets_due(void) { return (long)((now() - start_time) * rate / SAMPLES_PER_PACKET); }

void amtiStubSetLoad(float fx, float fy, float fz, float mx, float my, float mz)
{
    load[0] = fx; load[1] = fy; load[2] = fz; load[3] = mx; load[4] = my; load[5] = mz;
}

void amtiStubSetDeviceCount(int count) { device_count = count < 0 ? 0 : count > MAX_DEVICES ? MAX_DEVICES : count; }

int fmDLLGetVersionID(void) { return 300; }
void fmDLLInit(void) { running = 0; }
int fmDLLIsDeviceInitComplete(void) { return 1; }
int fmDLLShutDown(void) { running = 0; return 1; }
int fmIsDLLShutDown(void) { return 1; }
void fmDLLSetUSBPacketSize(int size) { (void)size; }
void fmDLLPostDataReadyMessages(int mode) { (void)mode; }
void fmDLLSetDataFormat(int format) { (void)format; }
void fmBroadcastRunMode(int mode) { run_mode = mode; }
void fmBroadcastGenlock(int mode) { (void)mode; }
int fmDLLGetDeviceCount(void) { return device_count; }
void fmDLLSelectDeviceIndex(int index) { selected = index; }
int fmGetProductType(void) { return 100; }

void fmGetAmplifierModelNumber(char *s) { snprintf(s, 16, "GEN5"); }
void fmGetAmplifierSerialNumber(char *s) { snprintf(s, 16, "G%d", 5001 + selected); }
void fmGetAmplifierFirmwareVersion(char *s) { snprintf(s, 16, "1.0"); }
void fmGetAmplifierDate(char *s) { snprintf(s, 12, "2020-01-01"); }
void fmGetPlatformModelNumber(char *s) { snprintf(s, 28, "BP400600"); }
void fmGetPlatformSerialNumber(char *s) { snprintf(s, 16, "P%d", 1001 + selected); }
void fmGetPlatformDate(char *s) { snprintf(s, 12, "2020-01-01"); }
float fmGetPlatformRotation(void) { return 0; }

void fmGetDACSensitivities(float *f)
{
    for (int i = 0; i < 6; i++)
        f[i] = 1;
}

void fmGetPlatformLengthAndWidth(char *length, char *width)
{
    double scale = run_mode == 1 ? 1 : 1 / 25.4;
    snprintf(length, 16, "%g", 600 * scale);
    snprintf(width, 16, "%g", 400 * scale);
}

void fmGetPlatformXYZOffsets(float *f)
{
    f[0] = f[1] = f[2] = 0;
}

void fmBroadcastAcquisitionRate(int value) { if (value > 0) rate = value; }

void fmBroadcastStart(void)
{
    start_time = now();
    packets_read = 0;
    zero_from = -1;
    running = 1;
}

void fmBroadcastStop(void) { running = 0; }

void fmBroadcastZero(void)
{
    for (int i = 0; i < 6; i++)
        offset[i] = load[i] + BIAS - RESIDUAL;
    zero_from = running ? packets_due() : 0;
}

int fmDLLGetTheFloatDataLBVStyle(float *data, int size)
{
    int floats = device_count * CHANNELS * SAMPLES_PER_PACKET;
    if (!running || size < floats * (int)sizeof(float) || packets_read >= packets_due())
        return 0;
    int zeroing = zero_from >= 0 && packets_read >= zero_from && packets_read < zero_from + ZERO_PACKETS;
    for (int s = 0; s < SAMPLES_PER_PACKET; s++)
    {
        for (int d = 0; d < device_count; d++)
        {
            float *ch = data + (s * device_count + d) * CHANNELS;
            ch[0] = (float)(packets_read * SAMPLES_PER_PACKET + s);
            for (int i = 0; i < 6; i++)
            {
                double value = zeroing ? 0 : load[i] + BIAS - offset[i];
                if (run_mode != 1)
                    value /= i < 3 ? N_PER_LB : NM_PER_INLB;
                ch[1 + i] = (float)value;
            }
            ch[7] = 0;
        }
    }
    packets_read++;
    return 1;
}
