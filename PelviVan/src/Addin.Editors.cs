using System;
using System.Windows.Forms;
using NorvaLia;
using WelroRex;
using Word = Microsoft.Office.Interop.Word;

namespace PelviVan
{
	/// <summary>
	/// Roll call, motion and vote: the forms open with the time stamp of the click and the roll call
	/// kept in the document's variables; their results go into the document at the cursor.
	/// </summary>
	internal partial class Addin
	{
		private readonly Editors m_editors = new Editors();

		/// <summary>
		/// The document variables of the last roll call (RollCallSaveData) and motion.
		/// </summary>
		private const string RollCallXmlVar = "LMRS_RollCallXML";
		private const string RollCallGroupVar = "LMRS_RollCallGroup";
		private const string RollCallMasterVar = "LMRS_RollCallMaster";
		private const string MotionLastMoverVar = "LMRS_MotionLastMover";
		private const string MotionLastSeconderVar = "LMRS_MotionLastSeconder";

		/// <summary>
		/// A roll call taken before in this document starts from its statuses.
		/// </summary>
		internal void ClickRollCall()
		{
			ulong time;
			string xml, group, master;
			if (!GetTimeStamp(out time))
			{
				Utils.ShowMessageBox(MessageBoxIcon.Error, Properties.Resources.ErrorOperationNotSupported);
			}
			else if (GetVariable(RollCallXmlVar, out xml) && GetVariable(RollCallGroupVar, out group) && GetVariable(RollCallMasterVar, out master))
			{
				m_editors.ShowRollCallWithXML(xml, group, master, time);
			}
			else
			{
				m_editors.ShowRollCall(time);
			}
		}

		/// <summary>
		/// Without a roll call in the document the form has no members and says so.
		/// </summary>
		internal void ClickMotion()
		{
			ulong time;
			string xml, group, master;
			if (!GetTimeStamp(out time))
			{
				Utils.ShowMessageBox(MessageBoxIcon.Error, Properties.Resources.ErrorOperationNotSupported);
				return;
			}
			GetVariable(RollCallXmlVar, out xml);
			GetVariable(RollCallGroupVar, out group);
			GetVariable(RollCallMasterVar, out master);
			m_editors.ShowMotionWithXML(xml, group, master, time);
		}

		internal void ClickVotePanel()
		{
			ulong time;
			string xml, group;
			if (!GetTimeStamp(out time))
			{
				Utils.ShowMessageBox(MessageBoxIcon.Error, Properties.Resources.ErrorOperationNotSupported);
				return;
			}
			GetVariable(RollCallXmlVar, out xml);
			GetVariable(RollCallGroupVar, out group);
			m_editors.ShowVotePanelWithXML(xml, group, time);
		}

		internal void RollCallSaveData(string xml, string group, string xmlMaster)
		{
			SetVariable(RollCallXmlVar, xml);
			SetVariable(RollCallGroupVar, group);
			SetVariable(RollCallMasterVar, xmlMaster);
		}

		/// <summary>
		/// The vote on the motion shows them.
		/// </summary>
		internal void MotionSaveData(string mover, string seconder)
		{
			SetVariable(MotionLastMoverVar, mover);
			SetVariable(MotionLastSeconderVar, seconder);
		}

		/// <summary>
		/// A play control with the time the form was opened, when option "Insert bookmark before
		/// RollCall, Motion or Vote text" is on.
		/// </summary>
		internal void AddControlBeforeFormText(ulong timeLocal)
		{
			if (Options.m_intOpts[OptionsValue.optWordBeforeText] != 0)
			{
				InsertControl(timeLocal);
			}
		}

		/// <summary>
		/// A play control with the time at the cursor (ClickAddControl and AddControlBeforeFormText);
		/// the time/date options add the time as text after it.
		/// </summary>
		internal void InsertControl(ulong time)
		{
			Word.Selection selection = m_wordAppl.Selection;
			int count = 1;
			foreach (Word.InlineShape shape in m_wordAppl.ActiveDocument.InlineShapes)
			{
				if (Globals.IsHCControl(shape)) count++;
			}
			object classType = Globals.InlineButtonClass;
			object range = selection.Range;
			Word.InlineShape inline = selection.InlineShapes.AddOLEControl(ref classType, ref range);
			// Globals.IsHCControl knows a play control by its alternative text.
			inline.AlternativeText = Globals.InlineButtonGUID;
			var control = (CALRAFENPlayCtrl)inline.OLEFormat.Object;
			control.Time = time;
			control.Name = "Play " + count;
			ConnectControl(control);
			if (Options.m_intOpts[OptionsValue.optInsTimeWithBM] != 0)
			{
				selection.TypeText(" " + TimeText(time, false));
			}
			else if (Options.m_intOpts[OptionsValue.optInsDateTimeWithBM] != 0)
			{
				selection.TypeText(" " + TimeText(time, true));
			}
		}

		/// <summary>
		/// Types a form's text at the cursor: "&lt;bold&gt;…&lt;/bold&gt;" as bold, each line as a
		/// paragraph.
		/// </summary>
		internal void PasteString(string text)
		{
			Word.Selection selection = m_wordAppl.Selection;
			foreach (string line in text.Split(new[] { "\r\n" }, StringSplitOptions.None))
			{
				// The parts between <bold> and </bold> are the odd ones.
				string[] parts = line.Split(new[] { "<bold>", "</bold>" }, StringSplitOptions.None);
				for (int i = 0; i < parts.Length; i++)
				{
					if (parts[i].Length > 0)
					{
						selection.Font.Bold = i % 2;
						selection.TypeText(parts[i]);
					}
				}
				selection.Font.Bold = 0;
				selection.TypeParagraph();
			}
		}
	}
}
