/*
 * Declares the managed signatures for reaching the Windows Media Format runtime in WMVCore.dll
 * through COM interop: two exported factory functions plus the reader, header, buffer and callback
 * interfaces they return. A synchronous reader from WMCreateSyncReader is opened on a file or
 * stream and yields samples as INSSBuffer objects, whose memory is read through GetBuffer or
 * GetBufferAndLength. An asynchronous reader from WMCreateReader instead pushes status and samples
 * to an IWMReaderCallback after Open and Start. Every method returns its HRESULT as an int, so
 * callers must check it rather than expect exceptions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace NorvaLia
{
    /// <summary>
    /// Only a container for nested interop types and functions; it holds no state.
    /// </summary>
    class WMUtils
    {
        /// <summary>
        /// Member order gives DWORD the value 0 through GUID the value 6. These numbers are what
        /// crosses into native code, so the order must match the native attribute-type enumeration.
        /// </summary>
        public enum AttrDataType
        {
            DWORD,
            STRING,
            BINARY,
            BOOL,
            QWORD,
            WORD,
            GUID,
        }

        /// <summary>
        /// Methods in each interface here must follow the native vtable order, because interop
        /// calls them by slot, not by name. The Guid must be the native interface ID, or casting a
        /// COM object to the interface fails.
        /// </summary>
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("E1CD3524-03D7-11D2-9EED-006097D2D7CF")]
        public interface INSSBuffer
        {
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetLength(out int pdwLength);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetLength([In] int dwLength);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetMaxLength(out int pdwLength);

            /// <summary>
            /// The pointer refers to memory owned by the buffer object and is only usable while
            /// that object lives. Bytes are copied out, for example with Marshal.Copy, using the
            /// length from GetLength.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetBuffer(out IntPtr ppdwBuffer);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetBufferAndLength(out IntPtr ppdwBuffer, out int pdwLength);
        }

        [Guid("96406BDA-2B2B-11D3-B36B-00C04F6108FF")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IWMHeaderInfo
        {
            /// <summary>
            /// Stream numbers and counts are 16-bit values mapped to short; stream 0 addresses
            /// attributes of the whole file.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetAttributeCount([In] short wStreamNum, out short pcAttributes);

            /// <summary>
            /// pcchNameLen and pcbLength are in-out: they pass buffer capacities in and return the
            /// lengths written or needed. A first call with null buffers therefore reveals the
            /// sizes to allocate.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetAttributeByIndex([In] short wIndex, ref short pwStreamNum, [Out] StringBuilder pwszName, ref short pcchNameLen, out AttrDataType pType, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] pValue, ref short pcbLength);

            /// <summary>
            /// pValue is a raw pointer, so the caller supplies native memory of pcbLength bytes, or
            /// IntPtr.Zero to learn the size.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetAttributeByName([In, Out] ref short pwStreamNum, [In] string pszName, out AttrDataType pType, IntPtr pValue, [In, Out] ref short pcbLength);

            /// <summary>
            /// cbLength gives the byte count of pValue, which holds the value in the form Type
            /// names.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetAttribute([In] short wStreamNum, [In] string pszName, [In] AttrDataType Type, [In, MarshalAs(UnmanagedType.LPArray)] byte[] pValue, [In] short cbLength);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetMarkerCount(out short pcMarkers);

            /// <summary>
            /// Times with the cns prefix are in 100-nanosecond units, so 10,000,000 is one second.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetMarker([In] short wIndex, [Out] StringBuilder pwszMarkerName, ref short pcchMarkerNameLen, out long pcnsMarkerTime);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int AddMarker([In] string pwszMarkerName, [In] long cnsMarkerTime);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int RemoveMarker([In] short wIndex);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetScriptCount(out short pcScripts);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetScript([In] short wIndex, [Out] StringBuilder pwszType, ref short pcchTypeLen, [Out] StringBuilder pwszCommand, ref short pcchCommandLen, out long pcnsScriptTime);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int AddScript([In] string pwszType, [In] string pwszCommand, [In] long cnsScriptTime);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int RemoveScript([In] short wIndex);
        }

        /// <summary>
        /// Flags for the dwRights argument of both factory functions; they combine by OR, and
        /// NoDrm, being 0, requests none.
        /// </summary>
        [Flags]
        public enum Rights
        {
            NoDrm = 0,
            Playback = 1,
            CopyToNonSDMIDevice = 2,
            CopyToCD = 8,
            CopyToSDMIDevice = 0x10,
            OneTime = 0x20,
            SaveStreamProtected = 0x40,
            SDMITrigger = 0x10000,
            SDMINoMoreCopies = 0x20000,
        }

        /// <summary>
        /// ppReader is usable only when the returned HRESULT signals success. pUnkCert is a raw
        /// pointer, so IntPtr.Zero can be passed when no certificate is involved.
        /// </summary>
        [DllImport("WMVCore.dll")]
        public static extern int WMCreateReader(IntPtr pUnkCert, Rights dwRights, out IWMReader ppReader);

        [Guid("96406BD6-2B2B-11D3-B36B-00C04F6108FF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IWMReader
        {
            /// <summary>
            /// Returns before the content is ready; the outcome arrives through the callback's
            /// OnStatus, and pvContext comes back unchanged in every callback.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Open([In] string pwszURL, [In] IWMReaderCallback pCallback, [In] IntPtr pvContext);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Close();

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetOutputCount(out int pcOutputs);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetOutputProps([In] int dwOutputNum, out IntPtr pOutput);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetOutputProps([In] int dwOutputNum, [In] IntPtr pOutput);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetOutputFormatCount([In] int dwOutputNumber, out int pcFormats);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetOutputFormat([In] int dwOutputNumber, [In] int dwFormatNumber, out IntPtr ppProps);

            /// <summary>
            /// cnsStart and cnsDuration are in 100-nanosecond units; samples then arrive through
            /// OnSample of the callback given to Open.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Start([In] long cnsStart, [In] long cnsDuration, [In] float fRate, [In] IntPtr pvContext);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Stop();

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Pause();

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Resume();
        }

        /// <summary>
        /// OnStatus is redeclared with new because a managed interop interface does not inherit its
        /// base's vtable slots. Without it, OnSample would take the first slot and native calls
        /// would reach the wrong method.
        /// </summary>
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("96406BD8-2B2B-11D3-B36B-00C04F6108FF")]
        public interface IWMReaderCallback : IWMStatusCallback
        {
            /// <summary>
            /// The hr argument is marshalled as an error code so a failed status is seen as its raw
            /// HRESULT. pValue points to the native value of type dwType, whose length follows from
            /// that type, so it is taken as a raw pointer.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            new int OnStatus([In] int Status, [In, MarshalAs(UnmanagedType.Error)] int hr, [In] AttrDataType dwType, [In] IntPtr pValue, [In] IntPtr pvContext);

            /// <summary>
            /// dwOutputNum names the output the sample belongs to, and the times are in
            /// 100-nanosecond units; the return value is the HRESULT handed back to the reader.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int OnSample([In] int dwOutputNum, [In] long cnsSampleTime, [In] long cnsSampleDuration, [In] int dwFlags, [In] INSSBuffer pSample, [In] IntPtr pvContext);
        }

        /// <summary>
        /// Base status interface; its OnStatus uses the same marshalling as the redeclared one in
        /// the reader callback.
        /// </summary>
        [Guid("6D7CDC70-9888-11D3-8EDC-00C04F6109CF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IWMStatusCallback
        {
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int OnStatus([In] int Status, [In, MarshalAs(UnmanagedType.Error)] int hr, [In] AttrDataType dwType, [In] IntPtr pValue, [In] IntPtr pvContext);
        }

        /// <summary>
        /// Creates the synchronous reader, which hands out samples on demand through GetNextSample
        /// instead of through callbacks.
        /// </summary>
        [DllImport("WMVCore.dll")]
        public static extern int WMCreateSyncReader(IntPtr pUnkCert, Rights dwRights, out IWMSyncReader ppSyncReader);

        [Guid("9397F121-7705-4DC9-B049-98B698188414"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IWMSyncReader
        {
            /// <summary>
            /// Opens the file by name and finishes before returning, unlike the asynchronous
            /// reader's Open.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Open([In] string pwszFilename);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Close();

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetRange([In] long cnsStartTime, [In] long cnsDuration);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetRangeByFrame([In] short wStreamNum, [In] long qwFrameNumber, [In] long cFramesToRead);

            /// <summary>
            /// Stream number 0 takes the next sample from any selected stream, and pwStreamNum then
            /// reports which stream it came from. A failed HRESULT, as at the end of the content,
            /// returns no buffer and ends a read loop.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetNextSample([In] short wStreamNum, out INSSBuffer ppSample, out long pcnsSampleTime, out long pcnsDuration, out int pdwFlags, out int pdwOutputNum, out short pwStreamNum);

            /// <summary>
            /// pwStreamNumbers holds cStreamCount stream numbers; pSelection points to a matching
            /// native array with one selection value per stream.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetStreamsSelected([In] short cStreamCount, [In, MarshalAs(UnmanagedType.LPArray)] short[] pwStreamNumbers, [In] IntPtr pSelection);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetStreamSelected([In] short wStreamNum, out IntPtr pSelection);

            /// <summary>
            /// With fCompressed true the stream's samples come back undecoded; UnmanagedType.Bool
            /// marshals the flag as a 4-byte Win32 BOOL.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetReadStreamSamples([In] short wStreamNum, [In, MarshalAs(UnmanagedType.Bool)] bool fCompressed);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetReadStreamSamples([In] short wStreamNum, [MarshalAs(UnmanagedType.Bool)] out bool pfCompressed);

            /// <summary>
            /// Uses the same in-out length convention as the header attribute getters: pcbLength
            /// carries the buffer size in and the value size out.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetOutputSetting([In] int dwOutputNum, [In] string pszName, out AttrDataType pType, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] pValue, ref short pcbLength);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetOutputSetting([In] int dwOutputNum, [In] string pszName, [In] AttrDataType Type, [In, MarshalAs(UnmanagedType.LPArray)] byte[] pValue, [In] short cbLength);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetOutputCount(out int pcOutputs);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetOutputProps([In] int dwOutputNum, out IntPtr ppOutput);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetOutputProps([In] int dwOutputNum, [In] IntPtr pOutput);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetOutputFormatCount([In] int dwOutputNum, out int pcFormats);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetOutputFormat([In] int dwOutputNum, [In] int dwFormatNum, out IntPtr ppProps);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetOutputNumberForStream([In] short wStreamNum, out int pdwOutputNum);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetStreamNumberForOutput([In] int dwOutputNum, out short pwStreamNum);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetMaxOutputSampleSize([In] int dwOutput, out int pcbMax);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetMaxStreamSampleSize([In] short wStream, out int pcbMax);

            /// <summary>
            /// Reads from a COM IStream instead of a file name, so content can come from memory or
            /// any stream wrapper.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int OpenStream([In] UCOMIStream pStream);
        }
    }
}
