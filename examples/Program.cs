// EvviLin 的示例：销售界面的一部分。按货号取尺码与颜色，卖出一行，把销售单送到总部。
// 用法：Example.exe 货号 [数量]
using System;
using System.Data;
using System.Linq;
using DevExpress.XtraEditors;

namespace EvviLin.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            // At least one argument is required. A second argument, if given, must be an integer
            // or int.Parse throws, and it defaults to 1.
            string goodsId = args[0];
            int quantity = args.Length > 1 ? int.Parse(args[1]) : 1;
            const decimal price = 100;

            Dictionary dictionary = new Dictionary();
            ComboBoxEdit comSize = new ComboBoxEdit();
            ComboBoxEdit comColor = new ComboBoxEdit();
            dictionary.GetDictSize(comSize, goodsId);
            dictionary.GetDictColor(comColor, goodsId);
            // Items is non-generic, so Cast<object>() lets string.Join print each item's
            // ToString().
            Console.WriteLine("尺码：" + string.Join(", ", comSize.Properties.Items.Cast<object>()));
            Console.WriteLine("颜色：" + string.Join(", ", comColor.Properties.Items.Cast<object>()));

            // An empty list gives an empty size; otherwise the first entry is used.
            string size = comSize.Properties.Items.Count > 0 ? comSize.Properties.Items[0].ToString() : "";
            // Only the text before a full-width colon is kept: "A：B" gives "A", and text without a
            // colon stays whole.
            string color = comColor.Properties.Items.Count > 0 ? comColor.Properties.Items[0].ToString().Split('：')[0] : "";
            DataTable dt = Table("GoodsId", "ColorId", "GoodsLong", "GoodsSize", "Quantity", "UnitPrice", "RetailPrice",
                                 "BalancePrice", "RetailPriceUP", "Discount", "lSale", "BuisnessMan", "Integral");
            // Values follow the column order; the single price fills all four price columns.
            dt.Rows.Add(goodsId, color, "", size, quantity, price, price, price, price, 1, "0", "S01：张三", 0);
            DataTable dt1 = Table("PaymentId", "Amount", "IsReturnChange");
            // One payment covers the whole sale, for example 3 × 100 = 300.
            dt1.Rows.Add("01", quantity * price, "1");

            // The other tables are passed empty, with columns only, and the date passed is
            // yesterday's.
            string billNo = ShopSales.Business2(dt, dt1, "C001", "", "U01", "", "0", Table("TokenCoilId", "PaymentName"), "班次",
                                                Table("VIP", "Payment"), "POS1", DateTime.Today.AddDays(-1), "", "", 0);
            Console.WriteLine("单号：" + billNo);
            Console.WriteLine("信息：" + ShopSales.ReturnMessage);
        }

        /// <summary>
        /// No column types are given, so every column holds text.
        /// </summary>
        static DataTable Table(params string[] columns)
        {
            DataTable table = new DataTable();
            foreach (string column in columns)
                table.Columns.Add(column);
            return table;
        }
    }
}
