using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NorvaLia;
using PeldaNo;
using WelroRex;
using Word = Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Core;

[assembly: InternalsVisibleTo("Tests")]

namespace PelviVan
{
	/// <summary>
	/// The add-in's central object. Connect creates it and joins it to Word at start-up; the
	/// ribbon, the command bar and Word's macros (MacrosWindow) reach it through
	/// Globals.ThisAddIn.
	/// </summary>
	internal partial class Addin
	{
		/// <summary>
		/// Set first thing in DisconnectFromWord; recorder events arriving after it are dropped.
		/// </summary>
		internal volatile bool m_inFinalize;
		private Word.Application m_wordAppl;
		private ToolbarBase m_toolbar;
		private Mutex m_instanceMutex;
		private MacrosWindow m_macrosWindow;
		private readonly Recorder m_recorder = new Recorder();
		private readonly Player m_player = new Player();
		private ASFWriter m_asfWriter;
		private readonly Dictionary<Word.Document, DocumentState> m_docStates = new Dictionary<Word.Document, DocumentState>();
		private DocumentState m_activeState;

		/// <summary>
		/// The recorder's play states (GetPlayState).
		/// </summary>
		private const int PlayStopped = 0xFF00;
		private const int PlayStarted = 0xFF01;
		private const int PlayPaused = 0xFF02;

		/// <summary>
		/// The document variable holding the document's recording.
		/// </summary>
		private const string MediaFileVar = "LMRS_MediaFile";

		internal Word.Application WordAppl
		{
			get { return m_wordAppl; }
		}

		/// <summary>
		/// Only one add-in may own the command window of Word's macros. The named mutex is held
		/// until DisconnectFromWord.
		/// </summary>
		internal bool CheckSingleInstance()
		{
			bool createdNew;
			m_instanceMutex = new Mutex(false, "PelviVan.Connect." + MacrosWindow.MessageWindowName, out createdNew);
			if (!createdNew)
			{
				Logger.OutputString("Another add-in instance is running.");
				m_instanceMutex.Close();
				m_instanceMutex = null;
			}
			return createdNew;
		}

		/// <summary>
		/// False when the add-in can't work with this Word; Connect then disconnects it.
		/// </summary>
		internal bool ConnectToWord(object application, ToolbarBase toolbar)
		{
			using (new Logger.OutputEnterLeave("Addin.ConnectToWord", null, null))
			{
				try
				{
					m_wordAppl = (Word.Application)application;
					m_toolbar = toolbar;
					Globals.ThisAddIn = this;
					// Hot keys set in the Configurator are read at Word's start, before the
					// tooltips showing them are built.
					Globals.m_HotKeys.ReadFromReg();
					m_toolbar.CreateToolbar();
					// Either may be missing; the commands needing it stay disabled then.
					if (Recorder.IsInstalled) m_recorder.Create();
					// Without the recorder the player plays, and its play state is followed instead.
					if (Player.IsInstalled && m_player.Create() && !m_recorder.IsPresent)
					{
						m_player.OnPlStatusChanged += status => { if (!m_inFinalize) RecorderPlayStateChanged(status); };
					}
					try
					{
						m_macrosWindow = new MacrosWindow(this);
					}
					catch (Exception ex)
					{
						// Without the window Word's macros can't reach the add-in; the ribbon
						// and the command bar still work.
						Logger.OutputExceptionPnt(ex, "W4KQ8ZD2MNHT6XRA");
					}
					m_wordAppl.DocumentChange += WordAppl_DocumentChange;
					RefreshActiveDocument();
					return true;
				}
				catch (Exception ex)
				{
					Logger.OutputExceptionPnt(ex, "B7VNC3JQ9LXE2SUP");
				}
				return false;
			}
		}

