/*
 * Declares managed signatures for functions exported by the native AMTIUSBDevice.dll, one static
 * extern method per export, so the rest of the provider can call the device library directly.
 * Every declaration uses the same DllImport settings, Cdecl calling convention and SetLastError,
 * so each call records the native last-error value for Marshal.GetLastWin32Error. Arrays go across
 * as pointers to caller-owned buffers, and scalars pass by value. The class holds no state and
 * enforces no call order, so any sequencing needed between calls rests with the native library and
 * with the callers.
 */
using System.Runtime.InteropServices;

namespace ELTENOR.AMTIProvider
{
    /// <summary>
    /// Under .NET Framework code access security, this replaces the per-call stack walk for the
    /// unmanaged-code permission with a single check at link time, which lowers the cost of each
    /// native call; on runtimes without code access security it has no effect. Keeping the class
    /// internal means only this assembly can reach these entry points.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class AMTIMethods
    {
        /// <summary>
        /// The library is loaded on the first call to any of these methods, not at startup, so a
        /// missing AMTIUSBDevice.dll surfaces as DllNotFoundException at that call, and a missing
        /// export as EntryPointNotFoundException on the first call to that method. Cdecl must match
        /// the native export because the caller cleans the stack. SetLastError makes the marshaller
        /// save the native error code right after the call, so Marshal.GetLastWin32Error must be
        /// read before another native call overwrites it.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmDLLGetVersionID();

        /// <summary>
        /// Declared void, so this call hands no value back to the caller.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmDLLInit();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmDLLIsDeviceInitComplete();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmDLLSetupCheck();

        /// <summary>
        /// The size goes across as a plain int and is not checked on the managed side; any range
        /// check happens, if anywhere, inside the native library.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmDLLSetUSBPacketSize(int size);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmDLLGetDeviceCount();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmDLLSelectDeviceIndex(int index);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmDLLGetDeviceIndex();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmDLLSaveConfiguration();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmDLLShutDown();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmIsDLLShutDown();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmBroadcastRunMode(int mode);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmDLLGetRunMode();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmGetRunMode();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmBroadcastGenlock(int mode);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmDLLGetGenlock();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmBroadcastAcquisitionRate(int rate);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmDLLGetAcquisitionRate();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmGetAcquisitionRate();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmBroadcastStart();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmBroadcastStop();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmBroadcastZero();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmDLLPostDataReadyMessages(int mode);

        /// <summary>
        /// A uint maps to an unsigned 32-bit native parameter and is passed by value as a bare
        /// number, with no thread object marshalled.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmDLLPostUserThreadMessages(uint threadID);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmDLLSetDataFormat(int format);


        /// <summary>
        /// This is the only array import here that also takes an explicit count. The float[] is
        /// pinned rather than copied, so anything the native function writes lands directly in the
        /// caller's array. The marshaller passes only a pointer and never compares size with
        /// data.Length, so callers must keep size no larger than the array they allocate.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmDLLGetTheFloatDataLBVStyle(float[] data, int size);


        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmBroadcastResetSoftware();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmResetSoftware();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmBroadcastSave();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSave();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmApplyLimited();

        /// <summary>
        /// An int[] is a blittable array, so the marshaller pins it and passes a pointer to its
        /// first element with no length. The native function decides how many elements it touches,
        /// so callers must size the array to what that function expects. The Set/Get pairs and the
        /// float[] table calls below share this shape.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetCurrentGains(int[] ldata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetCurrentGains(int[] ldata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetCurrentExcitations(int[] ldata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetCurrentExcitations(int[] ldata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetChannelOffsetsTable(float[] fdata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetChannelOffsetsTable(float[] fdata);

        /// <summary>
        /// A single float crosses by value as a 32-bit IEEE number, unlike the float[] parameters
        /// nearby, which pass a pointer.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetCableLength(float fdata);

        /// <summary>
        /// The float comes back directly as the return value rather than through a caller buffer.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern float fmGetCableLength();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetMatrixMode(int mode);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmGetMatrixMode();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetPlatformRotation(float rotation);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern float fmGetPlatformRotation();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmUpdateMechanicalMaxAndMin();

        /// <summary>
        /// Combines both patterns: an int result returned directly and a float[] buffer passed by
        /// pointer. No length is passed, so the array must be at least as large as what the native
        /// function writes.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmGetMechanicalMaxAndMin(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmUpdateAnalogMaxAndMin();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmGetAnalogMaxAndMin(float[] data);

        /// <summary>
        /// device_map is passed as a pointer with no count, so the number of elements read is fixed
        /// by the native function, not by device_map.Length.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmDLLSetPlatformOrder(int[] device_map);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmBroadcastPlatformOrderingThreshold(float value);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmDLLStartPlatformOrdering();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmDLLIsPlatformOrderingComplete();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmDLLCancelPlatformOrdering();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmGetProductType();

        /// <summary>
        /// The buffer is byte[] rather than string or StringBuilder, so the marshaller does no
        /// encoding conversion or terminator handling. Bytes written natively appear unchanged in
        /// the caller's array, and any decoding is left to the caller.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetAmplifierModelNumber(byte[] Cdata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetAmplifierSerialNumber(byte[] Cdata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetAmplifierFirmwareVersion(byte[] Cdata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetAmplifierDate(byte[] Cdata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetGainTable(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetExcitationTable(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetDACGainsTable(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetDACOffsetTable(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetDACSensitivityTable(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetDACSensitivities(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern float fmGetADRef();

        /// <summary>
        /// For the byte[] setters the caller builds the buffer, including any terminator the native
        /// side expects; nothing in this declaration appends one.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetPlatformDate(byte[] Cdata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetPlatformDate(byte[] Cdata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetPlatformModelNumber(byte[] Cdata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetPlatformModelNumber(byte[] Cdata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetPlatformSerialNumber(byte[] Cdata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetPlatformSerialNumber(byte[] Cdata);

        /// <summary>
        /// The two buffers are pinned independently and passed as two pointers. Both must be
        /// allocated before the call, since a null array is passed as a null pointer.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetPlatformLengthAndWidth(byte[] Ldata, byte[] Wdata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetPlatformLengthAndWidth(byte[] Ldata, byte[] Wdata);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetPlatformXYZOffsets(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetPlatformXYZOffsets(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetPlatformCapacity(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetPlatformCapacity(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetPlatformBridgeResistance(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetPlatformBridgeResistance(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetInvertedSensitivityMatrix(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmGetInvertedSensitivityMatrix(float[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmSetBlink();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmResetHardware();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fmBroadcastResetUSB();

        /// <summary>
        /// Takes an int[] and also returns an int. As with every array parameter except the one in
        /// fmDLLGetTheFloatDataLBVStyle, no element count goes with it.
        /// </summary>
        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmBroadcastCheckOptima(int[] data);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmOptimaGetStatus();

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmOptimaDownloadCalFile(int flag);

        [DllImport(@"AMTIUSBDevice.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fmIsOptimaDownloadComplete();

    }


}
