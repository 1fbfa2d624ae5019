/*
 * Connects the add-in to Word through the COM extensibility and ribbon callback interfaces, and
 * keeps the ribbon's state for each button. Word's connection events create an Addin, load a macro
 * template and call ConnectToWord, and m_failed records whether that worked; GetCustomUI serves
 * ribbon XML only when it did. The ToolbarBase overrides let the rest of the add-in change
 * enabled, pressed and tooltip values in m_buttons. Each change invalidates the ribbon so Office
 * calls the OnGet callbacks again to read the new values. Where m_delayInvalidate is set,
 * invalidations from threads other than the connecting one become a flag that a 100 ms timer picks
 * up.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.IO;
using Extensibility;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Microsoft.Office2007.Core;
using System.Threading;
using NorvaLia;
using Microsoft.Win32;
using Word = Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Core;
namespace PelviVan
{
	/// <summary>
	///   The object for implementing an Add-in.
	/// </summary>
	/// 
    [GuidAttribute("BBEBB624-BB01-4D53-9986-47D09D4AD3D6")]
    [ProgId("PelviVan.Connect")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Connect : ToolbarBase, IDTExtensibility2, IHCRibbonExtensibility
	{
        #region Private members
        /// <summary>
        /// The object Word passes to OnConnection, cast to Word.Application at startup and cleared
        /// again on disconnection.
        /// </summary>
        private object m_applicationObject;
		/// <summary>
		/// Created on the first connection; set back to null when ConnectToWord fails, on
		/// disconnection and at the start of shutdown.
		/// </summary>
		private Addin m_addIn;
		/// <summary>
		/// True when startup could not finish. OnStartupCompleteInternal checks it to skip its
		/// work, and GetCustomUI checks it to withhold the ribbon.
		/// </summary>
		private bool m_failed;
		/// <summary>
		/// Written by threads that may not invalidate the ribbon directly and cleared by
		/// TimerCallback; volatile because it is written and read on different threads.
		/// </summary>
		private volatile bool m_invalidate;
		/// <summary>
		/// Decided once in OnLoad; when true, invalidations from other threads are deferred to the
		/// timer instead of calling the ribbon.
		/// </summary>
		private bool m_delayInvalidate;
		/// <summary>
		/// Only created in OnLoad when m_delayInvalidate is true, so it stays null on systems that
		/// invalidate directly.
		/// </summary>
		private System.Windows.Forms.Timer m_timer;
		/// <summary>
		/// Ribbon handle from OnLoad; while it is null, direct invalidation calls do nothing.
		/// </summary>
		private IRibbonUI m_ribbonUI;
        #endregion
        /// <summary>
        /// Managed id of the thread that ran OnConnection. It stays -1 until then, and no thread id
        /// matches -1, so every caller counts as another thread.
        /// </summary>
        private int m_mainThread = -1;
        private string m_edit_tooltip = string.Empty;
        /// <summary>
        /// Set by SetStatus and returned to the ribbon by GetSoundEditText.
        /// </summary>
        private string m_edit_text = string.Empty;
        /// <summary>
        /// State for each ribbon control id, filled by CreateToolbar. Ids missing from it read as
        /// disabled, not pressed and without a tooltip.
        /// </summary>
        private readonly Dictionary<string, RIBBON_BUTTON_STATE> m_buttons =
            new Dictionary<string, RIBBON_BUTTON_STATE>();

		/// <summary>
		///   Implements the constructor for the Add-in object.
		///   Place your initialization code within this method.
		/// </summary>
		public Connect()
		{
			// Logging is set up in the constructor so that every interface method below can
			// already write to the log.
			Logger.InitLogger("AI");
		}

		#region IDTExtensibility2 members
		/// <summary>
		/// Builds a short Y/n summary of which objects exist, plus the failure flag. It is passed
		/// to the enter/leave logger both as a ready string and as a delegate the logger can call
		/// itself.
		/// </summary>
		private string StateAsString()
		{
			return string.Format(" Word={0} AI={1} Ribb={2} Fail={3}", 
                m_applicationObject != null ? "Y" : "n",
				m_addIn != null ? "Y" : "n",
				m_ribbonUI != null ? "Y" : "n", 
                m_failed ? "Y" : "n");
		}

		/// <summary>
		/// Records the Word object and the managed id of the calling thread, then marks the add-in
		/// failed when neither component is installed.
		/// </summary>
		void IDTExtensibility2.OnConnection(object application, ext_ConnectMode connectMode,
			object addInInst, ref System.Array custom)
		{
			using (new Logger.OutputEnterLeave("Extensibility.IDTExtensibility2.OnConnection",
				" " + EZ_Std.ObjForPrint(connectMode) + (StateAsString()),
				StateAsString))
			{
				// Reset so that each connection is judged afresh, not by an earlier failure.
				m_failed = false;
				try
				{
					// Only the first connection builds an Addin; a repeated OnConnection without a
					// disconnection keeps the existing one and the thread id captured with it.
					if (m_addIn == null)
					{
						m_addIn = new Addin();
						m_applicationObject = application;
						m_mainThread = Thread.CurrentThread.ManagedThreadId;

                        // With neither component installed m_failed stays true, so
                        // OnStartupCompleteInternal returns at once and GetCustomUI hands Office
                        // no ribbon.
                        if (!Recorder.IsInstalled && !Player.IsInstalled)
                        {
                            Logger.OutputString("No app was installed.");
                            m_failed = true;
                        }
					}
				}
				catch (Exception ex)
				{
					m_failed = true;
					Logger.OutputExceptionPnt(ex, "N9Y8LKL68JHAJE6G");
				}
				// Word calls OnStartupComplete only for add-ins loaded at startup. For any other
				// connect mode that call never comes, so the startup work runs here instead.
				if (connectMode != ext_ConnectMode.ext_cm_Startup)
				{
					OnStartupCompleteInternal();
				}
			}
		}
		/// <summary>
		/// Drops the Addin, the Word object, the timer and the ribbon handle.
		/// </summary>
		void IDTExtensibility2.OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
			using (new Logger.OutputEnterLeave("Extensibility.IDTExtensibility2.OnDisconnection",
				" " + EZ_Std.ObjForPrint(disconnectMode) + (StateAsString()),
				StateAsString))
			{
				// OnBeginShutdown uses the same guard and also nulls the field, so whichever runs
				// first disconnects and the other skips it.
				if (m_addIn != null)
				{
					m_addIn.DisconnectFromWord();
					m_addIn = null;
				}

				m_applicationObject = null;
				// The timer stops with the add-in; OnLoad makes a new one.
				if (m_timer != null)
				{
					m_timer.Dispose();
				}
				m_timer = null;
				m_ribbonUI = null;
			}
		}

		void IDTExtensibility2.OnAddInsUpdate(ref System.Array custom)
		{
			Logger.OutputString("Extensibility.IDTExtensibility2.OnAddInsUpdate");
		}

		void IDTExtensibility2.OnStartupComplete(ref System.Array custom)
		{
			using (new Logger.OutputEnterLeave("Extensibility.IDTExtensibility2.OnStartupComplete",
				(StateAsString()),
				StateAsString))
			{
				OnStartupCompleteInternal();
			}
		}

		/// <summary>
		/// Shared startup path for OnStartupComplete and non-startup connections: it loads the
		/// macro template, then connects the Addin to Word.
		/// </summary>
		private void OnStartupCompleteInternal()
		{
			using (new Logger.OutputEnterLeave("OnStartupCompleteInternal",
				(StateAsString()),
				StateAsString))
			{
				try
				{
					// A failure recorded in OnConnection stops startup here.
					if (m_failed)
					{
						return;
					}

					// The flag is raised before the work and cleared only on the last line. Every
					// early return or exception below therefore leaves the add-in marked failed.
					m_failed = true;

					// An object that is not a Word application throws InvalidCastException here;
					// the outer catch logs it and m_failed stays true.
					Word.Application wordApp = (Word.Application)m_applicationObject;
					if (wordApp == null)
					{
						Logger.OutputString("Word application not found!");
						return;
					}

					// When this check fails the add-in stays failed but keeps its Addin.
					if (!m_addIn.CheckSingleInstance())
					{
						return;
					}

                    // Load LMRS template before we initialize the Add-In.
                    string registryPath = null;
                    // Reads the install folder from the 32-bit view of HKLM, with an empty string
                    // when the value is absent.
                    using (RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    {
                        registryPath = NoExceptions.GetRegistryString(reg,
                            "Software\\NorvaLia\\CALRAFEN", "path", string.Empty);
                    }
                    // With an empty folder, Path.Combine returns just "LMRS.dot".
                    string sTemplate = Path.Combine(registryPath, "LMRS.dot");

                    // Loading the template passes Globals.oTrue as Word's install argument. A
                    // failure is only logged, and the connection continues without the template.
                    try
                    {
                        ((Word._Application)wordApp).AddIns.Add(sTemplate, ref Globals.oTrue);
                    }
                    catch (Exception ex)
                    {
                        Logger.OutputString("Error on loading macro template:");
                        Logger.OutputExceptionPnt(ex, "CWLKWWK7WN2JLSUJ");
                    }


					// On failure the half-connected Addin is disconnected and dropped before
					// returning, with m_failed still true.
					if (!m_addIn.ConnectToWord(m_applicationObject, this))
					{
						m_addIn.DisconnectFromWord();
						m_addIn = null;
						return;
					}

					m_failed = false;
				}
				catch (Exception ex)
				{
					Logger.OutputExceptionPnt(ex, "FMWSU3PFPZ4GWGT8");
				}
			}
		}

		/// <summary>
		/// Disconnects the Addin as Word begins to close; OnDisconnection later finds it null and
		/// skips that step.
		/// </summary>
		void IDTExtensibility2.OnBeginShutdown(ref System.Array custom)
		{
			using (new Logger.OutputEnterLeave("Extensibility.IDTExtensibility2.OnBeginShutdown",
				(StateAsString()),
				StateAsString))
			{
				if (m_addIn != null)
				{
					m_addIn.DisconnectFromWord();
					m_addIn = null;
				}
			}
		}

		#endregion

		#region IHCRibbonExtensibility Members

		/// <summary>
		/// Returns an empty string, meaning no custom ribbon, when startup failed or the
		/// InlineShape option is 0. Otherwise it returns the ribbon XML resource. The result
		/// depends on m_failed at the moment Office asks.
		/// </summary>
		public string GetCustomUI(string RibbonID)
		{
			if (m_failed || (0 == Options.m_intOpts[OptionsValue.InlineShape]))
			{
				return string.Empty;
			}
			else
			{
                string custom = PelviVan.Properties.Resources.RibbonXML;
                // Every occurrence of the "<LMR_or_DCR2>" placeholder in the resource becomes
                // "DCR2".
                custom = custom.Replace("<LMR_or_DCR2>", "DCR2");
                return custom;
			}
		}

		public void OnLoad(Microsoft.Office2007.Core.IRibbonUI ribbonUI)
		{
			using (new Logger.OutputEnterLeave("Office2007Core.IHCRibbonExtensibility.OnLoad",
				(StateAsString()),
				StateAsString))
			{
				try
				{
					// The delay is off only on Windows NT 6.0 or later. Example: NT 5.1 gives true
					// and starts the timer, while NT 6.1 gives false and every invalidation goes
					// straight to the ribbon.
					m_delayInvalidate = !(Environment.OSVersion.Platform == PlatformID.Win32NT && (Environment.OSVersion.Version >= new Version(6, 0)));
					if (m_delayInvalidate)
					{
						// A Windows Forms timer raises Tick through the message loop of the thread
						// that created it, so TimerCallback runs on that thread.
						m_timer = new System.Windows.Forms.Timer();
						m_timer.Tick += new EventHandler(TimerCallback);
						m_timer.Interval = 100;
						m_timer.Start();
					}
					m_ribbonUI = ribbonUI;
				}
				catch (Exception ex)
				{
					Logger.OutputExceptionPnt(ex, "BCXKNLNEYM26HT9D");
				}
			}
		}

		/// <summary>
		/// Maps image ids from the ribbon XML to resource images; any other id returns null.
		/// </summary>
		public object LoadImage(string image_id)
		{
			switch (image_id)
			{
				case "buttonRecord":
					return PelviVan.Properties.Resources.IconRecord32;
				case "buttonStop":
					return PelviVan.Properties.Resources.IconStop32;
				case "buttonPlay":
					return PelviVan.Properties.Resources.IconPlay32;
                case "buttonPause":
                    return PelviVan.Properties.Resources.IconPause32;
				case "buttonBookmark":
					return PelviVan.Properties.Resources.IconAddBookmark32;
				case "buttonPlaybackTime":
					return PelviVan.Properties.Resources.IconAssignTime32;
				case "buttonSaveClear":
					return PelviVan.Properties.Resources.IconUnbound32;
                case "buttonExport":
                    return PelviVan.Properties.Resources.IconExportHTML32;
				case "buttonSound":
					return PelviVan.Properties.Resources.IconLoad32;
				case "buttonRollcall":
					return PelviVan.Properties.Resources.IconRollcall32;
                case "buttonVote":
                    return PelviVan.Properties.Resources.IconVote32;
                case "buttonMotion":
                    return PelviVan.Properties.Resources.IconMotion32;
                case "buttonExportPdf":
                    return PelviVan.Properties.Resources.IconExportPdf32;
                case "buttonJumpNext":
                    return PelviVan.Properties.Resources.IconBookmarkNext32;
                case "buttonPrintTime":
                    return PelviVan.Properties.Resources.IconPrintTime32;
                case "buttonAbout":
                    return PelviVan.Properties.Resources.IconAbout32;
				default:
					return null;
			}
		}

		public string OnGetScreentip(Microsoft.Office2007.Core.IRibbonControl control)
		{
			string id = control.Id;
			// Both print-time controls take their tooltip from the PrintTimeType option, not from
			// m_buttons.
			if ((id == COMBO_PRINT_TIME_ID) || (id == BUTTON_PRINT_TIME_ID))
			{
				string type = Options.m_stringOpts[OptionsValue.PrintTimeType];
				// Exact match on "A"; any other value, null included, gets the O tooltip.
				if ("A" == type)
				{
					return Properties.Resources.PrintTimeTooltipA;
				}
				else
				{
					return Properties.Resources.PrintTimeTooltipO;
				}
			}
			// Other ids use the stored tooltip, which SetButtonTooltip may have replaced since
			// CreateToolbar.
			if (m_buttons.ContainsKey(id))
			{
				return m_buttons[id].m_tooltip;
			}
			return string.Empty;
		}

		public bool OnGetPressed(Microsoft.Office2007.Core.IRibbonControl control)
		{
			string id = control.Id;
			// Pressed only when the id is registered and its state is msoButtonDown.
			return m_buttons.ContainsKey(id) ? m_buttons[id].m_state == Office.MsoButtonState.msoButtonDown : false;
		}

		/// <summary>
		/// Controls tied to recording, plus one separator and the action group, are shown only when
		/// Recorder is installed. Every other id is always visible.
		/// </summary>
		public bool OnGetVisible(Microsoft.Office2007.Core.IRibbonControl control)
		{
			bool visible = true;
			string id = control.Id;
			switch (id)
			{
				case BUTTON_RECSTART_ID:
				case BUTTON_RECSTOP_ID:
				case BUTTON_RECPAUSE_ID:
				case BUTTON_ROLLCALL_ID:
                case BUTTON_MOTION_ID:
                case BUTTON_VOTE_ID:
				case "separator1_DE109CAA_9F21_4CC8_A5BA_174BD6A82664":
				case "groupAction":
					visible = Recorder.IsInstalled;
					break;
			}
			return visible;
		}

		/// <summary>
		/// Every control that uses this callback gets the same label.
		/// </summary>
		public string OnGetLabel(Microsoft.Office2007.Core.IRibbonControl control)
		{
			return "Recorder";
		}

        /// <summary>
        /// Returns the PrintTimeType option as the selected item id, so the combo shows the item
        /// whose id equals that string.
        /// </summary>
        public string GetPrintComboxID(Microsoft.Office2007.Core.IRibbonControl control)
        {
            string type = Options.m_stringOpts[OptionsValue.PrintTimeType];
            return type;
        }

        /// <summary>
        /// Only the selected id is passed on; the index is not used.
        /// </summary>
        public void OnChangePrintCombox(Microsoft.Office2007.Core.IRibbonControl control, string SelectedId, int selectedIndex)
        {
            Globals.ThisAddIn.ChangePrintCombox(SelectedId);
        }

        public string GetSoundEditText(Microsoft.Office2007.Core.IRibbonControl control)
        {
            return m_edit_text;
        }

        /// <summary>
        /// Logs the id, refreshes the active document, then reads the stored enabled flag. A
        /// disabled button gets an error box and false, and the caller does nothing.
        /// </summary>
        private bool CheckIsButtCanBePressed(string sControlId)
        {
            Logger.OutputString(sControlId);
            Globals.ThisAddIn.RefreshActiveDocument();
            if (false == IsButtonEnabled(sControlId))
            {
                Utils.ShowMessageBox(MessageBoxIcon.Error, Properties.Resources.ErrorOperationNotSupported);
                return false;
            }
            return true;
        }
		//CSharpHint: This method is called whenever a button on the CustomUI 
		//control is clicked.
		public void OnButtonClick(Microsoft.Office2007.Core.IRibbonControl control)
		{
			using (new Logger.OutputEnterLeave("OnButtonClick(2007)",
				(StateAsString()),
				StateAsString))
			{
				{
					try
					{
						string id = control.Id;
                        if (false == CheckIsButtCanBePressed(id))
                        {
                            return;
                        }
                        // An id without a case here passes the enabled check and then does
                        // nothing.
                        switch (id)
                        {
                            case BUTTON_RECSTART_ID:
                                Globals.ThisAddIn.ClickRecStart();
                                break;
                            case BUTTON_RECSTOP_ID:
                                Globals.ThisAddIn.ClickRecStop();
                                break;
                            case BUTTON_RECPAUSE_ID:
                                Globals.ThisAddIn.ClickRecPause();
                                break;
                            case BUTTON_PLAYSTART_ID:
                                Globals.ThisAddIn.ClickPlayStart();
                                break;
                            case BUTTON_PLAYSTOP_ID:
                                Globals.ThisAddIn.ClickPlayStop();
                                break;
                            case BUTTON_ROLLCALL_ID:
                                Globals.ThisAddIn.ClickRollCall();
                                break;
                            case BUTTON_MOTION_ID:
                                Globals.ThisAddIn.ClickMotion();
                                break;
                            case BUTTON_VOTE_ID:
                                Globals.ThisAddIn.ClickVotePanel();
                                break;
                            case BUTTON_SAVECLEARDOC_ID:
                                Globals.ThisAddIn.ClickSaveClearDoc();
                                break;
                            case BUTTON_EXPORT_ID:
                                Globals.ThisAddIn.ClickExportHTML();
                                break;
                            case BUTTON_EXPORTPDF_ID:
                                Globals.ThisAddIn.ClickExportPdf();
                                break;
                            case BUTTON_FILENAME_ID:
                                Globals.ThisAddIn.ClickFileName();
                                break;
                            case BUTTON_ADDCONTROL_ID:
                                Globals.ThisAddIn.ClickAddControl();
                                break;
                            case BUTTON_JUMPNEXT_ID:
                                Globals.ThisAddIn.ClickJumpNextBookmark();
                                break;
                            case BUTTON_PRINT_TIME_ID:
                                Globals.ThisAddIn.ClickPrintTime();
                                break;
                            case BUTTON_ABOUT_ID:
                                Globals.ThisAddIn.ClickAbout();
                                break;
                        }
					}
					catch (Exception ex)
					{
						// Exceptions from click actions are logged and not passed back to Office.
						Logger.OutputExceptionPnt(ex, "3SGGPM79PPX8VX5V");
					}
				}
			}
		}

		//CSharpHint: This method is called whenever a toggle button on 
		//the CustomUI control is clicked.
		public void OnToggleButtonClick(Microsoft.Office2007.Core.IRibbonControl control, bool bNewStateIsPressed)
		{
			using (new Logger.OutputEnterLeave("OnToggleButtonClick(2007)",
				(StateAsString()),
				StateAsString))
			{
				{
					try
					{
						string id = control.Id;
                        if (false == CheckIsButtCanBePressed(id))
                        {
                            return;
                        }
						// Only the playback-time toggle has an action; other toggles pass the
						// check and are otherwise ignored.
						if(id == BUTTON_PLAYBACKTIME_ID)
						{
							Logger.OutputString("{0} -> {1}", 
								m_timeFromPlayback ? "Pressed" : "NoPressed",
								bNewStateIsPressed ? "Pressed" : "NoPressed");

							// Stores the new value in the inherited m_timeFromPlayback field.
							m_timeFromPlayback = bNewStateIsPressed;
							// The button state is taken from IsTimeFromPlayback, and
							// SetButtonState invalidates the control so OnGetPressed is asked
							// again.
							SetButtonState(id, IsTimeFromPlayback ?
								Office.MsoButtonState.msoButtonDown : Office.MsoButtonState.msoButtonUp);
						}
					}
					catch (Exception ex)
					{
						Logger.OutputExceptionPnt(ex, "I6ZLSTT32E39JIGM");
					}
				}
			}
		}

		public bool OnGetEnabledButton(Microsoft.Office2007.Core.IRibbonControl control)
		{
			// Unregistered ids are reported as disabled.
			return m_buttons.ContainsKey(control.Id) ? m_buttons[control.Id].m_enabled : false;
		}
		#endregion

		#region ToolbarBase members
		/// <summary>
		/// Registers every ribbon button with its starting tooltip. Some tooltips are fixed
		/// resources, others come from the hot key options. Dictionary.Add throws ArgumentException
		/// on a repeated id, so a second call on the same instance would throw.
		/// </summary>
		internal override void CreateToolbar()
		{
			using (new Logger.OutputEnterLeave("Connect.CreateToolbar",
				null, null))
			{
                m_buttons.Add(BUTTON_RECSTART_ID, new RIBBON_BUTTON_STATE(PelviVan.Properties.Resources.ButtonRecStartTooltip));
                m_buttons.Add(BUTTON_RECPAUSE_ID, new RIBBON_BUTTON_STATE(PelviVan.Properties.Resources.ButtonRecPauseTooltip));
                m_buttons.Add(BUTTON_RECSTOP_ID, new RIBBON_BUTTON_STATE(PelviVan.Properties.Resources.ButtonRecStopTooltip));
                m_buttons.Add(BUTTON_PLAYSTART_ID, new RIBBON_BUTTON_STATE(PelviVan.Properties.Resources.ButtonPlayStartTooltip));
				m_buttons.Add(BUTTON_PLAYSTOP_ID, new RIBBON_BUTTON_STATE(PelviVan.Properties.Resources.ButtonPlayStopTooltip));
				m_buttons.Add(BUTTON_VOTE_ID, new RIBBON_BUTTON_STATE(Globals.m_HotKeys.ActionTooltip(ControlActions.VoteQueryForm)));
                m_buttons.Add(BUTTON_ROLLCALL_ID, new RIBBON_BUTTON_STATE(Globals.m_HotKeys.ActionTooltip(ControlActions.RollCallForm)));
                m_buttons.Add(BUTTON_MOTION_ID, new RIBBON_BUTTON_STATE(Globals.m_HotKeys.ActionTooltip(ControlActions.MotionForm)));
				m_buttons.Add(BUTTON_ADDCONTROL_ID, new RIBBON_BUTTON_STATE(Globals.m_HotKeys.ActionTooltip(ControlActions.AddControl)));
				m_buttons.Add(BUTTON_FILENAME_ID, new RIBBON_BUTTON_STATE(Properties.Resources.ButtonFilenameTooltip));
				m_buttons.Add(BUTTON_EXPORT_ID, new RIBBON_BUTTON_STATE(Globals.m_HotKeys.ActionTooltip(ControlActions.ExportToHTML)));
                m_buttons.Add(BUTTON_EXPORTPDF_ID, new RIBBON_BUTTON_STATE(Globals.m_HotKeys.ActionTooltip(ControlActions.ExportToPdf)));
				m_buttons.Add(BUTTON_PLAYBACKTIME_ID, new RIBBON_BUTTON_STATE(Properties.Resources.ButtonPlaybackTimeTooltip));
                m_buttons.Add(BUTTON_SAVECLEARDOC_ID, new RIBBON_BUTTON_STATE(Globals.m_HotKeys.ActionTooltip(ControlActions.SaveClear)));
				m_buttons.Add(BUTTON_JUMPNEXT_ID, new RIBBON_BUTTON_STATE(Properties.Resources.ButtonJumpNextBookmarkTooltip));
                m_buttons.Add(BUTTON_PRINT_TIME_ID, new RIBBON_BUTTON_STATE(Properties.Resources.ButtonPrintTimeTooltip));
                m_buttons.Add(BUTTON_ABOUT_ID, new RIBBON_BUTTON_STATE(Properties.Resources.ButtonAboutTooltip));
				// Without Recorder, time is always taken from playback, so the toggle starts
				// pressed.
				if (!Recorder.IsInstalled)
				{
					m_timeFromPlayback = true;
					SetButtonState(BUTTON_PLAYBACKTIME_ID, Office.MsoButtonState.msoButtonDown);
				}
			}
		}

		/// <summary>
		/// Ignores the previous value and always answers false.
		/// </summary>
		internal override bool CheckBarMustBeHidden(bool bPreviousValue)
		{
			return false;
		}

		internal override void SetBarVisibility()
		{
		}

		internal override void DisableItems()
        {
        }

		/// <summary>
		/// Same lookup as OnGetEnabledButton; CheckIsButtCanBePressed uses it to refuse clicks.
		/// </summary>
		internal override bool IsButtonEnabled(string id)
		{
			return m_buttons.ContainsKey(id) ? m_buttons[id].m_enabled : false;
		}

		/// <summary>
		/// Unknown ids are ignored. Known ones are updated and only that control is invalidated.
		/// </summary>
		internal override void EnableButton(string id, bool enable)
		{
			if (m_buttons.ContainsKey(id))
			{
				m_buttons[id].m_enabled = enable;
				InvalidateControl(id);
			}
		}

		/// <summary>
		/// Unknown ids are ignored; otherwise the new state is stored and read back by OnGetPressed
		/// after invalidation.
		/// </summary>
		internal override void SetButtonState(string id, Office.MsoButtonState state)
		{
			if (m_buttons.ContainsKey(id))
			{
				m_buttons[id].m_state = state;
				InvalidateControl(id);
			}
        }

        /// <summary>
        /// Unknown ids are ignored; the stored tooltip is what OnGetScreentip returns for ids other
        /// than print time.
        /// </summary>
        internal override void SetButtonTooltip(string id, string tooltip)
        {
            if (m_buttons.ContainsKey(id))
            {
                m_buttons[id].m_tooltip = tooltip;
                InvalidateControl(id);
            }
        }

		/// <summary>
		/// Does not invalidate, so the ribbon shows the new text only after a later invalidation.
		/// </summary>
		internal override void SetStatus(string text, string tooltip)
		{
            m_edit_tooltip = tooltip;
            m_edit_text = text;
		}

		/// <summary>
		/// Refreshes the whole ribbon, not single controls.
		/// </summary>
		internal override void RefreshControls()
		{
			Invalidate();
		}

		internal override void OnWindowActivate()
		{
			Invalidate();
		}

		internal override void BeforeClose()
		{
		}

		internal override void SaveBarPosition()
		{
		}

		internal override void Destroy()
		{
		}
		#endregion

		/// <summary>
		/// Invalidates the whole ribbon, or on a deferring system from another thread only raises
		/// the flag for TimerCallback. Errors from the ribbon are logged, not thrown.
		/// </summary>
		internal void Invalidate()
		{
			try
			{
				// When this branch is taken, the ribbon is not touched from the calling thread.
				if (m_delayInvalidate && (Thread.CurrentThread.ManagedThreadId != m_mainThread))
				{
					m_invalidate = true;
				}
				else if (m_ribbonUI != null)
				{
					m_ribbonUI.Invalidate();
				}
			}
			catch(Exception e)
			{
				Logger.OutputExceptionPnt(e, "2YKYKXTSN5PPULHN");
			}
		}

		/// <summary>
		/// Same routing as Invalidate, but the direct path refreshes only one control. A deferred
		/// request still becomes a full invalidation in TimerCallback.
		/// </summary>
		internal void InvalidateControl(string id)
		{
			try
			{
				if (m_delayInvalidate && (Thread.CurrentThread.ManagedThreadId != m_mainThread))
				{
					m_invalidate = true;
				}
				else if (m_ribbonUI != null)
				{
					m_ribbonUI.InvalidateControl(id);
				}
			}
			catch (Exception e)
			{
				Logger.OutputExceptionPnt(e, "MSLTRZCIZ5HF2KAI");
			}
		}

		/// <summary>
		/// Runs every 100 ms. Any number of requests raised since the last tick collapse into one
		/// full Invalidate.
		/// </summary>
		private void TimerCallback(Object sender, EventArgs e)
		{
			try
			{
				if (m_invalidate)
				{
					// Cleared before invalidating, so a request raised during the call survives to
					// the next tick.
					m_invalidate = false;
					if (m_ribbonUI != null)
					{
						m_ribbonUI.Invalidate();
					}
				}
			}
			catch (Exception ex)
			{
				Logger.OutputExceptionPnt(ex, "DDHDJWSZ6RFAGELC");
			}
		}
	}
    #region RIBBION_BUTTON_STATE
    /// <summary>
    /// Changeable state for one ribbon button, shared by reference through m_buttons so the setters
    /// change it in place.
    /// </summary>
    class RIBBON_BUTTON_STATE
    {
        public bool m_enabled;
        public Office.MsoButtonState m_state;
        public string m_tooltip = string.Empty;

        public RIBBON_BUTTON_STATE(string tooltip)
        {
            // Buttons start enabled; m_state keeps the enum's default value until SetButtonState
            // is called.
            m_enabled = true;
            m_tooltip = tooltip;
        }
    }
    #endregion
}
