/*
 * Checks the lists that Dictionary fills from the head office database: goods lengths, sizes and
 * colours, payment ways, salesmen, departments, groups and VIP grades. Each test writes its own
 * database through TestData, or deletes it to make head office unreachable. It then calls
 * Dictionary and compares the combo items or returned values with the rows written there. Dialogs
 * that appear during a call are closed by timers armed with OnDialog before that call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using Dorvitec.Generic;
using Xunit;
using static EvviLin.Tests.TestData;

namespace EvviLin.Tests
{
    public class DictionaryTests
    {
        /// <summary>
        /// Both overloads give the items in list order, cast to string, so the asserts check order
        /// as well as content.
        /// </summary>
        static string[] Items(ComboBoxEdit comboBoxEdit)
        {
            return comboBoxEdit.Properties.Items.Cast<string>().ToArray();
        }

        static string[] Items(RepositoryItemComboBox comboBox)
        {
            return comboBox.Items.Cast<string>().ToArray();
        }

        [Fact]
        public void GoodsListsHoldTheGoodsLengthsSizesAndColours()
        {
            WriteHeadOffice();
            Dictionary dictionary = new Dictionary();
            ComboBoxEdit comLong = new ComboBoxEdit(), comSize = new ComboBoxEdit(), comColor = new ComboBoxEdit();
            RepositoryItemComboBox ricbLong = new RepositoryItemComboBox(), ricbSize = new RepositoryItemComboBox(), ricbColor = new RepositoryItemComboBox();

            // In the default database G001 has one length, two sizes and two colours. G002's
            // colour 03 must not appear.
            dictionary.GetDictLong(comLong, "G001");
            dictionary.GetDictSize(comSize, "G001");
            dictionary.GetDictColor(comColor, "G001");
            dictionary.GetDictLong(ricbLong, "G001");
            dictionary.GetDictSize(ricbSize, "G001");
            dictionary.GetDictColor(ricbColor, "G001");

            Assert.Equal(new[] { "100" }, Items(comLong));
            Assert.Equal(new[] { "M", "L" }, Items(comSize));
            // Colour items join id and name with a full-width colon, as in 01：白色.
            Assert.Equal(new[] { "01：白色", "02：蓝色" }, Items(comColor));
            Assert.Equal(Items(comLong), Items(ricbLong));
            Assert.Equal(Items(comSize), Items(ricbSize));
            Assert.Equal(Items(comColor), Items(ricbColor));

            //空货号只清空列表
            File.Delete(HeadOfficePath);
            // The database is gone, so any head office call would open the unreachable dialog, and
            // nothing here closes it. The lists come back empty and the test finishes, which shows
            // that an empty goods id only clears the lists that earlier calls filled.
            dictionary.GetDictLong(ricbLong, "");
            dictionary.GetDictSize(ricbSize, "");
            dictionary.GetDictColor(ricbColor, "");
            Assert.Empty(Items(ricbLong).Concat(Items(ricbSize)).Concat(Items(ricbColor)));
        }

        [Fact]
        public void UnreachableHeadOfficeIsShownOnce()
        {
            File.Delete(HeadOfficePath);
            Dictionary dictionary = new Dictionary();
            ComboBoxEdit comColor = new ComboBoxEdit();
            List<string> captions = new List<string>();
            // Each closeDialog call arms a new one-shot timer, and one timer handles only one
            // dialog. So it has to run before every call that may show a dialog.
            Action closeDialog = () => OnDialog(form => { captions.Add(form.Text); form.Close(); });

            closeDialog();
            dictionary.GetDictColor(comColor, "G001");
            Assert.Empty(Items(comColor));

            closeDialog();
            // An unreachable head office gives an empty string here. A salesman outside the
            // customer's group gives null instead (see the salesmen test).
            Assert.Equal("", dictionary.GetSalesManByCustomer("S01", "C001"));

            closeDialog();
            dictionary.GetDictPayway(new RepositoryItemComboBox());

            // Each of the three calls is expected to show its own dialog with this caption.
            Assert.Equal(new[] { "无法连接到服务器", "无法连接到服务器", "无法连接到服务器" }, captions);
        }

        static DataTable PaywayTable()
        {
            return Table("PaymentId,PaymentName,Amount,IsReturnChange,SetDefault,IsAddValue,IsTokenCoil");
        }

        [Fact]
        public void PaymentWaysComeFromHeadOfficeAndAreCached()
        {
            WriteHeadOffice();
            // The working directory is set to the test output folder, so any relative path used
            // during the calls resolves there.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Dictionary dictionary = new Dictionary();
            RepositoryItemComboBox comPayway = new RepositoryItemComboBox();

            dictionary.GetDictPayway(comPayway);
            DataTable dt = dictionary.GetDictPaywayDt(PaywayTable(), "");

            Assert.Equal(new[] { "01：现金", "02：银行卡" }, Items(comPayway));
            // NumNO is not a column of PaywayTable, so the result is expected to gain it. With an
            // empty amount argument, the default payment 01 carries 500 and NumNO 0, and payment
            // 02 carries 0 and no NumNO.
            Assert.Equal(new[] { "01:500:1:1:0", "02:0:0:0:" },
                dt.Rows.Cast<DataRow>().Select(r => r["PaymentId"] + ":" + r["Amount"] + ":" + r["IsReturnChange"] + ":" + r["SetDefault"] + ":" + r["NumNO"]));
            DataSet cache = new DataSet();
            // The payment list is also expected in this fixed file, in head office order.
            cache.ReadXml(@"C:\dorvitec\PaymentXmlDoc.xml");
            Assert.Equal(new[] { "01", "02" }, cache.Tables[0].Rows.Cast<DataRow>().Select(r => r["PaymentId"]));
        }

        [Fact]
        public void PaymentWaysComeFromTheVipSystemOnlineAndFromLocalDataOffline()
        {
            WriteHeadOffice();
            // Local.xml holds the offline payment list, which has one payment, 09, marked as a
            // token coil.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Local.xml"), "<Local>" +
                "<RetailPayment><PaymentId>09</PaymentId><PaymentName>礼券</PaymentName><ReturnChange>0</ReturnChange><SetDefault>0</SetDefault><IsAddValue>1</IsAddValue><IsTokenCoil>1</IsTokenCoil></RetailPayment>" +
                "</Local>");
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Dictionary dictionary = new Dictionary();
            Func<DataTable, string[]> rows = dt => dt.Rows.Cast<DataRow>().Select(r => r["PaymentId"] + ":" + r["Amount"] + ":" + r["IsTokenCoil"]).ToArray();

            // IsOffline is a static flag shared by every test, so the finally puts it back to
            // online even when an assertion fails.
            try
            {
                GenericObject.IsOffline = false;
                // Online, the rows are head office payments 01 and 02 with their IsTokenCoil
                // values 0 and 1, and the amount 80 goes to the default payment 01.
                Assert.Equal(new[] { "01:80:0", "02:0:1" }, rows(dictionary.GetDictPaywayDt2(PaywayTable(), "80")));
                GenericObject.IsOffline = true;
                // Offline, only Local.xml's payment 09 is expected, and with an empty amount it
                // gets 500.
                Assert.Equal(new[] { "09:500:1" }, rows(dictionary.GetDictPaywayDt2(PaywayTable(), "")));
            }
            finally
            {
                GenericObject.IsOffline = false;
            }
        }

        [Fact]
        public void SalesmenAreLookedUpWithinTheCustomersGroupAndShop()
        {
            WriteHeadOffice();
            Dictionary dictionary = new Dictionary();
            Func<string[]> salesmen = () => dictionary.GetSalesManListByCustomer("C001").Select(s => s.SalesManId).ToArray();

            // C001 and C002 share group 东, so S02, who belongs to C002, is accepted. S03 belongs
            // to C003 in group 南, so that lookup gives null.
            Assert.Equal("S02：李四", dictionary.GetSalesManByCustomer("S02", "C001"));
            Assert.Null(dictionary.GetSalesManByCustomer("S03", "C001"));
            // The list is not limited to the group, since S03 is in it. Only S04 is left out, and
            // S04's MarriageState is 未婚 while the others read 已婚.
            Assert.Equal(new[] { "S01", "S02", "S03" }, salesmen());

            // The database is rewritten between calls on the same Dictionary, so the option is
            // read again. With NotInputOtherShopBusi set to 1, only salesmen of C001 itself
            // remain.
            WriteHeadOffice("<Option><Name>NotInputOtherShopBusi</Name><Value>1</Value></Option>");
            Assert.Equal(new[] { "S01" }, salesmen());
        }

        [Fact]
        public void DepartmentGroupAndVipGradeListsHoldHeadOfficeEntries()
        {
            WriteHeadOffice("<Department><DepartmentName>销售部</DepartmentName></Department>" +
                            "<Group><GroupName>华东</GroupName></Group><Group><GroupName>华南</GroupName></Group>" +
                            "<VipGrade><VipGradeName>金卡</VipGradeName></VipGrade>");
            Dictionary dictionary = new Dictionary();
            ComboBoxEdit comDepartment = new ComboBoxEdit(), comGroup = new ComboBoxEdit(), comVipGrade = new ComboBoxEdit();

            // Items keep the order of the rows in the database file, for example 华东 before 华南.
            dictionary.GetDepartmentList(comDepartment);
            dictionary.GetGroupList(comGroup);
            dictionary.GetVipGradeList(comVipGrade);

            Assert.Equal(new[] { "销售部" }, Items(comDepartment));
            Assert.Equal(new[] { "华东", "华南" }, Items(comGroup));
            Assert.Equal(new[] { "金卡" }, Items(comVipGrade));
        }
    }
}
