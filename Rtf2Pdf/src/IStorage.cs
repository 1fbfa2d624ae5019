/*
 * Declares the COM structured-storage interface IStorage so managed code can create, open, copy,
 * move, rename, delete and commit streams and sub-storages on a native storage object. Both
 * interfaces derive from IUnknown, so the runtime binds each method by its position in the
 * declaration, and the member order must match the native vtable. IEnumSTATSTG is declared with no
 * members, so an enumerator returned by EnumElements can be held and released but not walked
 * through this declaration.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace NorvaLia
{
    /// <exclude/>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000000b-0000-0000-C000-000000000046")]
    public interface IStorage
    {
        /// <summary>
        /// Each method returns void, so a failing HRESULT from the native call surfaces as an
        /// exception rather than as a return code. Element names are marshaled as null-terminated
        /// UTF-16 strings.
        /// </summary>
        void CreateStream([MarshalAs(UnmanagedType.LPWStr)] string pwszName,
                          int grfMode,
                          int reserved1,
                          int reserved2,
                          out IStream ppstm);

        void OpenStream([MarshalAs(UnmanagedType.LPWStr)] string pwszName,
                        IntPtr reserved1,
                        int grfMode,
                        int reserved2,
                        out IStream ppstm);

        void CreateStorage([MarshalAs(UnmanagedType.LPWStr)] string pwszName,
                           int grfMode,
                           int reserved1,
                           int reserved2,
                           out IStorage ppstg);

        void OpenStorage([MarshalAs(UnmanagedType.LPWStr)] string pwszName,
                         IStorage pstgPriority,
                         int grfMode,
                         IntPtr snbExclude,
                         int reserved,
                         out IStorage ppstg);

        /// <summary>
        /// The exclusion list is a count plus a Guid passed by reference, so excluding nothing
        /// means passing a count of zero with any Guid.
        /// </summary>
        void CopyTo(int ciidExclude,
                    ref Guid rgiidExclude,
                    IntPtr snbExclude,
                    IStorage pstgDest);

        void MoveElementTo([MarshalAs(UnmanagedType.LPWStr)] string pwszName,
                           IStorage pstgDest,
                           [MarshalAs(UnmanagedType.LPWStr)] string pwszNewName,
                           int grfFlags);

        void Commit(int grfCommitFlags);

        void Revert();

        void EnumElements(int reserved1,
                          int reserved2,
                          int reserved3,
                          out IEnumSTATSTG ppenum);

        void DestroyElement([MarshalAs(UnmanagedType.LPWStr)] string pwszName);

        void RenameElement([MarshalAs(UnmanagedType.LPWStr)] string pwszOleName,
                           [MarshalAs(UnmanagedType.LPWStr)] string pwszNewName);

        void SetElementTimes([MarshalAs(UnmanagedType.LPWStr)] string pwszName,
                             System.Runtime.InteropServices.ComTypes.FILETIME pctime,
                             System.Runtime.InteropServices.ComTypes.FILETIME patime,
                             System.Runtime.InteropServices.ComTypes.FILETIME pmtime);

        void SetClass(ref Guid clsid);

        void SetStateBits(int grfStateBits, int grfMask);

        /// <summary>
        /// The flag controls how much of the returned STATSTG is filled, for example whether the
        /// element name is included.
        /// </summary>
        void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag);
    }

    /// <exclude/>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000000d-0000-0000-C000-000000000046")]
    public interface IEnumSTATSTG
    {
    }
}
