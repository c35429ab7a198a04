/*
 * Exposes a native backend library to managed code as static P/Invoke methods for connection
 * control, audio and video device lookup, going live, and playback of a loaded file. Most imports
 * map one-to-one onto an exported function and pass their arguments and integer results straight
 * through without checking them. The two device name lookups instead import a private raw-pointer
 * variant and wrap it, copying the returned native text into a managed string through
 * IntPtrToString. A disconnect notification reaches managed code through a delegate registered
 * with SetDisconnectCallback.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace FileCam_Console
{
    class Backend
    {
        /// <summary>
        /// Every import below resolves its entry point in this library by the exact export name,
        /// with no A or W suffix search, because ExactSpelling is set.
        /// </summary>
        private const string DllName = "DorveRioBackend.dll";
        /// <summary>
        /// Fixed number of bytes IntPtrToString copies from each device name pointer, so the native
        /// side must keep at least this many readable bytes behind it.
        /// </summary>
        private const int CAPTURE_DEVICE_NAME_LEN = 120;

        /// <summary>
        /// Native code calls this delegate with the stdcall convention, unlike the imported
        /// functions, which are all declared cdecl.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void DisconnectCallbackType();


        [DllImport(DllName, EntryPoint = "FCCon_Connect", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Connect();
        [DllImport(DllName, EntryPoint = "FCCon_Disconnect", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Disconnect();
        /// <summary>
        /// The delegate is marshaled as a native function pointer; the caller must keep a reference
        /// to it for as long as native code may call it, or the garbage collector can reclaim it.
        /// </summary>
        [DllImport(DllName, EntryPoint = "FCCon_SetDisconnectCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetDisconnectCallback(DisconnectCallbackType fn);

        // Device query and management
        [DllImport(DllName, EntryPoint = "FCCon_ScanAVDevices", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ScanAVDevices();

        [DllImport(DllName, EntryPoint = "FCCon_GetAudioDeviceName", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr FCCon_GetAudioDeviceName(uint index);
        /// <summary>
        /// Returns null when the native call yields a null pointer; otherwise the name is decoded
        /// from a fixed 120-byte copy.
        /// </summary>
        public static string GetAudioDeviceName(uint index)
        {
            return IntPtrToString(FCCon_GetAudioDeviceName(index));
        }

        [DllImport(DllName, EntryPoint = "FCCon_GetVideoDeviceName", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr FCCon_GetVideoDeviceName(uint index);
        public static string GetVideoDeviceName(uint index)
        {
            return IntPtrToString(FCCon_GetVideoDeviceName(index));
        }
        
        [DllImport(DllName, EntryPoint = "FCCon_GoLive", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GoLive(uint videoIndex, uint audioIndex);

        [DllImport(DllName, EntryPoint = "FCCon_Unplug", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Unplug();


        // File mode
        [DllImport(DllName, EntryPoint = "FCCon_LoadFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LoadFile([MarshalAs(UnmanagedType.LPStr)] string filename);

        [DllImport(DllName, EntryPoint = "FCCon_UnloadFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UnloadFile();

        [DllImport(DllName, EntryPoint = "FCCon_StartFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int StartFile();

        [DllImport(DllName, EntryPoint = "FCCon_PauseFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void PauseFile();

        /// <summary>
        /// This import and the next two scrub imports have File in their managed names while the
        /// exports do not, so look for FCCon_StartScrub, FCCon_ScrubTo and FCCon_EndScrub on the
        /// native side.
        /// </summary>
        [DllImport(DllName, EntryPoint = "FCCon_StartScrub", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void StartFileScrub();

        /// <summary>
        /// Takes a position in thousandths of the file length, not a time in seconds.
        /// </summary>
        [DllImport(DllName, EntryPoint = "FCCon_ScrubTo", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void FileScrubTo(uint thousandths);

        [DllImport(DllName, EntryPoint = "FCCon_EndScrub", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EndFileScrub();

        [DllImport(DllName, EntryPoint = "FCCon_StopFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopFile();

        /// <summary>
        /// Reports position and length in whole seconds together with the played fraction in
        /// thousandths.
        /// </summary>
        [DllImport(DllName, EntryPoint = "FCCon_GetFileTime", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetFileTime(out uint currSeconds, out uint totalSeconds, out uint thousandths);

        // Helpers
        static private string IntPtrToString(IntPtr ptr)
        {
            // A null pointer becomes a null string rather than an empty one, so callers of the
            // name getters must check for null.
            if (ptr == IntPtr.Zero)
            {
                return null;
            }
            byte[] convbuf = new byte[CAPTURE_DEVICE_NAME_LEN];
            // Copies exactly 120 bytes wherever the name ends, so a shorter native string is
            // followed by whatever memory lies after it.
            Marshal.Copy(ptr, convbuf, 0, CAPTURE_DEVICE_NAME_LEN);
            // The name is UTF-8 up to the first NUL; a name filling all 120 bytes without one is
            // cut off at 120 bytes.
            int length = Array.IndexOf(convbuf, (byte)0);
            // Example: bytes 43 61 6D 00 give a length of 3 and decode to "Cam"; the bytes after
            // the NUL are ignored.
            return Encoding.UTF8.GetString(convbuf, 0, length < 0 ? CAPTURE_DEVICE_NAME_LEN : length);
        }
    }
}
