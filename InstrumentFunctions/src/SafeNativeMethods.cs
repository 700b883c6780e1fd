/*
 * Declares P/Invoke entry points into the native library CO_LIB.so and the delegate types that
 * library calls back through. CO_init registers four callbacks: one for incoming device messages,
 * one for log output, and two that report a device with an error flag. The two write functions
 * take a raw byte pointer plus a length, so callers must keep the buffer pinned, for example with
 * fixed, for the whole call.
 */
using InstrumentInterface;
using System;
using System.Runtime.InteropServices;

namespace InstrumentFunctions
{
    namespace Communication
    {
        static class SafeNativeMethods
        {
            private const String CO_LIB_PATH = "./CO_LIB.so";
            [DllImport(CO_LIB_PATH, CallingConvention =  CallingConvention.Cdecl)]
            public static extern unsafe int CO_WriteSdoDomainReq(byte deviceID, 
                short index, byte subIndex, 
                byte* data, int length, int timeout);

            [DllImport(CO_LIB_PATH, CallingConvention = CallingConvention.Cdecl)]
            public static extern unsafe int CO_WriteSdoDomainSegReq(byte deviceID, 
                short index, byte subIndex, 
                byte* data, int blocksize, int domSizeCnt, int timeout);

            [DllImport(CO_LIB_PATH, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CO_FlushMbox();

            /// <summary>
            /// The native side keeps only function pointers. The caller must therefore hold
            /// references to all four delegates for as long as the library may call them, because a
            /// garbage-collected delegate leaves a dangling pointer.
            /// </summary>
            [DllImport(CO_LIB_PATH, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CO_init(MessageReceiveCallback callback1,
                LogReceiveCallback callback2,
                RefreshFwDownloadDataCallback callback3,
                SdoWrConfirmCallback callback4);

            [DllImport(CO_LIB_PATH, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CO_deinit();

            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public unsafe delegate int MessageReceiveCallback(byte deviceID, int dataSize, byte* dataPointer);

            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public unsafe delegate int LogReceiveCallback(byte logLevel, int messageSize, byte* messagePointer);

            /// <summary>
            /// eDevice is marshalled as its underlying ushort, whereas MessageReceiveCallback
            /// receives the device as a single byte.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate int RefreshFwDownloadDataCallback(InstrumentInterface.eDevice deviceID, uint errorFlag);

            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate int SdoWrConfirmCallback(InstrumentInterface.eDevice deviceID, uint errorFlag);
           
        }
        
    }
}
