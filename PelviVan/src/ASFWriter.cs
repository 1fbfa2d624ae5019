/*
 * Wraps one COM object made through a factory and forwards file open, marker insertion, the export
 * check and file close to it. Create must succeed before the forwarding members are used. Done
 * releases the COM reference and clears the field, so Create can later build a new instance. Each
 * forwarding member catches any exception from the COM call and logs it, then returns false or
 * simply returns instead of passing the exception on.
 */
using System;
using System.Windows.Forms;

namespace PelviVan
{
    class ASFWriter
    {
        /// <summary>
        /// Holds the COM instance; null means it has not been created yet or has already been
        /// released by Done.
        /// </summary>
        BraleNex.BraleNex m_asfWriter = null;
        public void Done()
        {
            if (m_asfWriter != null)
            { // remember to free our resources
                try
                {
                    // Drops the runtime wrapper's reference so the COM server can free itself
                    // without waiting for garbage collection.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_asfWriter);
                }
                catch (Exception e)
                {
                    NorvaLia.Logger.OutputExceptionPnt(e, "KYR6ZPF394TEXT8J");
                }
                // Cleared even when the release throws, so a later Create starts fresh.
                m_asfWriter = null;
            }
        }

        public bool Create()
        {
            NorvaLia.Logger.OutputString("ASFWriter.Create.Enter.");

            NorvaLia.Logger.Assert("T90X6NSHW9MZQU2G", m_asfWriter == null);
            // An existing instance is kept and reported as success instead of being replaced.
            if (null != m_asfWriter) { return true; }

            try
            {
                m_asfWriter = NorvaLia.CALRAFEN.ComServer.Create<BraleNex.BraleNex>(typeof(BraleNex.BraleNexClass).GUID, () => new BraleNex.BraleNexClass());
            }
            catch (Exception e)
            {
                NorvaLia.Logger.OutputExceptionPnt(e, "9EFFNG2AERWI2VMX");
                // The user sees an error box and the caller gets false, while the field stays
                // null.
                Utils.ShowMessageBox(MessageBoxIcon.Error, Properties.Resources.ASFErrorLoadApp, "DCR2 Converter");
                return false;
            }
            NorvaLia.Logger.OutputString("ASFWriter.Create.Done.");
            return true;
        }

        public void CloseAsfFile()
        {
            try
            {
                m_asfWriter.CloseAsfFile();
            }
            catch (Exception e)
            {
                NorvaLia.Logger.OutputExceptionPnt(e, "EK3X263ZR932HGV7");
            }
        }

        public bool OpenAsfFileForEdit(string fn)
        {
            try
            {
                return m_asfWriter.OpenAsfFileForEdit(fn);
            }
            catch (Exception e)
            {
                NorvaLia.Logger.OutputExceptionPnt(e, "UW7EY8DJF853M8ZR");
            }
            // False covers both a refused open and an exception thrown by the COM call.
            return false;
        }

        internal bool IsExportEnabled
        {
            get
            {
                try
                {
                    return m_asfWriter.IsExportEnabled;
                }
                catch (Exception e)
                {
                    NorvaLia.Logger.OutputExceptionPnt(e, "GJY9G79XWGWKY7YS");
                }
                return false;
            }
        }

        internal bool AddMarkerToAsf(double markerPos, String markerName)
        {
            try
            {
                return m_asfWriter.AddMarkerToAsf(markerPos, markerName);
            }
            catch (Exception e)
            {
                NorvaLia.Logger.OutputExceptionPnt(e, "ZZA46TXWHMVJWBC2");
            }
            return false;
        }
    }
}
