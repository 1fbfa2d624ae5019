/*
 * Property page that binds six vote texts to string options and six check boxes to integer options
 * through parallel static arrays, and builds its controls in loops from those arrays. Load copies
 * the option values into the controls, and each edit recomputes IsDirty across all twelve. When
 * dirty, Apply refuses if any text box fails CheckIfTextBoxNoEmpty and otherwise writes every
 * value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorvaLia;

namespace Configurator
{
    /// <summary>
    /// Vote texts and vote options that the vote form reads. Each text box and check box maps to
    /// one option; check boxes are stored as 1 or 0.
    /// </summary>
    public class PageVote : PropertyPage
    {
        /// <summary>
        /// The option arrays and their label or text arrays are matched by index, so they must keep
        /// the same length and order. The control arrays take their lengths from the option arrays.
        /// </summary>
        static readonly OptionsValue[] s_textOptions = { OptionsValue.ovVoteYes, OptionsValue.ovVoteNo, OptionsValue.ovVoteAbstain,
            OptionsValue.ovVoteAbsent, OptionsValue.ovVoteExcused, OptionsValue.ovVoteUnanimously };
        static readonly string[] s_textLabels = { "Yes:", "No:", "Abstain:", "Absent:", "Excused:", "Unanimous:" };
        static readonly OptionsValue[] s_checkOptions = { OptionsValue.ovVotingForAll, OptionsValue.ovPresentForAll, OptionsValue.ovVoteYesForAll,
            OptionsValue.ovVoteSynch, OptionsValue.ovVoteRandom, OptionsValue.ovVoteOrder };
        static readonly string[] s_checkTexts = { "List members without a vote", "List absent and excused members", "Preset Yes for present members",
            "Mover and seconder vote first", "List the members in random order", "List the members in roll call order" };

        private readonly TextBox[] _texts = new TextBox[s_textOptions.Length];
        private readonly CheckBox[] _checks = new CheckBox[s_checkOptions.Length];

        public PageVote()
        {
            InitializeComponent();
        }

        public override bool Apply()
        {
            if (!IsDirty)
                return true;
            // All texts are checked before any option is written, so a refused Apply leaves
            // Options unchanged and IsDirty still set.
            foreach (TextBox text in _texts)
                if (!CheckIfTextBoxNoEmpty(text))
                    return false;

            for (int i = 0; i < _texts.Length; i++)
                Options.m_stringOpts[s_textOptions[i]] = _texts[i].Text;
            for (int i = 0; i < _checks.Length; i++)
                Options.m_intOpts[s_checkOptions[i]] = _checks[i].Checked ? 1 : 0;
            IsDirty = false;
            return true;
        }

        public override void ReLoadAfterImport()
        {
            PageVote_Load(null, null);
        }

        public override void UpdateDirty()
        {
            bool dirty = false;
            for (int i = 0; i < _texts.Length; i++)
                dirty |= _texts[i].Text != Options.m_stringOpts[s_textOptions[i]];
            for (int i = 0; i < _checks.Length; i++)
                dirty |= _checks[i].Checked != (Options.m_intOpts[s_checkOptions[i]] != 0);
            IsDirty = dirty;
        }

        private void PageVote_Load(object sender, EventArgs e)
        {
            for (int i = 0; i < _texts.Length; i++)
                _texts[i].Text = Options.m_stringOpts[s_textOptions[i]];
            for (int i = 0; i < _checks.Length; i++)
                _checks[i].Checked = Options.m_intOpts[s_checkOptions[i]] != 0;
            UpdateDirty();
        }

        private void UpdateDirtyAsHandler(object sender, EventArgs e)
        {
            UpdateDirty();
        }

        /// <summary>
        /// Text rows are 28 pixels apart, so the sixth box sits at y = 24 + 5 * 28 = 164, inside
        /// the 200-high group. More options would need taller group boxes.
        /// </summary>
        private void InitializeComponent()
        {
            GroupBox groupBoxTexts = new GroupBox();
            GroupBox groupBoxOptions = new GroupBox();
            this.SuspendLayout();
            // 
            // groupBoxTexts: one label and text box per vote text, named after the option without "ov"
            // 
            groupBoxTexts.Location = new Point(3, 3);
            groupBoxTexts.Size = new Size(520, 200);
            groupBoxTexts.Text = "Vote texts";
            for (int i = 0; i < _texts.Length; i++)
            {
                groupBoxTexts.Controls.Add(new Label { AutoSize = true, Location = new Point(10, 27 + i * 28), Text = s_textLabels[i] });
                _texts[i] = new TextBox { Location = new Point(110, 24 + i * 28), Name = "textBox" + s_textOptions[i].ToString().Substring(2), Size = new Size(395, 22), TabIndex = i };
                _texts[i].TextChanged += new EventHandler(this.UpdateDirtyAsHandler);
                groupBoxTexts.Controls.Add(_texts[i]);
            }
            // 
            // groupBoxOptions
            // 
            groupBoxOptions.Location = new Point(3, 210);
            groupBoxOptions.Size = new Size(520, 190);
            groupBoxOptions.Text = "Vote list";
            for (int i = 0; i < _checks.Length; i++)
            {
                _checks[i] = new CheckBox { AutoSize = true, Location = new Point(10, 24 + i * 27), Name = "checkBox" + s_checkOptions[i].ToString().Substring(2), Text = s_checkTexts[i], TabIndex = i };
                _checks[i].CheckedChanged += new EventHandler(this.UpdateDirtyAsHandler);
                groupBoxOptions.Controls.Add(_checks[i]);
            }
            // 
            // PageVote
            // 
            this.Controls.Add(groupBoxTexts);
            this.Controls.Add(groupBoxOptions);
            this.Name = "PageVote";
            this.Size = new Size(530, 410);
            this.Load += new EventHandler(this.PageVote_Load);
            this.ResumeLayout(false);
        }
    }
}
