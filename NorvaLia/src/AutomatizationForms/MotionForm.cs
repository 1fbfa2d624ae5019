/*
 * A modeless dialog that records a motion. The constructor builds the controls and fills the
 * action list from the actions loaded from Options.DeputiesFile. ShowItWithXML then fills mover
 * and seconder with the present members of a roll-call group and shows the form over the window
 * NativeMethods.FindWindow returns for "OpusApp". If nobody is present, it disposes the form
 * instead. A valid OK raises SaveDataEvent and closes the form, and closing raises CloseEvent with
 * the formatted text and true after OK, or an empty string and false otherwise, passing Time back
 * unchanged.
 */
using System;
using System.Windows.Forms;

namespace NorvaLia.AutomatizationForms
{
    /// <summary>
    /// Carries the mover and the seconder of the motion taken.
    /// </summary>
    public delegate void MotionSaveData(string mover, string seconder);

    /// <summary>
    /// The motion of a meeting: its action (from the actions of Groups.xml, or typed), mover and
    /// seconder among the members present at the roll call.
    /// </summary>
    public class MotionForm : Form
    {
        /// <summary>
        /// Raised only after a valid OK, before the form closes.
        /// </summary>
        public event MotionSaveData SaveDataEvent;
        public event FormClose CloseEvent;

        /// <summary>
        /// The form does not use this value; it only hands it back through CloseEvent.
        /// </summary>
        public ulong Time = 0;

        private ComboBox comboAction = new ComboBox();
        private ComboBox comboMover = new ComboBox();
        private ComboBox comboSeconder = new ComboBox();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();

        public MotionForm()
        {
            // Any failure is logged and shown, leaving the form only partly built.
            try
            {
                Text = Properties.Resources.ActionNameAddMotion;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = MinimizeBox = false;
                ClientSize = new System.Drawing.Size(380, 150);
                AddRow("Motion:", comboAction, "comboAction", 12);
                AddRow("Mover:", comboMover, "comboMover", 44);
                AddRow("Seconder:", comboSeconder, "comboSeconder", 76);
                // The action box keeps the default editable style so an action can be typed, while
                // mover and seconder must be picked from the lists.
                comboMover.DropDownStyle = comboSeconder.DropDownStyle = ComboBoxStyle.DropDownList;
                AddButton(buttonOK, "buttonOK", "OK", 186);
                AddButton(buttonCancel, "buttonCancel", "Cancel", 282);
                buttonOK.Click += new EventHandler(buttonOK_Click);
                // Clicking sets the form's DialogResult to Cancel, which MotionForm_FormClosed
                // reads.
                buttonCancel.DialogResult = DialogResult.Cancel;
                // A modeless form is not closed by its DialogResult.
                buttonCancel.Click += delegate { Close(); };
                AcceptButton = buttonOK;
                CancelButton = buttonCancel;

                ActionList actions = new ActionList();
                actions.LoadFromFile(Options.DeputiesFile);
                actions.SortActionsIfNeed();
                foreach (Action action in actions)
                {
                    comboAction.Items.Add(action.Name);
                }
                // The handler is attached last, so if an earlier step throws, CloseEvent is never
                // raised for this form.
                FormClosed += new FormClosedEventHandler(MotionForm_FormClosed);
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "M5QWD2KXN8ZT4RVA");
                MessageBox.Show(ex.Message);
            }
        }

        private void AddRow(string label, ComboBox combo, string name, int y)
        {
            // The label sits 3 pixels below the combo's top to line its text up with the combo's
            // text.
            Controls.Add(new Label { Text = label, Left = 12, Top = y + 3, AutoSize = true });
            combo.Name = name;
            combo.SetBounds(90, y, 278, 24);
            Controls.Add(combo);
        }

        private void AddButton(Button button, string name, string text, int x)
        {
            button.Name = name;
            button.Text = text;
            button.SetBounds(x, 112, 86, 28);
            Controls.Add(button);
        }

        /// <summary>
        /// xml is the roll call's group with its statuses; its present members may move and
        /// second. Without any (no roll call taken yet) the form is not shown.
        /// </summary>
        public void ShowItWithXML(string xml, string group, string xmlMaster)
        {
            try
            {
                DeputiesGroup deputies = new DeputiesGroup();
                // A null or empty xml leaves the group empty, which ends in the no-roll-call
                // warning below.
                if (!string.IsNullOrEmpty(xml))
                {
                    deputies.LoadFromString(xml);
                }
                foreach (Deputy deputy in deputies)
                {
                    if (deputy.Present)
                    {
                        // Both lists get the same names in the same order, so an equal
                        // SelectedIndex in buttonOK_Click means the same member.
                        comboMover.Items.Add(deputy._name);
                        comboSeconder.Items.Add(deputy._name);
                    }
                }
                if (comboMover.Items.Count == 0)
                {
                    MessageBoxEx.Show(Properties.Resources.NoRollCall, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // The form was never shown, so it is disposed here rather than closed.
                    Dispose();
                    return;
                }
                Show(NativeMethods.FindWindow("OpusApp"));
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "T7JHC4WQ2NXE9LBF");
                MessageBox.Show(ex.Message);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The action, and a mover and a seconder who are two people, must be given.
            if (comboAction.Text.Trim().Length == 0 || comboMover.SelectedIndex < 0 || comboSeconder.SelectedIndex < 0
                || comboMover.SelectedIndex == comboSeconder.SelectedIndex)
            {
                // The form stays open so the choice can be corrected.
                MessageBox.Show(this, Properties.Resources.MotionMustBeDef, Text);
                return;
            }
            if (SaveDataEvent != null)
            {
                // With drop-down lists, Text is the selected member's name.
                SaveDataEvent(comboMover.Text, comboSeconder.Text);
            }
            // DialogResult must be OK before Close so that MotionForm_FormClosed sends the
            // formatted text.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// E.g. "&lt;bold&gt;Motion:&lt;/bold&gt; Approve the agenda.\r\n&lt;bold&gt;Moved by:&lt;/bold&gt;
        /// A.\r\n&lt;bold&gt;Seconded by:&lt;/bold&gt; B."
        /// </summary>
        private string GetFormatedText()
        {
            // Text is the form's caption, so the first label is the caption; only the action is
            // trimmed.
            return string.Format("<bold>{0}:</bold> {1}.\r\n<bold>Moved by:</bold> {2}.\r\n<bold>Seconded by:</bold> {3}.",
                Text, comboAction.Text.Trim(), comboMover.Text, comboSeconder.Text);
        }

        private void MotionForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (CloseEvent != null)
            {
                // Closing from the title bar leaves DialogResult as None, which takes the empty,
                // false branch.
                if (DialogResult == DialogResult.OK)
                    CloseEvent(GetFormatedText(), true, Time);
                else
                    CloseEvent(string.Empty, false, Time);
            }
        }
    }
}