		/// <summary>
		/// Also called after a failed start-up, so every part may be missing.
		/// </summary>
		internal void DisconnectFromWord()
		{
			using (new Logger.OutputEnterLeave("Addin.DisconnectFromWord", null, null))
			{
				m_inFinalize = true;
				try
				{
					if (m_wordAppl != null)
					{
						m_wordAppl.DocumentChange -= WordAppl_DocumentChange;
					}
					if (m_toolbar != null)
					{
						m_toolbar.SaveBarPosition();
						m_toolbar.Destroy();
					}
					if (m_macrosWindow != null)
					{
						m_macrosWindow.DestroyHandle();
					}
					m_recorder.Done();
					m_player.Done();
					if (m_asfWriter != null) m_asfWriter.Done();
				}
				catch (Exception ex)
				{
					Logger.OutputExceptionPnt(ex, "H2RMX6TF8ZCQ4KWD");
				}
				if (m_instanceMutex != null)
				{
					m_instanceMutex.Close();
					m_instanceMutex = null;
				}
				// A second instance refused by CheckSingleInstance leaves the first one's
				// reference alone.
				if (Globals.ThisAddIn == this)
				{
					Globals.ThisAddIn = null;
				}
				m_macrosWindow = null;
				m_toolbar = null;
				m_wordAppl = null;
				m_docStates.Clear();
				m_activeState = null;
			}
		}

		/// <summary>
		/// Word raises it when a document is opened, created, activated or closed.
		/// </summary>
		private void WordAppl_DocumentChange()
		{
			RefreshActiveDocument();
			m_toolbar.OnWindowActivate();
			Word.Document doc = ActiveDocument;
			if (doc != null)
			{
				GetDocState(doc).m_isToolbarInited = true;
			}
		}

		/// <summary>
		/// Null when Word has no document (Word's ActiveDocument throws then).
		/// </summary>
		private Word.Document ActiveDocument
		{
			get
			{
				try
				{
					return m_wordAppl.ActiveDocument;
				}
				catch (COMException)
				{
					return null;
				}
			}
		}

		private DocumentState GetDocState(Word.Document doc)
		{
			DocumentState state;
			if (!m_docStates.TryGetValue(doc, out state))
			{
				state = new DocumentState();
				m_docStates.Add(doc, state);
				// The play controls the document holds report their clicks to the add-in.
				foreach (Word.InlineShape shape in doc.InlineShapes)
				{
					if (Globals.IsHCControl(shape))
					{
						ConnectControl(shape.OLEFormat.Object as CALRAFENPlayCtrl);
					}
				}
			}
			return state;
		}

		/// <summary>
		/// The recording of the active document, empty when it has none.
		/// </summary>
		private string MediaFile
		{
			get
			{
				string file;
				return ActiveDocument != null && GetVariable(MediaFileVar, out file) ? file : string.Empty;
			}
		}

		/// <summary>
		/// A variable of the active document; false when it has none of that name (Word throws
		/// for a missing name).
		/// </summary>
		internal bool GetVariable(string name, out string value)
		{
			foreach (Word.Variable variable in m_wordAppl.ActiveDocument.Variables)
			{
				if (variable.Name == name)
				{
					value = variable.Value;
					return true;
				}
			}
			value = null;
			return false;
		}

		private void SetVariable(string name, string value)
		{
			foreach (Word.Variable variable in m_wordAppl.ActiveDocument.Variables)
			{
				if (variable.Name == name)
				{
					variable.Value = value;
					return;
				}
			}
			object v = value;
			m_wordAppl.ActiveDocument.Variables.Add(name, ref v);
		}

		/// <summary>
		/// Remembers the recording in the active document; the edit box shows it.
		/// </summary>
		private void SetMediaFile(string fileName)
		{
			if (ActiveDocument != null)
			{
				SetVariable(MediaFileVar, fileName);
			}
			RefreshActiveDocument();
		}

		/// <summary>
		/// The recorder plays when there is one, else the player; both report it as the recorder's
		/// play states.
		/// </summary>
		private int PlayState
		{
			get
			{
				if (m_recorder.IsPresent) return m_recorder.PlayState;
				return m_player.IsPresent ? PlayStopped + m_player.State : PlayStopped;
			}
		}

