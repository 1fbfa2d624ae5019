#pragma warning disable 1591

namespace BraleNex
{
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System;
    
    
    /// <summary>
    /// DispInterface IBraleNexEvents
    /// </summary>
    [ComImport()]
    [Guid("9D306576-475C-4F02-B9A8-B34E84E91107")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface IBraleNexEvents
    {
        
        /// <summary>
        /// The component raises this with a result string and a success flag; the signature must
        /// stay equal to IBraleNexEvents_OnMediaFormatCloseEventHandler, because the sink helper
        /// passes both arguments straight through.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnMediaFormatClose([In] [MarshalAs(UnmanagedType.BStr)] string bsResult, [In] bool bIsOk);
        
        /// <summary>
        /// The component reports progress through DispId 2, and the sink helper hands the int to
        /// its delegate unchanged.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnConvertPositionChanged([In] int llPercent);
    }
    
    /// <summary>
    /// ComVisible(false) keeps this delegate type out of what COM sees; it only gives managed
    /// handlers a typed slot in the sink helper.
    /// </summary>
    [ComVisible(false)]
    public delegate void IBraleNexEvents_OnMediaFormatCloseEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string bsResult, [In] bool bIsOk);

    [ComVisible(false)]
    public delegate void IBraleNexEvents_OnConvertPositionChangedEventHandler([In] int llPercent);

