/*
 * Shared helpers for the tests: one head office database file that each test rewrites or deletes,
 * a builder for small string tables, and a hook that handles a modal dialog opened during a call.
 * Tests run one at a time because they share that file and static flags, which the assembly
 * attribute below enforces.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

//各测试共用总部数据库文件
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvviLin.Tests
{
    static class TestData
    {
        /// <summary>
        /// The stubs find their database through the HeadOffice appSetting under this same base
        /// directory. That setting has to name this file for writing or deleting it to reach them.
        /// </summary>
        public static readonly string HeadOfficePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HeadOffice.xml");

        //写测试自己的总部数据库，extra 为追加的行
        public static void WriteHeadOffice(string extra = "")
        {
            // The whole file is replaced, so every test starts from these rows and bill numbers
            // start again at XS000001. Customers C001 and C002 share group 东 and C003 is in 南. S01
            // and S04 belong to C001, S02 to C002 and S03 to C003. The extra text goes inside the
            // root, and each element there becomes a row of the table with its name.
            File.WriteAllText(HeadOfficePath, "<HeadOffice>" +
                "<Customer><CustomerId>C001</CustomerId><CustomerGroup>东</CustomerGroup></Customer>" +
                "<Customer><CustomerId>C002</CustomerId><CustomerGroup>东</CustomerGroup></Customer>" +
                "<Customer><CustomerId>C003</CustomerId><CustomerGroup>南</CustomerGroup></Customer>" +
                "<Goods><GoodsId>G001</GoodsId></Goods>" +
                "<GoodsColor><GoodsId>G001</GoodsId><ColorId>01</ColorId><ColorName>白色</ColorName></GoodsColor>" +
                "<GoodsColor><GoodsId>G001</GoodsId><ColorId>02</ColorId><ColorName>蓝色</ColorName></GoodsColor>" +
                "<GoodsColor><GoodsId>G002</GoodsId><ColorId>03</ColorId><ColorName>黑色</ColorName></GoodsColor>" +
                "<GoodsLong><GoodsId>G001</GoodsId><Long>100</Long></GoodsLong>" +
                "<GoodsSize><GoodsId>G001</GoodsId><Size>M</Size></GoodsSize>" +
                "<GoodsSize><GoodsId>G001</GoodsId><Size>L</Size></GoodsSize>" +
                "<RetailPayment><PaymentId>01</PaymentId><PaymentName>现金</PaymentName><ReturnChange>1</ReturnChange><SetDefault>1</SetDefault><IsAddValue>0</IsAddValue><IsTokenCoil>0</IsTokenCoil></RetailPayment>" +
                "<RetailPayment><PaymentId>02</PaymentId><PaymentName>银行卡</PaymentName><ReturnChange>0</ReturnChange><SetDefault>0</SetDefault><IsAddValue>0</IsAddValue><IsTokenCoil>1</IsTokenCoil></RetailPayment>" +
                "<SalesMan><SalesManId>S01</SalesManId><SalesManName>张三</SalesManName><CustomerId>C001</CustomerId><MarriageState>已婚</MarriageState></SalesMan>" +
                "<SalesMan><SalesManId>S02</SalesManId><SalesManName>李四</SalesManName><CustomerId>C002</CustomerId><MarriageState>已婚</MarriageState></SalesMan>" +
                "<SalesMan><SalesManId>S03</SalesManId><SalesManName>王五</SalesManName><CustomerId>C003</CustomerId><MarriageState>已婚</MarriageState></SalesMan>" +
                "<SalesMan><SalesManId>S04</SalesManId><SalesManName>赵六</SalesManName><CustomerId>C001</CustomerId><MarriageState>未婚</MarriageState></SalesMan>" +
                extra + "</HeadOffice>");
        }

        public static DataSet ReadHeadOffice()
        {
            DataSet ds = new DataSet();
            // Reads the file the way the stubs do, so tables and columns are inferred from element
            // names and every value is a string.
            ds.ReadXml(HeadOfficePath);
            return ds;
        }

        //列名以逗号分隔，值按行依次填入
        public static DataTable Table(string columns, params object[] values)
        {
            // Every column is a string column, and the table is always named T.
            DataTable table = new DataTable("T");
            foreach (string column in columns.Split(','))
                table.Columns.Add(column);
            // Values fill rows from left to right, one row per column count. For example,
            // Table("VIP,Payment", "V1", "20", "V2", "0") gives the rows V1/20 and V2/0, and
            // passing no values gives an empty table.
            for (int i = 0; i < values.Length; i += table.Columns.Count)
                table.Rows.Add(values.Skip(i).Take(table.Columns.Count).ToArray());
            return table;
        }

        //模式对话框出现时交给 handle 处理，由它关闭对话框
        public static void OnDialog(Action<Form> handle)
        {
            // This is the Windows Forms timer, whose Tick runs on the UI thread's message loop. A
            // modal dialog runs its own loop, which keeps the timer ticking, so the handler runs
            // while ShowDialog is still blocking the test.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                // Takes the last modal form in Application.OpenForms. Until one exists, each tick
                // does nothing.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (form == null)
                    return;
                // The timer is disposed before handle runs, so it serves one dialog only. A timer
                // whose dialog never opens stays armed and takes the next modal form that appears.
                timer.Dispose();
                handle(form);
            };
            timer.Start();
        }
    }
}