		/// <summary>
		/// Opens the document's recording in the recorder (a new one when its file doesn't exist
		/// yet), else in the player, unless it is open there already.
		/// </summary>
		private bool OpenMedia()
		{
			string media = MediaFile;
			if (media.Length == 0)
			{
				return false;
			}
			if (m_recorder.IsPresent)
			{
				return m_recorder.FileName == media || (File.Exists(media) ? m_recorder.OpenFile(media) : m_recorder.NewFile(media));
			}
			return m_player.IsPresent && (m_player.FileName == media || m_player.OpenFile(media));
		}

		/// <summary>
		/// The position in seconds of a time stamp in the document's recording.
		/// </summary>
		private bool GetPosFromTime(ulong time, out double position)
		{
			int offset;
			position = 0;
			return OpenMedia() && (m_recorder.IsPresent ? m_recorder.GetPosFromTimeForPlay(time, out position, out offset) :
				m_player.GetPosFromTime(time, out position, out offset));
		}

		/// <summary>
		/// Now, or the time recorded at the playback position when the playback-time toggle is
		/// pressed, less the bookmark offset option; a Windows FILETIME as the recording keeps it.
		/// </summary>
		private bool GetTimeStamp(out ulong time)
		{
			time = (ulong)DateTime.Now.ToFileTime();
			if (m_toolbar.IsTimeFromPlayback &&
				!(m_recorder.IsPresent ? m_recorder.GetPlayTime(out time) : m_player.IsPresent && m_player.GetPlayTime(out time)))
			{
				return false;
			}
			time -= (ulong)Options.m_intOpts[OptionsValue.optBmOffsSec] * 10000000UL;
			return true;
		}

		/// <summary>
		/// A time stamp as the clock showed it, the date before the time when asked.
		/// </summary>
		private static string TimeText(ulong time, bool withDate)
		{
			DateTime local = DateTime.FromFileTime((long)time);
			return withDate ? local.ToShortDateString() + " " + local.ToLongTimeString() : local.ToLongTimeString();
		}

		private void ConnectControl(CALRAFENPlayCtrl control)
		{
			if (control != null)
			{
				control.OnNotify += PlayControl_OnNotify;
			}
		}

		/// <summary>
		/// A play control clicked in the document plays the recording from the control's time.
		/// </summary>
		private void PlayControl_OnNotify(object pControl, HCPlayControlNotifyCode code, ref int pParam)
		{
			if (m_inFinalize || code != HCPlayControlNotifyCode.ncClick)
			{
				return;
			}
			double position;
			if (!GetPosFromTime(((CALRAFENPlayCtrl)pControl).Time, out position))
			{
				Utils.ShowMessageBox(MessageBoxIcon.Error, Properties.Resources.ErrorOperationNotSupported);
				return;
			}
			if (m_recorder.IsPresent)
			{
				m_recorder.Position = position;
				m_recorder.Play();
			}
			else
			{
				m_player.Position = position;
				m_player.Play();
			}
		}

