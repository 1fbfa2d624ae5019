using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace NorvaLia.AutomatizationForms
{
    /// <summary>
    /// The vote on a motion: one row per member of the roll call with the member's vote, in the
    /// texts and order the Vote options set.
    /// </summary>
    public class VoteForm : Form
    {
        public event FormClose CloseEvent;

        /// <summary>
        /// Passed back unchanged in CloseEvent.
        /// </summary>
        public ulong uTime = 0;

        private DataGridView votesGridView = new DataGridView();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();
        private Label labelMotion = new Label();

        /// <summary>
        /// Yes, No, Abstain, Absent, Excused as the options name them.
        /// </summary>
        private string[] m_votes;

        public VoteForm()
        {
            try
            {
                m_votes = new[] { OptionsValue.ovVoteYes, OptionsValue.ovVoteNo, OptionsValue.ovVoteAbstain,
                    OptionsValue.ovVoteAbsent, OptionsValue.ovVoteExcused }.Select(ov => Options.m_stringOpts[ov]).ToArray();
                Text = Properties.Resources.ActionNameAddVoteResult;
                ClientSize = new System.Drawing.Size(400, 320);
                labelMotion.SetBounds(12, 8, 376, 20);
                votesGridView.Name = "votesGridView";
                votesGridView.SetBounds(12, 32, 376, 240);
                votesGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                votesGridView.AllowUserToAddRows = votesGridView.AllowUserToDeleteRows = false;
                votesGridView.RowHeadersVisible = false;
                votesGridView.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Name", ReadOnly = true, Width = 126 });
                foreach (string vote in m_votes)
                {
                    votesGridView.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = vote, Width = 50 });
                }
                // A click on a vote counts at once, so the member's other votes are cleared.
                votesGridView.CurrentCellDirtyStateChanged += (s, e) => votesGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                votesGridView.CellValueChanged += new DataGridViewCellEventHandler(votesGridView_CellValueChanged);
                buttonOK.Name = "buttonOK";
                buttonOK.Text = "OK";
                buttonOK.SetBounds(206, 282, 86, 28);
                buttonOK.Click += new EventHandler(buttonOK_Click);
                buttonCancel.Name = "buttonCancel";
                buttonCancel.Text = "Cancel";
                buttonCancel.SetBounds(302, 282, 86, 28);
                buttonCancel.DialogResult = DialogResult.Cancel;
                // A modeless form is not closed by its DialogResult.
                buttonCancel.Click += delegate { Close(); };
                buttonOK.Anchor = buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                CancelButton = buttonCancel;
                Controls.AddRange(new Control[] { labelMotion, votesGridView, buttonOK, buttonCancel });
                FormClosed += new FormClosedEventHandler(VoteForm_FormClosed);
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "V2NR8GXK5DQW3JHT");
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// xml is the roll call's group with its statuses. Members not voting take part only with
        /// option VotingForAll, absent and excused ones only with PresentForAll; present members
        /// start at Yes with VoteYesForAll. Order: mover and seconder first with VoteSynch, then at
        /// random with VoteRandom, then as in the roll call with VoteOrder, else by name. Without
        /// a roll call the form is not shown.
        /// </summary>
        public void ShowItWithXML(string xml, string group, string lastMover, string lastSeconder)
        {
            try
            {
                DeputiesGroup deputies = new DeputiesGroup();
                if (!string.IsNullOrEmpty(xml))
                {
                    deputies.LoadFromString(xml);
                }
                if (lastMover != null && lastSeconder != null)
                {
                    labelMotion.Text = string.Format("Moved by {0}, seconded by {1}.", lastMover, lastSeconder);
                }
                Random random = new Random();
                for (int i = 0; i < deputies.Count; i++)
                {
                    Deputy deputy = deputies[i];
                    deputy._voteSortKey1_Motion = Options.m_intOpts[OptionsValue.ovVoteSynch] == 0 ? 0
                        : deputy._name == lastMover ? 1 : deputy._name == lastSeconder ? 2 : 3;
                    deputy._voteSortKey2_rnd = Options.m_intOpts[OptionsValue.ovVoteRandom] == 0 ? 0 : random.Next();
                    deputy._voteSortKey3_RollCall = Options.m_intOpts[OptionsValue.ovVoteOrder] == 0 ? 0 : i;
                }
                foreach (Deputy deputy in deputies.OrderBy(d => d._voteSortKey1_Motion).ThenBy(d => d._voteSortKey2_rnd)
                    .ThenBy(d => d._voteSortKey3_RollCall).ThenBy(d => d._name))
                {
                    if (!deputy._vote && Options.m_intOpts[OptionsValue.ovVotingForAll] == 0)
                        continue;
                    if (deputy.Present)
                        AddRow(deputy._name, Options.m_intOpts[OptionsValue.ovVoteYesForAll] != 0 ? 0 : -1);
                    else if ((deputy.Absent || deputy.Excused) && Options.m_intOpts[OptionsValue.ovPresentForAll] != 0)
                        AddRow(deputy._name, deputy.Absent ? 3 : 4);
                }
                if (votesGridView.Rows.Count == 0)
                {
                    MessageBoxEx.Show(Properties.Resources.NoRollCall, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Dispose();
                    return;
                }
                Show(NativeMethods.FindWindow("OpusApp"));
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "K8PZT3WM6YBC2QXE");
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// A member's row with the vote of index vote in m_votes checked; -1 checks none.
        /// </summary>
        private void AddRow(string name, int vote)
        {
            votesGridView.Rows.Add(new object[] { name }.Concat(m_votes.Select((v, i) => (object)(i == vote))).ToArray());
        }

        /// <summary>
        /// The index in m_votes of the row's vote, -1 for none.
        /// </summary>
        private int GetVote(DataGridViewRow row)
        {
            for (int i = 0; i < m_votes.Length; i++)
            {
                if (true.Equals(row.Cells[i + 1].Value))
                    return i;
            }
            return -1;
        }

        private void votesGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // One vote per member: checking one clears the others.
            if (e.RowIndex >= 0 && e.ColumnIndex > 0 && true.Equals(votesGridView[e.ColumnIndex, e.RowIndex].Value))
            {
                for (int i = 1; i <= m_votes.Length; i++)
                {
                    if (i != e.ColumnIndex)
                        votesGridView[i, e.RowIndex].Value = false;
                }
                votesGridView.InvalidateRow(e.RowIndex);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            votesGridView.EndEdit();
            foreach (DataGridViewRow row in votesGridView.Rows)
            {
                if (GetVote(row) < 0)
                {
                    votesGridView.CurrentCell = row.Cells[1];
                    MessageBox.Show(this, Properties.Resources.VoteMustBeDef, Text);
                    return;
                }
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// E.g. "&lt;bold&gt;Vote result.&lt;/bold&gt;\r\n&lt;bold&gt;Yes:&lt;/bold&gt; A, B.\r\n
        /// &lt;bold&gt;Absent:&lt;/bold&gt; C.\r\n&lt;bold&gt;Total:&lt;/bold&gt; Yes 2, No 0, Abstain 0,
        /// Absent 1, Excused 0.\r\nMotion passed unanimously." The last line only when nobody
        /// voted No or Abstain.
        /// </summary>
        private string GetFormatedText()
        {
            string sResult = string.Format("<bold>{0}.</bold>", Text);
            int[] counts = new int[m_votes.Length];
            for (int i = 0; i < m_votes.Length; i++)
            {
                List<string> names = new List<string>();
                foreach (DataGridViewRow row in votesGridView.Rows)
                {
                    if (GetVote(row) == i)
                        names.Add((string)row.Cells[0].Value);
                }
                if (names.Count > 0)
                    sResult += string.Format("\r\n<bold>{0}:</bold> {1}.", m_votes[i], string.Join(", ", names));
                counts[i] = names.Count;
            }
            sResult += string.Format("\r\n<bold>Total:</bold> {0}.", string.Join(", ", m_votes.Select((vote, i) => vote + " " + counts[i])));
            if (counts[0] > 0 && counts[1] == 0 && counts[2] == 0)
                sResult += "\r\n" + Options.m_stringOpts[OptionsValue.ovVoteUnanimously];
            return sResult;
        }

        private void VoteForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (CloseEvent != null)
            {
                if (DialogResult == DialogResult.OK)
                    CloseEvent(GetFormatedText(), true, uTime);
                else
                    CloseEvent(string.Empty, false, uTime);
            }
        }
    }
}