    /// <summary>
    /// Sink helper is provided to simplify event handling.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class IBraleNexEvents_SinkHelper : IBraleNexEvents
    {
        /// <summary>
        /// A null value means no handler is attached, and the matching event call is then accepted
        /// and dropped.
        /// </summary>
        public IBraleNexEvents_OnMediaFormatCloseEventHandler m_OnMediaFormatCloseDelegate;

        public IBraleNexEvents_OnConvertPositionChangedEventHandler m_OnConvertPositionChangedDelegate;

        /// <summary>
        /// Set to zero by the constructor; no other code in this file reads or changes it.
        /// </summary>
        public int m_dwCookie;

        public void OnMediaFormatClose(string bsResult, bool bIsOk)
        {
            // The null check lets the component raise the event before any handler is attached
            // without throwing a NullReferenceException inside the COM callback.
            if (m_OnMediaFormatCloseDelegate != null)
            {
                m_OnMediaFormatCloseDelegate(bsResult, bIsOk);
                return;
            }
        }

        public void OnConvertPositionChanged(int llPercent)
        {
            // Same pattern as OnMediaFormatClose: forward the value if a delegate is set,
            // otherwise do nothing.
            if (m_OnConvertPositionChangedDelegate != null)
            {
                m_OnConvertPositionChangedDelegate(llPercent);
                return;
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can create a sink; each new sink starts with no
        /// handlers and a zero cookie until its fields are assigned.
        /// </summary>
        internal IBraleNexEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnMediaFormatCloseDelegate = null;
            m_OnConvertPositionChangedDelegate = null;
        }
    }
    
    
    /// <summary>
    /// DispInterface IBraleNex
    /// </summary>
    [ComImport()]
    [Guid("1364F077-F046-4C18-AB9C-CEC09A24523A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public partial interface IBraleNex
    {
        
        /// <summary>
        /// DispIds are matched by number over IDispatch, not by order or name, so each must stay
        /// equal to the one on the matching BraleNexClass member.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        bool ConvertDcr([MarshalAs(UnmanagedType.BStr)] string sDestFile, bool bCreateAVI);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        bool OpenAsfFileForEdit([MarshalAs(UnmanagedType.BStr)] string sFileName);
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        void CloseAsfFile();
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        bool AddMarkerToAsf(double dMarkerPos, [MarshalAs(UnmanagedType.BStr)] string sMarkerName);
        
        /// <summary>
        /// The DispIds go from 5 to 7 and later from 11 to 14; they must keep these exact values,
        /// so renumbering to close the gaps would send calls to the wrong methods.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        void UnusedMethod5();
        
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        void StopConvertation();
        
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        bool HasVideo([MarshalAs(UnmanagedType.BStr)] string sFileName);
        
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        bool OpenDCRFile([MarshalAs(UnmanagedType.BStr)] string sFileName);
        
        /// <summary>
        /// Two 32-bit ints named as high and low halves; if a 64-bit value is split that way,
        /// 5,000,000,000 becomes lHigh 1 and lLow 705,032,704 (5,000,000,000 minus 4,294,967,296).
        /// The position and offset come back through the out parameters.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        bool GetPosFromTime(int lHigh, int lLow, out double pdPos, out int plOffset);
        
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        void CloseDCRFile();
        
        /// <summary>
        /// Seven values come back by reference through out parameters, and the bool result is
        /// returned alongside them; piHasVideo is an int here, unlike the bool that HasVideo
        /// returns.
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        bool GetDcrFileParameters([MarshalAs(UnmanagedType.BStr)] string sFileName, out int piHasVideo, out int piWidth, out int piHeight, out int piFPS, out int piWmaSmPS, out int piWmaBiPS);
        
        /// <summary>
        /// Both paths are passed as BSTRs, which the marshaller allocates for the call and frees
        /// after it returns.
        /// </summary>
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        bool PrepareMP4ForInet([MarshalAs(UnmanagedType.BStr)] string sInFile, [MarshalAs(UnmanagedType.BStr)] string sOutFile);
    }

    /// <summary>
    /// Coclass binding: creating it goes through COM activation, and ComSourceInterfaces names
    /// IBraleNexEvents as the outgoing interface, which the runtime uses to wire up the
    /// IBraleNexEvents_Event events.
    /// </summary>
    [ComImport()]
    [Guid("EA27FDED-EB68-48FE-9E5E-931F3C561DA9")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("BraleNex.IBraleNexEvents\0\0")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public partial class BraleNexClass : IBraleNex, BraleNex, IBraleNexEvents_Event
    {   
        // IBraleNex methods
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        public virtual extern bool ConvertDcr([MarshalAs(UnmanagedType.BStr)] string sDestFile, bool bCreateAVI);
        
        /// <summary>
        /// Like every member of this class, it is extern with InternalCall and
        /// MethodCodeType.Runtime: there is no managed body, and the CLR supplies one that forwards
        /// the call to the COM object.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        public virtual extern bool OpenAsfFileForEdit([MarshalAs(UnmanagedType.BStr)] string sFileName);
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        public virtual extern void CloseAsfFile();
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        public virtual extern bool AddMarkerToAsf(double dMarkerPos, [MarshalAs(UnmanagedType.BStr)] string sMarkerName);
        
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        public virtual extern void UnusedMethod5();
        
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        public virtual extern void StopConvertation();
        
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        public virtual extern bool HasVideo([MarshalAs(UnmanagedType.BStr)] string sFileName);

        /// <summary>
        /// The DispId and parameter list must match the IBraleNex declaration, because a call on
        /// the interface and a call on the class must reach the same component method.
        /// </summary>
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]        
        [PreserveSig()]
        public virtual extern bool OpenDCRFile([MarshalAs(UnmanagedType.BStr)] string sFileName);
        
        /// <summary>
        /// The out double and out int are written by the component and copied back to the caller's
        /// variables when the call returns.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]        
        [PreserveSig()]
        public virtual extern bool GetPosFromTime(int lHigh, int lLow, out double pdPos, out int plOffset);
        
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]        
        [PreserveSig()]
        public virtual extern void CloseDCRFile();

        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]        
        [PreserveSig()]
        public virtual extern bool GetDcrFileParameters([MarshalAs(UnmanagedType.BStr)] string sFileName, out int piHasVideo, out int piWidth, out int piHeight, out int piFPS, out int piWmaSmPS, out int piWmaBiPS);

        /// <summary>
        /// As with the other members, the DispId is the only thing that links this method to the
        /// component, so a change of name leaves the call working and a change of number does not.
        /// </summary>
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]        
        [PreserveSig()]
        public virtual extern bool PrepareMP4ForInet([MarshalAs(UnmanagedType.BStr)] string sInFile, [MarshalAs(UnmanagedType.BStr)] string sOutFile);
    }
}
#pragma warning restore 1591