		/// <summary>
		/// Enables each button from the active document and the recorder's state. It runs before
		/// every click, so it never throws.
		/// </summary>
		internal void RefreshActiveDocument()
		{
			try
			{
				Word.Document doc = ActiveDocument;
				if (doc == null)
				{
					m_toolbar.DisableItems();
					m_toolbar.RefreshControls();
					return;
				}
				DocumentState state = GetDocState(doc);
				// The playback-time toggle is kept per document.
				if (state != m_activeState)
				{
					if (m_activeState != null)
					{
						m_activeState.m_isTimeFromPlayback = m_toolbar.m_timeFromPlayback;
					}
					m_toolbar.m_timeFromPlayback = state.m_isTimeFromPlayback;
					m_activeState = state;
				}
				state.m_isStateProtected = ActiveDocProtected;
				bool editable = !state.m_isStateProtected;
				int recState = m_recorder.RecordState;
				int playState = PlayState;
				bool recStopped = recState == (int)CALRAFENRecorderStates.stStopped;
				bool recording = recState == (int)CALRAFENRecorderStates.stRecorded;
				bool recPaused = recState == (int)CALRAFENRecorderStates.stPaused;
				string mediaFile = MediaFile;
				bool media = mediaFile.Length != 0;

				m_toolbar.EnableButton(ToolbarBase.BUTTON_RECSTART_ID, m_recorder.IsPresent && (recStopped || recPaused));
				m_toolbar.EnableButton(ToolbarBase.BUTTON_RECPAUSE_ID, m_recorder.IsPresent && recording);
				m_toolbar.EnableButton(ToolbarBase.BUTTON_RECSTOP_ID, m_recorder.IsPresent && (recording || recPaused));
				m_toolbar.EnableButton(ToolbarBase.BUTTON_PLAYSTART_ID, (m_recorder.IsPresent || m_player.IsPresent) && media && recStopped && playState != PlayStarted);
				m_toolbar.EnableButton(ToolbarBase.BUTTON_PLAYSTOP_ID, playState == PlayStarted || playState == PlayPaused);
				m_toolbar.EnableButton(ToolbarBase.BUTTON_FILENAME_ID, recStopped);
				// Without a recorder time stamps can come only from playback, so the toggle
				// stays pressed.
				m_toolbar.EnableButton(ToolbarBase.BUTTON_PLAYBACKTIME_ID, Recorder.IsInstalled);
				m_toolbar.EnableButton(ToolbarBase.BUTTON_ADDCONTROL_ID, editable);
				m_toolbar.EnableButton(ToolbarBase.BUTTON_JUMPNEXT_ID, editable);
				m_toolbar.EnableButton(ToolbarBase.BUTTON_PRINT_TIME_ID, editable);
				m_toolbar.EnableButton(ToolbarBase.BUTTON_ROLLCALL_ID, editable);
				m_toolbar.EnableButton(ToolbarBase.BUTTON_MOTION_ID, editable);
				m_toolbar.EnableButton(ToolbarBase.BUTTON_VOTE_ID, editable);
				m_toolbar.EnableButton(ToolbarBase.BUTTON_SAVECLEARDOC_ID, editable);
				m_toolbar.EnableButton(ToolbarBase.BUTTON_EXPORT_ID, editable && media && recStopped);
				m_toolbar.EnableButton(ToolbarBase.BUTTON_EXPORTPDF_ID, editable && media && recStopped);
				m_toolbar.SetButtonState(ToolbarBase.BUTTON_PLAYBACKTIME_ID, m_toolbar.IsTimeFromPlayback ?
					Office.MsoButtonState.msoButtonDown : Office.MsoButtonState.msoButtonUp);
				m_toolbar.SetStatus(Path.GetFileName(mediaFile), mediaFile);
				m_toolbar.RefreshControls();
			}
			catch (Exception ex)
			{
				Logger.OutputExceptionPnt(ex, "Q9DLF5XW3KTB7MCN");
			}
		}

		internal bool IsCurrDocToolbarInited()
		{
			Word.Document doc = ActiveDocument;
			return doc != null && GetDocState(doc).m_isToolbarInited;
		}

		internal bool ActiveDocProtected
		{
			get
			{
				Word.Document doc = ActiveDocument;
				return doc != null && doc.ProtectionType != Word.WdProtectionType.wdNoProtection;
			}
		}

		/// <summary>
		/// Word's major version, e.g. 12 for "12.0".
		/// </summary>
		internal int GetWordVer(bool bLog)
		{
			string version = m_wordAppl.Version;
			if (bLog)
			{
				Logger.OutputString("Word version {0}", version);
			}
			int major;
			int.TryParse(version.Split('.')[0], out major);
			return major;
		}

		/// <summary>
		/// Print-time mode "A" or "O"; the print-time screentips follow it.
		/// </summary>
		internal void ChangePrintCombox(string selectedId)
		{
			Options.m_stringOpts[OptionsValue.PrintTimeType] = selectedId;
			m_toolbar.RefreshControls();
		}

		internal void ActivateWord()
		{
			m_wordAppl.Activate();
		}

