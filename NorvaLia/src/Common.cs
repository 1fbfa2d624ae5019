using System;
using System.Windows.Forms;

namespace NorvaLia
{
    /// <summary>
    /// Recursion counter of a block, used through CheckRecursEnter.
    /// </summary>
    public interface IRecursCnt
    {
        /// <summary>
        /// Enters a level; 1 means the first entry.
        /// </summary>
        int IncrCnt();
        int DecrCnt();
        void SetBlockName(string sBlockName);
        string GetBlockName();
    }

    /// <summary>
    /// One motion action of ActionList; sorted by name.
    /// </summary>
    public class Action : IComparable
    {
        public Action(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }

        int IComparable.CompareTo(object obj)
        {
            return Name.CompareTo(((Action)obj).Name);
        }
    }

    public static class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return owner == null ? MessageBox.Show(text, caption, buttons, icon) : MessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}

namespace NorvaLia.AutomatizationForms
{
    /// <summary>
    /// Raised when an automatization form closes: its text result, whether OK was chosen, and the
    /// time the form was opened for.
    /// </summary>
    public delegate void FormClose(string result, bool isOK, ulong timeLocal);
}

namespace NorvaLia.CALRAFEN
{
    public static class ComServer
    {
        /// <summary>
        /// Creates the COM object of clsid: the managed class registered under
        /// HKCR\CLSID\{clsid}\InprocServer32 (values Class and CodeBase) when there is one, else
        /// through newObject (the usual new XClass()).
        /// </summary>
        public static T Create<T>(Guid clsid, Func<T> newObject) where T : class
        {
            string sKey = @"CLSID\{" + clsid.ToString().ToUpperInvariant() + @"}\InprocServer32";
            string sClass = (string)EZ_Std.RegKey.GetVal(Microsoft.Win32.Registry.ClassesRoot, sKey, "Class", null);
            string sCodeBase = (string)EZ_Std.RegKey.GetVal(Microsoft.Win32.Registry.ClassesRoot, sKey, "CodeBase", null);
            if (sClass == null || sCodeBase == null)
            {
                // Registered nowhere, the class fails as CoCreateInstance does.
                using (var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"CLSID\{" + clsid.ToString().ToUpperInvariant() + "}"))
                    if (key == null)
                        throw new System.Runtime.InteropServices.COMException("Class not registered", unchecked((int)0x80040154));
                return newObject();
            }
            return (T)System.Reflection.Assembly.LoadFrom(sCodeBase).CreateInstance(sClass);
        }
    }
}
