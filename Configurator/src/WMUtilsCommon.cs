/*
 * Declares the Windows Media COM interop used to list codecs. WMCreateProfileManager yields a
 * profile manager that callers cast to IWMCodecInfo3. That interface counts codecs and formats for
 * a media type, given as the audio or video GUID, and returns their names, descriptions, stream
 * configurations and properties. Every interface method is PreserveSig, so each returns its
 * HRESULT as an int that the caller must check, and a failing HRESULT raises no exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NorvaLia
{
    /// <summary>
    /// Windows Media Format SDK declarations (WMVCore.dll) that MediaManager uses to list codecs.
    /// Interface methods are declared in native vtable order.
    /// </summary>
    public static class WMUtilsCommon
    {
        /// <summary>
        /// Each major type is passed through LPStruct parameters, which marshal the Guid as a
        /// pointer to it.
        /// </summary>
        public static readonly Guid WMMEDIATYPE_Audio = new Guid("73647561-0000-0010-8000-00AA00389B71");
        public static readonly Guid WMMEDIATYPE_Video = new Guid("73646976-0000-0010-8000-00AA00389B71");

        /// <summary>
        /// WMT_ATTR_DATATYPE; the order sets the values passed to native code.
        /// </summary>
        public enum AttrDataType
        {
            /// <summary>
            /// Values run from 0 for DWORD to 6 for GUID in declaration order, so inserting or
            /// reordering a member changes the type codes exchanged with native code.
            /// </summary>
            DWORD,
            STRING,
            BINARY,
            BOOL,
            QWORD,
            WORD,
            GUID,
        }

        /// <summary>
        /// The result is an HRESULT; on success the out parameter holds a COM object wrapped as
        /// IWMProfileManager.
        /// </summary>
        [DllImport("WMVCore.dll")]
        public static extern int WMCreateProfileManager(out IWMProfileManager ppProfileManager);

        /// <summary>
        /// Only cast to IWMCodecInfo3, so no method is declared.
        /// </summary>
        [ComImport, Guid("d16679f2-6ca0-472d-8d31-2f5d55aee155"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IWMProfileManager
        {
        }

        /// <summary>
        /// Declaration order gives each method its vtable slot, so inserting or reordering a method
        /// would call the wrong native method.
        /// </summary>
        [ComImport, Guid("96406BDC-2B2B-11D3-B36B-00C04F6108FF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IWMStreamConfig
        {
            [PreserveSig] int GetStreamType(out Guid pguidStreamType);
            [PreserveSig] int GetStreamNumber(out short pwStreamNum);
            [PreserveSig] int SetStreamNumber(short wStreamNum);
            /// <summary>
            /// The ref count gives the builder's capacity in characters going in and receives the
            /// name's length coming back, so the builder must be at least that large.
            /// </summary>
            [PreserveSig] int GetStreamName([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszStreamName, ref short pcchStreamName);
            [PreserveSig] int SetStreamName([MarshalAs(UnmanagedType.LPWStr)] string pwszStreamName);
            [PreserveSig] int GetConnectionName([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszInputName, ref short pcchInputName);
            [PreserveSig] int SetConnectionName([MarshalAs(UnmanagedType.LPWStr)] string pwszInputName);
            [PreserveSig] int GetBitrate(out int pdwBitrate);
        }

        /// <summary>
        /// IWMCodecInfo, IWMCodecInfo2 and IWMCodecInfo3 methods flattened in vtable order.
        /// </summary>
        [ComImport, Guid("7e51f487-4d93-4f98-8ab4-27d0565adc51"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IWMCodecInfo3
        {
            /// <summary>
            /// The count returned bounds the codec indices the later methods accept, from 0 to
            /// count minus one.
            /// </summary>
            [PreserveSig] int GetCodecInfoCount([MarshalAs(UnmanagedType.LPStruct)] Guid guidType, out int pcCodecs);
            [PreserveSig] int GetCodecFormatCount([MarshalAs(UnmanagedType.LPStruct)] Guid guidType, int dwCodecIndex, out int pcFormat);
            [PreserveSig] int GetCodecFormat([MarshalAs(UnmanagedType.LPStruct)] Guid guidType, int dwCodecIndex, int dwFormatIndex, out IWMStreamConfig ppIStreamConfig);
            /// <summary>
            /// As with the stream name, pcchName is the buffer size in characters going in and the
            /// length coming back.
            /// </summary>
            [PreserveSig] int GetCodecName([MarshalAs(UnmanagedType.LPStruct)] Guid guidType, int dwCodecIndex, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wszName, ref int pcchName);
            /// <summary>
            /// Returns both the format's stream configuration and its text description in one call.
            /// </summary>
            [PreserveSig] int GetCodecFormatDesc([MarshalAs(UnmanagedType.LPStruct)] Guid guidType, int dwCodecIndex, int dwFormatIndex, out IWMStreamConfig ppIStreamConfig, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wszDesc, ref int pcchDesc);
            /// <summary>
            /// pValue is an unmanaged buffer of pdwSize bytes that the caller allocates; pType
            /// tells how to read the bytes written to it.
            /// </summary>
            [PreserveSig] int GetCodecFormatProp([MarshalAs(UnmanagedType.LPStruct)] Guid guidType, int dwCodecIndex, int dwFormatIndex, [MarshalAs(UnmanagedType.LPWStr)] string pszName, out AttrDataType pType, IntPtr pValue, ref int pdwSize);
            [PreserveSig] int GetCodecProp([MarshalAs(UnmanagedType.LPStruct)] Guid guidType, int dwCodecIndex, [MarshalAs(UnmanagedType.LPWStr)] string pszName, out AttrDataType pType, IntPtr pValue, ref int pdwSize);
            /// <summary>
            /// The value is passed as a ref int, so this declaration carries only four-byte
            /// settings, with dwSize matching that size.
            /// </summary>
            [PreserveSig] int SetCodecEnumerationSetting([MarshalAs(UnmanagedType.LPStruct)] Guid guidType, int dwCodecIndex, [MarshalAs(UnmanagedType.LPWStr)] string pszName, AttrDataType Type, ref int pValue, int dwSize);
        }
    }
}
