// Stands in for OLE's object persistence of Word's OLE controls (ole32 OleSave into a structured storage):
// the object data that Word's RTF carries for a play control.
using System;
using System.IO;
using System.Text;
using OpenMcdf;
using WelroRex;

namespace Microsoft.Office.Interop.Word
{
    internal static class ObjectStorage
    {
        /// <summary>The play control's registered ProgID, which Word writes as the object's class.</summary>
        internal const string RtfClassName = "CALRAFENPlayCtrl.CALRAFENPlayCtrlCtrl.1";

        /// <summary>
        /// OLE1 EmbeddedObject (version 0x0501, format 2, class name, empty topic and item, native data) whose
        /// native data is a compound file: root CLSID = the control's class, stream "Contents" = the control's
        /// properties (Time as 8 bytes, then Name as a length-prefixed UTF-8 string).
        /// </summary>
        internal static byte[] Ole1Object(OLEFormat ole)
        {
            var storage = new MemoryStream();
            using (var root = RootStorage.Create(storage, OpenMcdf.Version.V3, StorageModeFlags.LeaveOpen))
            {
                root.CLSID = new Guid(ole.m_clsid);
                var ctrl = ole.Object as IHCPlayControl;
                using (var contents = new BinaryWriter(root.CreateStream("Contents"), Encoding.UTF8))
                {
                    contents.Write(ctrl?.Time ?? 0);
                    contents.Write(ctrl?.Name ?? string.Empty);
                }
            }
            var ole1 = new MemoryStream();
            using (var w = new BinaryWriter(ole1))
            {
                w.Write(0x00000501);
                w.Write(2);
                w.Write(RtfClassName.Length + 1);
                w.Write(Encoding.ASCII.GetBytes(RtfClassName + "\0"));
                w.Write(0);
                w.Write(0);
                w.Write((int)storage.Length);
                w.Write(storage.ToArray());
            }
            return ole1.ToArray();
        }
    }
}
