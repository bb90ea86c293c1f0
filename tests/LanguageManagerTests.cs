/*
 * Writes a two-row language pack to Language.xml beside the tests and checks GetLanguage against
 * it. A known key gives its text, and an unknown id comes back unchanged.
 */
using System;
using System.IO;
using Xunit;

namespace EvviLin.Tests
{
    public class LanguageManagerTests
    {
        [Fact]
        public void GetLanguageGivesThePacksTextOrTheId()
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language.xml"), "<Pack>" +
                "<Language><LanguageID>A</LanguageID><ModuleID>Sales</ModuleID><ID>btnSave</ID><Text>保存</Text></Language>" +
                "<Language><LanguageID>B</LanguageID><ModuleID>Stock</ModuleID><ID>btnSave</ID><Text>存盘</Text></Language>" +
                "</Pack>");

            Assert.Equal("保存", LanguageManager.GetLanguage("Sales", "btnSave"));
            // The Stock and btnSave pair exists only under language B, with the text 存盘.
            Assert.Equal("存盘", LanguageManager.GetLanguage("Stock", "btnSave", "B"));
            Assert.Equal("btnExit", LanguageManager.GetLanguage("Sales", "btnExit"));
        }
    }
}
