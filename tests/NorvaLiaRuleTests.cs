using System.Xml;
using Microsoft.Win32;
using NorvaLia;
using Xunit;

namespace NorvaLiaTests
{
    [Collection("NorvaLia registry")]
    public class NorvaLiaRuleTests
    {
        [Fact]
        public void RegistryXml_RoundTripsAKeyTree()
        {
            const string src = @"Software\NorvaLiaTests\Src", dst = @"Software\NorvaLiaTests\Dst";
            try
            {
                EZ_Std.RegKey.SetVal(Registry.CurrentUser, src, "Int", -5, RegistryValueKind.DWord);
                EZ_Std.RegKey.SetVal(Registry.CurrentUser, src, "Str", "a <b> & 'c'", RegistryValueKind.String);
                EZ_Std.RegKey.SetVal(Registry.CurrentUser, src, "List", new[] { "x", "y z" }, RegistryValueKind.MultiString);
                EZ_Std.RegKey.SetVal(Registry.CurrentUser, src + @"\Sub\Deep", "Bin", new byte[] { 0, 255, 7 }, RegistryValueKind.Binary);
                EZ_Std.RegKey.SetVal(Registry.CurrentUser, src + @"\Sub", "Long", 1L << 40, RegistryValueKind.QWord);

                var doc = new XmlDocument();
                XmlNode root = doc.AppendChild(doc.CreateElement("RegistrySettings"));
                EZ_Std.AddRegKeyToXmlNode(root, Registry.CurrentUser, src);
                Assert.Equal(3, root.SelectNodes("Val").Count);
                var reloaded = new XmlDocument();
                reloaded.LoadXml(doc.OuterXml);
                EZ_Std.RestoreRegKeyFromXmlNode(reloaded.DocumentElement, Registry.CurrentUser, dst);

                Assert.Equal(EZ_Std.RegTreeForPrint(Registry.CurrentUser, src, "", 100).Replace("Src", "Dst"),
                             EZ_Std.RegTreeForPrint(Registry.CurrentUser, dst, "", 100));
                Assert.Equal(new[] { "x", "y z" }, EZ_Std.RegKey.GetVal(Registry.CurrentUser, dst, "List", null));
                Assert.Equal(new byte[] { 0, 255, 7 }, EZ_Std.RegKey.GetVal(Registry.CurrentUser, dst + @"\Sub\Deep", "Bin", null));
                Assert.Equal("def", EZ_Std.RegKey.GetVal(Registry.CurrentUser, dst + @"\None", "Str", "def"));

                reloaded.DocumentElement.SelectSingleNode("Val").Attributes["Kind"].Value = "NoSuchKind";
                Assert.ThrowsAny<System.Exception>(() => EZ_Std.RestoreRegKeyFromXmlNode(reloaded.DocumentElement, Registry.CurrentUser, dst));
            }
            finally
            {
                EZ_Std.RegKey.DeleteSubKeyTree(Registry.CurrentUser, @"Software\NorvaLiaTests", false);
            }
        }

        [Fact]
        public void OptionsTable_RowsAtTheirPositions_CallerNamesShareEntries()
        {
            for (int i = 0; i < Options.m_ItemsDescr.Length; i++)
                Assert.Equal((OptionsValue)i, Options.m_ItemsDescr[i].ovOid);
            Assert.Equal("PrintType", Options.GetItemRegValName(OptionsValue.PrintTimeType));
            Assert.Equal("UseDebugLog", Options.GetItemRegValName(OptionsValue.UseDebug));
            Assert.Equal("ActiveGroup", Options.GetItemRegValName(OptionsValue.extGroupLastName));
            Assert.Equal("HotKeyAddRollCall", Options.GetItemRegValName((OptionsValue)76));
            Assert.Equal("ShowConfiguratorTab", Options.GetItemRegValName(OptionsValue.ShowConfiguratorTab));
            Assert.Equal(Options.PdfExpType.PdfExpAdobe, Options.PdfExpType.Adobe);
        }

        [Fact]
        public void Actions_SortedOnlyWhenAlphabetical()
        {
            using (RegRestore.Settings(Registry.CurrentUser, OptionsValue.DeputiesSortType))
            {
                var actions = new ActionList();
                actions.LoadFromString("<Root><ActionsDep><Item><Name><![CDATA[b]]></Name></Item><Item Name=\"c\"/><Item><Name><![CDATA[a]]></Name></Item></ActionsDep></Root>");
                Options.m_intOpts[OptionsValue.DeputiesSortType] = (int)Options.SortingTypesActions.Manual;
                actions.SortActionsIfNeed();
                Assert.Equal("b c a", string.Join(" ", actions));
                Options.m_intOpts[OptionsValue.DeputiesSortType] = (int)Options.SortingTypesActions.Alphabetical;
                actions.SortActionsIfNeed();
                Assert.Equal("a b c", string.Join(" ", actions));
            }
        }

        [Fact]
        public void ConvStrToInt32_BadTextGivesZero()
        {
            Assert.Equal(255, EZ_Std.ConvStrToInt32("ff", 16, "TEST"));
            Assert.Equal(0, EZ_Std.ConvStrToInt32("12x", 10, "TEST"));
        }
    }
}
