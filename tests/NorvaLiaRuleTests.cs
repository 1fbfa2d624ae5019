/*
 * Checks that SortActionsIfNeed reorders the list only when DeputiesSortType is Alphabetical, with
 * that option put back afterwards.
 */
using Microsoft.Win32;
using NorvaLia;
using Xunit;

namespace NorvaLiaTests
{
    [Collection("NorvaLia registry")]
    public class NorvaLiaRuleTests
    {
        [Fact]
        public void Actions_SortedOnlyWhenAlphabetical()
        {
            using (RegRestore.Settings(Registry.CurrentUser, OptionsValue.DeputiesSortType))
            {
                var actions = new ActionList();
                // Items are given either as a CDATA Name element or as a Name attribute, and both
                // forms load.
                actions.LoadFromString("<Root><ActionsDep><Item><Name><![CDATA[b]]></Name></Item><Item Name=\"c\"/><Item><Name><![CDATA[a]]></Name></Item></ActionsDep></Root>");
                Options.m_intOpts[OptionsValue.DeputiesSortType] = (int)Options.SortingTypesActions.Manual;
                actions.SortActionsIfNeed();
                // Manual sorting keeps load order; string.Join relies on each action's ToString
                // giving its name.
                Assert.Equal("b c a", string.Join(" ", actions));
                Options.m_intOpts[OptionsValue.DeputiesSortType] = (int)Options.SortingTypesActions.Alphabetical;
                actions.SortActionsIfNeed();
                Assert.Equal("a b c", string.Join(" ", actions));
            }
        }
    }
}
