// Interop of the Acrobat type library (Acrobat's IAC automation, outside the product and not served
// on NuGet), as tlbimp writes it: the classes and members UseAdobeAcrobat calls. The CLSIDs are
// AcroExch.App's and AcroExch.AVDoc's; the interface IIDs could not be checked against the library here.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Acrobat
{
  [ComImport, Guid("85DE1C44-2C66-101B-B02E-04021C009402"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface CAcroApp
  {
    bool CloseAllDocs();
    bool Hide();
    bool Exit();
  }

  [ComImport, Guid("72498820-3203-101B-B02E-04021C009402"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface CAcroAVDoc
  {
    bool Open(string szFullPath, string szTempTitle);
    bool Close(int bNoSave);
    object GetPDDoc();
  }

  [ComImport, Guid("FF76CB61-2E68-101B-B02E-04021C009402"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface CAcroPDDoc
  {
    bool Save(short nType, string szFullPath);
  }

  [ComImport, Guid("85DE1C45-2C66-101B-B02E-04021C009402"), ClassInterface(ClassInterfaceType.None)]
  public class AcroAppClass : CAcroApp
  {
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool CloseAllDocs();
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool Hide();
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool Exit();
  }

  [ComImport, Guid("72498821-3203-101B-B02E-04021C009402"), ClassInterface(ClassInterfaceType.None)]
  public class AcroAVDocClass : CAcroAVDoc
  {
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool Open(string szFullPath, string szTempTitle);
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool Close(int bNoSave);
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern object GetPDDoc();
  }
}