		/// <summary>
		/// Starts the Configurator from the install folder, e.g. with "/about".
		/// </summary>
		internal void RunConfigurator(string args)
		{
			try
			{
				string path;
				using (RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				{
					path = NoExceptions.GetRegistryString(reg, Options.RegistryKeySoft, Options.RegistryPathVal, string.Empty);
				}
				Process.Start(Path.Combine(path, Options.FileConfigurator), args);
			}
			catch (Exception ex)
			{
				Logger.OutputExceptionPnt(ex, "F6ZWP2LH8RNC4TJX");
				Utils.ShowMessageBox(MessageBoxIcon.Error, ex.Message);
			}
		}

		#region Recorder events
		internal void RecStateChanged(int status)
		{
			RefreshActiveDocument();
		}

		internal void RecorderPlayVisibleChanged(bool visible)
		{
			RefreshActiveDocument();
		}

		internal void RecorderPlayStateChanged(int status)
		{
			RefreshActiveDocument();
		}

		internal void RecFileOpen(string fileName)
		{
			SetMediaFile(fileName);
		}

		internal void RecFileNew(string fileName)
		{
			SetMediaFile(fileName);
		}

		internal void RecFileClose(string fileName)
		{
			RefreshActiveDocument();
		}

		internal void RecError(string text)
		{
			Utils.ShowMessageBox(MessageBoxIcon.Error, text);
		}
		#endregion

		#region Commands
		internal void ClickAbout()
		{
			RunConfigurator("/about");
		}

		/// <summary>
		/// Starts or resumes recording into the document's recording. A document without one gets
		/// it chosen first, or, with options AccordingFileName and AccordingFolderName, named after
		/// the saved document in its folder.
		/// </summary>
		internal void ClickRecStart()
		{
			string document = m_wordAppl.ActiveDocument.FullName;
			if (MediaFile.Length == 0 && Options.m_intOpts[OptionsValue.ovAccording] != 0 &&
				Options.m_intOpts[OptionsValue.ovAccordingFolder] != 0 && Path.IsPathRooted(document))
			{
				SetMediaFile(Path.ChangeExtension(document, "dcr"));
			}
			if (MediaFile.Length == 0)
			{
				ClickFileName();
			}
			if (OpenMedia())
			{
				m_recorder.RecordStart();
			}
		}

		internal void ClickRecPause()
		{
			m_recorder.RecordPause();
		}

		internal void ClickRecStop()
		{
			m_recorder.RecordStop();
		}

		internal void ClickPlayStart()
		{
			if (!OpenMedia())
			{
				Utils.ShowMessageBox(MessageBoxIcon.Error, Properties.Resources.ErrorOperationNotSupported);
			}
			else if (m_recorder.IsPresent)
			{
				m_recorder.Play();
			}
			else
			{
				m_player.Play();
			}
		}

		internal void ClickPlayStop()
		{
			if (m_recorder.IsPresent)
			{
				m_recorder.PlayStop();
			}
			else
			{
				m_player.Stop();
			}
		}

		/// <summary>
		/// Chooses the recording of the document: an existing one, or the name of a new one to
		/// record into.
		/// </summary>
		internal void ClickFileName()
		{
			using (var dlg = new OpenFileDialog())
			{
				dlg.Filter = "DCR recording (*.dcr)|*.dcr|All files (*.*)|*.*";
				dlg.CheckFileExists = false;
				dlg.InitialDirectory = m_wordAppl.ActiveDocument.Path;
				dlg.FileName = MediaFile;
				if (dlg.ShowDialog(Utils.FindWordWindow()) == DialogResult.OK)
				{
					SetMediaFile(dlg.FileName);
				}
			}
		}

		/// <summary>
		/// Inserts a play control at the cursor with the current time stamp (InsertControl).
		/// </summary>
		internal void ClickAddControl()
		{
			ulong time;
			if (!GetTimeStamp(out time))
			{
				Utils.ShowMessageBox(MessageBoxIcon.Error, Properties.Resources.ErrorOperationNotSupported);
				return;
			}
			InsertControl(time);
		}

		/// <summary>
		/// Selects the first play control after the cursor.
		/// </summary>
		internal void ClickJumpNextBookmark()
		{
			int cursor = m_wordAppl.Selection.End;
			foreach (Word.InlineShape shape in m_wordAppl.ActiveDocument.InlineShapes)
			{
				if (Globals.IsHCControl(shape) && shape.Range.Start >= cursor)
				{
					shape.Select();
					return;
				}
			}
		}

		/// <summary>
		/// Types the current time stamp at the cursor: the clock time (mode A) or the offset in the
		/// recording (mode O), as option PrintTimeType says.
		/// </summary>
		internal void ClickPrintTime()
		{
			ulong time;
			double position = 0;
			bool absolute = "A" == Options.m_stringOpts[OptionsValue.PrintTimeType];
			if (!GetTimeStamp(out time) || (!absolute && !GetPosFromTime(time, out position)))
			{
				Utils.ShowMessageBox(MessageBoxIcon.Error, Properties.Resources.ErrorOperationNotSupported);
				return;
			}
			m_wordAppl.Selection.TypeText(absolute ? TimeText(time, Options.m_intOpts[OptionsValue.optWordDate] != 0) :
				Utils.TimeSpanToString(TimeSpan.FromSeconds(position)));
		}

		/// <summary>
		/// Saves a copy of the document, as its file holds it, without the play controls; the
		/// open document stays as it is.
		/// </summary>
		internal void ClickSaveClearDoc()
		{
			Word.Document doc = m_wordAppl.ActiveDocument;
			using (var dlg = new SaveFileDialog())
			{
				dlg.FileName = EZ_Std.AddSuffixToFileName(doc.FullName, "_clear");
				if (dlg.ShowDialog(Utils.FindWordWindow()) != DialogResult.OK)
				{
					return;
				}
				try
				{
					using (var copy = new WordDocCopy())
					{
						copy.CreaDoc(m_wordAppl, doc.FullName, false);
						foreach (Word.InlineShape shape in copy.Doc.InlineShapes)
						{
							if (Globals.IsHCControl(shape)) shape.Delete();
						}
						object fileName = dlg.FileName;
						object format = Word.WdSaveFormat.wdFormatDocument;
						copy.Doc.SaveAs(ref fileName, ref format, ref Globals.oMissing, ref Globals.oMissing, ref Globals.oFalse, ref Globals.oMissing,
							ref Globals.oMissing, ref Globals.oMissing, ref Globals.oMissing, ref Globals.oMissing, ref Globals.oMissing);
					}
				}
				catch (Exception ex)
				{
					Logger.OutputExceptionPnt(ex, "K3XW9QN5TJ2HRZ7C");
					Utils.ShowMessageBox(MessageBoxIcon.Error, ex.Message);
				}
			}
		}

		// ClickRollCall, ClickMotion, ClickVotePanel: Addin.Editors.cs.

		internal void ClickExportHTML()
		{
			// The export times and converts the recording through the player, which must hold it open.
			if (!m_player.IsPresent || (m_player.FileName != MediaFile && !m_player.OpenFile(MediaFile)))
			{
				Utils.ShowMessageBox(MessageBoxIcon.Error, Properties.Resources.ErrorOperationNotSupported);
				return;
			}
			if (m_asfWriter == null)
			{
				var writer = new ASFWriter();
				if (!writer.Create()) return;
				m_asfWriter = writer;
			}
			new ExportHtmlProcess(m_player, m_asfWriter, MediaFile).Do(WordAppl);
		}

		internal void ClickExportPdf()
		{
			// The export times and converts the recording through the player, which must hold it open.
			if (!m_player.IsPresent || (m_player.FileName != MediaFile && !m_player.OpenFile(MediaFile)))
			{
				Utils.ShowMessageBox(MessageBoxIcon.Error, Properties.Resources.ErrorOperationNotSupported);
				return;
			}
			new ExportPdfProcess(m_player, m_asfWriter, MediaFile).Do(WordAppl);
		}
		#endregion
	}
}
