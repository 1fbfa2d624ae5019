/*
 * Runs the configurator: it reads command-line switches, installs exception handlers and logging,
 * allows one instance through a named mutex, then runs the main form. While the form runs, a
 * stream is held open on Options.DeputiesFile with FileShare.Read, so other processes can only
 * read that file. Initialize chooses read-write or read-only access and records the result that
 * the form reads through ReadOnly. XmlLockFile and XmlUnlockFile reopen and release that stream,
 * and Main releases it when the form closes.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using NorvaLia;
using System.IO;
using Configurator.Properties;
using Microsoft.Win32;
using System.Diagnostics;

namespace Configurator
{
	static class Program
	{
		/// <summary>
		/// Set only by the /about and /media switches, and read through ShowAbout and ShowMedia.
		/// </summary>
		static bool _ShowAbout = false;
		static bool _ShowMedia = false;
		static MainForm _mainForm = null;
		static bool _isRecorderInstalled = false;
		static bool _isReadOnly = false;
		/// <summary>
		/// Shared across processes; the first process to create it counts as the running instance.
		/// </summary>
		static string APP_MUTEX_NAME = "XML_APP_MUTEX_1CA17863-B45A-46c7-8B23-12339BD1C6BA";
		static FileStream _xmlFile = null;
		static Mutex _mutex = null;
		/// <summary>
		/// Caption for the main form and every message box.
		/// </summary>
		static string _applicationName = Resources.ConfigCaptionBIS;

		static void DialErrMess(string Text)
		{
			OutToLog("DialErrMess: " + Text);
			MessageBox.Show(Text, _applicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}		
		
		static void CorrectRegistry()
		{
			try
			{
				using(EZ_Std.RegKey regKey = new EZ_Std.RegKey())
				{
					// A LoadBehavior value other than 3, for example 2, is logged and rewritten as
					// DWORD 3. A missing value reads as the default 3, so nothing is written.
					// Failures are only logged so startup goes on.
					if (regKey.OpenSubKey(Registry.CurrentUser, @"SOFTWARE\Microsoft\Office\Word\Addins\PelviVan.Connect", RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.QueryValues | System.Security.AccessControl.RegistryRights.SetValue))
					{
						int lb = (int)regKey.GetVal("LoadBehavior", 3);
						if (lb != 3)
						{
							Logger.OutputString("Error correcting: HKCU\\SOFTWARE\\Microsoft\\Office\\Word\\Addins\\PelviVan.Connect(LoadBehavior) = {0} - set 3", lb);
							regKey.SetVal("LoadBehavior", 3, RegistryValueKind.DWord);
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.OutputExceptionPnt(e, "P321V8FUP951AP3");
			}
		}
		
		/// <summary>
		/// Main entry point
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// Switches are matched without regard to case and unknown ones are ignored.
			// "/unregserver" in any position ends the program before any setup.
			for (int i = 0; i < args.Length; i++)
			{
				if (0 == string.Compare(args[i], "/unregserver", StringComparison.OrdinalIgnoreCase))
				{
					return;
				}
				else if (0 == string.Compare(args[i], "/about", StringComparison.OrdinalIgnoreCase))
				{
					_ShowAbout = true;
				}
				else if (0 == string.Compare(args[i], "/media", StringComparison.OrdinalIgnoreCase))
				{
					_ShowMedia = true;
				}
			}
			
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			AppDomain.CurrentDomain.UnhandledException += Application_UnhandledException;
			Application.ThreadException += Application_ThreadException;
			// With CatchException, exceptions on the UI thread go to Application_ThreadException
			// and do not end the process.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			
			Logger.InitLogger("CF");
			
			// A false result means another instance is running or the file could not be opened, so
			// no form is shown.
			if (!Initialize())
			{
				return;
			}
			
			_mainForm = new MainForm();
			_mainForm.Text = ApplicationName;

			CorrectRegistry();
			
			OutToLog("Start pending...");
			Application.Run(_mainForm);
			OutToLog("New settings:\r\n");
			// For debug
			Logger.OutputStringNoTime(EZ_Std.RegTreeForPrint(Registry.LocalMachine, "Software\\NorvaLia\\CALRAFEN", "", 100));
			Logger.OutputStringNoTime(EZ_Std.RegTreeForPrint(Registry.CurrentUser, "Software\\NorvaLia\\CALRAFEN", "", 100));
			OutToLog("Application stopped.");
			// Releases the file lock once the form has closed.
			XmlUnlockFile();
		}

		public static void OutToLog(string message) { Logger.OutputString(message); }
		public static void OutToLog(string format, object[] args) { Logger.OutputString(format, args); }
		
		static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			Logger.OutputExceptionPnt(e.Exception, "TYZU6A8WMLLAXK5L");
			DialErrMess(e.Exception.Message);
		}

		/// <summary>
		/// ExceptionObject need not be an Exception, so ToString is the fallback. The outer catch
		/// still shows a message if logging fails.
		/// </summary>
		static void Application_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			string messG = "!!! AppDomain.CurrentDomain.UnhandledException !!!";
			try
			{
				Logger.OutputString(messG);
				object eI = (e.ExceptionObject);
				Exception eX = eI as Exception;
				if (eX != null)
				{
					Logger.OutputExceptionPnt(eX, "UYWJNFCSJEM6I5NL");
				}
				else
				{
					Logger.OutputString(eI.ToString());
				}
				DialErrMess(messG + "\n\n" + eI.ToString());
			}
			catch (Exception ee)
			{
				DialErrMess(messG + "\n\n---Internal exception---\n" + ee.ToString());
			}
		}
		
		public static bool ReadOnly { get { return _isReadOnly; } }
		public static bool IsRecorderInstalled { get { return _isRecorderInstalled; } }
		public static bool ShowAbout { get { return _ShowAbout; } }
		public static bool ShowMedia { get { return _ShowMedia; } }
		public static MainForm MainWindow { get { return _mainForm; } }

		private static bool Initialize()
		{
			bool createdNew = false;
			try
			{
				// If the constructor throws, createdNew stays false and this process acts as a
				// second instance.
				_mutex = new Mutex(true, APP_MUTEX_NAME, out createdNew);
			}
			catch(Exception)
			{
			}

			// Without /about, the user gets an error and the other process's window is brought
			// forward. With /about, 0x501 is sent to that window instead.
			if (!createdNew)
			{
				if (!_ShowAbout)
				{
					MessageBoxEx.Show(null, Resources.MultipleInstance, ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				
				Process currentProcess = Process.GetCurrentProcess();
				foreach(Process proc in Process.GetProcessesByName(currentProcess.ProcessName))
				{
					if (proc.Id != currentProcess.Id)
					{
						NativeMethods.SetForegroundWindow(proc.MainWindowHandle);
						if (!_ShowAbout) break;
						NativeMethods.SendMessage(proc.MainWindowHandle, /*WM_USER + 0x101*/0x501, (IntPtr)0, (IntPtr)0);
						break;
					}
				}
				return false;
			}
			
			_isRecorderInstalled = Options.IsRecorderInstalled();
			_isReadOnly = Options.IsSettingsReadOnly();
			
			if (IsRecorderInstalled)
			{
				try
				{
					// The exact-type checks below send FileNotFoundException, a subclass of
					// IOException, to the error branch and not to the read-only retry.
					_xmlFile = new FileStream(Options.DeputiesFile, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
				}
				catch (Exception e)
				{
					// Check for File is in use or Path to the file is not permitted
					if (e.GetType() == typeof(IOException) || e.GetType() == typeof(UnauthorizedAccessException))
					{
						try
						{
							// A successful read-only open forces ReadOnly on, whatever
							// IsSettingsReadOnly returned.
							_xmlFile = new FileStream(Options.DeputiesFile, FileMode.Open, FileAccess.Read, FileShare.Read);
							_isReadOnly = true;
						}
						catch (Exception ee)
						{
							// Literal "\n" sequences in the resource become real line breaks
							// before the exception message is formatted in.
							string message = string.Format(Resources.ConfigErrorFile.Replace("\\n", "\n"), ee.Message);
							MessageBox.Show(null, message, ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
							return false;
						}
					}
					else
					{
						string message = string.Format(Resources.ConfigErrorFile.Replace("\\n", "\n"), e.Message);
						MessageBox.Show(null, message, ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
				}
			}
			
			// When the recorder is not installed, no file is opened and _xmlFile stays null.
			return true;
		}

		public static void XmlLockFile()
		{
			try
			{
				// A failed open is only logged and leaves _xmlFile unchanged.
				_xmlFile = new FileStream(Options.DeputiesFile, FileMode.Open, ReadOnly ? FileAccess.Read : FileAccess.ReadWrite, FileShare.Read);
			}
			catch (Exception e)
			{
				Logger.OutputExceptionPnt(e, "HX4SKZUK4U9PSPUY");
			}
		}

		public static void XmlUnlockFile()
		{
			try
			{
				if (_xmlFile != null)
				{
					_xmlFile.Close();
				}
			}
			catch (Exception e)
			{
				Logger.OutputExceptionPnt(e, "ITMKW5HTYJ2G7GW5");
			}
			finally
			{
				// Runs even if Close throws, so a later XmlLockFile starts from null.
				_xmlFile = null;
			}
		}
		
		public static string ApplicationName
		{
			get { return _applicationName; }
		}
	}
}
