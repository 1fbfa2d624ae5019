using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using NorvaLia;
using NorvaLia.AutomatizationForms;
using NorvaLiaTests;
using PelviVan;
using Xunit;
using App = ConfiguratorTests.App;

namespace PelviVanTests
{
    /// <summary>
    /// Roll call, motion and vote through the ribbon in the Word stand-in, with the group of
    /// Groups.xml (Anna Berg, John Smith, Maria Lopez not voting, Peter O'Neill) and the play
    /// control put before each text.
    /// </summary>
    [Collection("NorvaLia registry")]
    public class PelviVanEditorsTests : IDisposable
    {
        /// <summary>
        /// CLSID of the play control; the ProgID key written in the constructor points to it.
        /// </summary>
        const string PlayCtrl = "{A0418111-CD85-4969-8385-297EC9EBB3A8}";
        const string RollCallText = "\u0001Roll Call.\rPresent: Anna Berg, Maria Lopez (Not voting).\rAbsent: John Smith.\rExcused: Peter O'Neill.\r";
        /// <summary>
        /// Field initializers run before the constructor body, so these snapshots hold the values
        /// from before the constructor overwrites them.
        /// </summary>
        readonly IDisposable[] _saved =
        {
            new RegRestore(Registry.ClassesRoot, @"CALRAFENPlayCtrl.CALRAFENPlayCtrlCtrl.1\CLSID", ""),
            new RegRestore(Registry.ClassesRoot, @"CLSID\" + PlayCtrl + @"\InprocServer32", "Class", "CodeBase"),
            RegRestore.Settings(Options.GetSettingsRootRegKey(), OptionsValue.optWordBeforeText),
            new RegRestore(Registry.CurrentUser, Options.RegistryKeyPositions + @"\" + typeof(RollCallForm), "Left", "Top", "Right", "Bottom", "State"),
        };
        readonly Host _host;

        public PelviVanEditorsTests()
        {
            // The play control registered as the registration step does.
            Registry.ClassesRoot.CreateSubKey(@"CALRAFENPlayCtrl.CALRAFENPlayCtrlCtrl.1\CLSID").SetValue("", PlayCtrl);
            using (var k = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + PlayCtrl + @"\InprocServer32"))
            {
                k.SetValue("Class", "ComServers.PlayCtrl");
                // CodeBase points to ComServers.dll next to the add-in's assembly.
                k.SetValue("CodeBase", Path.Combine(Path.GetDirectoryName(typeof(Addin).Assembly.Location), "ComServers.dll"));
            }
            // Makes the add-in put a play control before each inserted text.
            Options.m_intOpts[OptionsValue.optWordBeforeText] = 1;
            _host = new Host();
        }

        public void Dispose()
        {
            // Copied with ToArray, because disposing a form removes it from OpenForms during the
            // loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                form.Dispose();
            _host.Dispose();
            foreach (IDisposable s in Enumerable.Reverse(_saved)) s.Dispose();
        }

        string Text { get { return _host.Doc.Content.Text; } }

        void Click(string id) { _host.Connect.OnButtonClick(new Ctl(id)); }

        static T Open<T>() where T : Form
        {
            // DoEvents lets the form opened by the click show; Single fails unless exactly one
            // form of that type is open.
            Application.DoEvents();
            return Application.OpenForms.OfType<T>().Single();
        }

        static DataGridView Grid(Form form, string name) { return (DataGridView)form.Controls[name]; }

        static void Press(Form form, string button)
        {
            ((Button)form.Controls[button]).PerformClick();
            Application.DoEvents();
        }

        /// <summary>A roll call through the ribbon: per member its status column (2 Present, 3 Absent, 4 Excused).</summary>
        RollCallForm RollCall(params int[] status)
        {
            // Fewer statuses than rows leave the remaining rows as the form fills them; RollCall()
            // with none leaves all rows unchanged.
            Click(ToolbarBase.BUTTON_ROLLCALL_ID);
            RollCallForm form = Open<RollCallForm>();
            for (int i = 0; i < status.Length; i++)
                Grid(form, "deputiesGridView").Rows[i].Cells[status[i]].Value = true;
            return form;
        }

        void Motion()
        {
            Click(ToolbarBase.BUTTON_MOTION_ID);
            MotionForm form = Open<MotionForm>();
            // Setting Text enters the action as free text.
            form.Controls["comboAction"].Text = "Approve the agenda";
            ((ComboBox)form.Controls["comboMover"]).SelectedItem = "Maria Lopez";
            ((ComboBox)form.Controls["comboSeconder"]).SelectedItem = "Anna Berg";
            Press(form, "buttonOK");
        }

        [Fact]
        public void RollCall_PutsTheStatusesAfterAPlayControl()
        {
            // Anna Present, John Absent, Maria Present, Peter Excused.
            Press(RollCall(2, 3, 2, 4), "buttonOK");
            Assert.Equal(RollCallText, Text);
            Assert.True(Globals.IsHCControl(_host.Doc.InlineShapes.Item(1)));
        }

        [Fact]
        public void SecondRollCall_StartsFromTheFirstOnesStatuses_CancelPastesNothing()
        {
            Press(RollCall(2, 3, 2, 4), "buttonOK");
            RollCallForm form = RollCall();
            // Each row must have exactly one of columns 2 to 4 checked; the second roll call opens
            // with the first one's statuses.
            Assert.Equal(new[] { 2, 3, 2, 4 }, Grid(form, "deputiesGridView").Rows.Cast<DataGridViewRow>()
                .Select(r => Enumerable.Range(2, 3).Single(c => (bool)r.Cells[c].Value)));
            // Cancel must leave the document text unchanged.
            Press(form, "buttonCancel");
            Assert.Equal(RollCallText, Text);
        }

        [Fact]
        public void Motion_PutsActionMoverAndSeconder()
        {
            Press(RollCall(2, 3, 2, 4), "buttonOK");
            Motion();
            Assert.Equal(RollCallText + "\u0001Motion: Approve the agenda.\rMoved by: Maria Lopez.\rSeconded by: Anna Berg.\r", Text);
        }

        [Fact]
        public void Vote_PutsEachVoteAndTheTotals_UnanimousOnlyWithoutNoOrAbstain()
        {
            Press(RollCall(2, 3, 2, 4), "buttonOK");
            Motion();
            // The text length before the vote lets the assert compare only what the vote adds.
            int start = Text.Length;
            Click(ToolbarBase.BUTTON_VOTE_ID);
            Press(Open<VoteForm>(), "buttonOK");
            // With no change, every present member votes Yes, and No 0 with Abstain 0 gives the
            // unanimous line.
            Assert.Equal("\u0001Vote result.\rYes: Anna Berg, Maria Lopez.\rAbsent: John Smith.\rExcused: Peter O'Neill.\r"
                + "Total: Yes 2, No 0, Abstain 0, Absent 1, Excused 1.\rMotion passed unanimously.\r", Text.Substring(start));
            start = Text.Length;
            Click(ToolbarBase.BUTTON_VOTE_ID);
            VoteForm form = Open<VoteForm>();
            // In the votes grid, column 2 is No.
            Grid(form, "votesGridView").Rows[0].Cells[2].Value = true; // Anna Berg: No
            Press(form, "buttonOK");
            // With one No, the totals line ends the text and no unanimous line follows.
            Assert.EndsWith("Total: Yes 1, No 1, Abstain 0, Absent 1, Excused 1.\r", Text.Substring(start));
        }

        [Fact]
        public void MotionOrVoteBeforeAnyRollCall_IsRefused()
        {
            foreach (string id in new[] { ToolbarBase.BUTTON_MOTION_ID, ToolbarBase.BUTTON_VOTE_ID })
            {
                // The click shows a modal message box, so App.Answer runs on another thread to
                // answer it and returns its text.
                Task<string> answer = Task.Run(() => App.Answer(DialogResult.OK));
                Click(id);
                Assert.Equal("Take a roll call first: the members present move, second and vote.", answer.Result);
            }
            // Both refusals insert nothing into the document.
            Assert.Equal("", Text);
        }
    }
}
