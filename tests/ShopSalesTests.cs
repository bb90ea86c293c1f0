/*
 * Runs ShopSales.Business2 against a fresh head office database and reads the saved bill back from
 * the file. One form of Business2 takes loose sale fields and the other takes a stored check row.
 * The tests check the new bill number, the sale and its lines, payments, VIP amounts, token coils
 * and the posted flag. They also check the results for an unknown customer or goods, an
 * unreachable head office, and a check table missing a column.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;
using static EvviLin.Tests.TestData;

namespace EvviLin.Tests
{
    public class ShopSalesTests
    {
        const string DetailColumns = "GoodsId,ColorId,GoodsLong,GoodsSize,Quantity,UnitPrice,RetailPrice,BalancePrice,RetailPriceUP,Discount,lSale,BuisnessMan,Integral";

        static DataTable Detail(string goodsId = "G001")
        {
            // One line: goods G001 in colour 01, length 100, size M, two pieces, with the salesman
            // given as id and name.
            return Table(DetailColumns, goodsId, "01", "100", "M", "2", "100", "100", "90", "90", "0.9", "0", "S01：张三", "");
        }

        //三笔非零付款，零付款不存；找零只记在第一笔可找零的付款上
        static DataTable Payment()
        {
            return Table("PaymentId,Amount,IsReturnChange", "02", "0", "1", "03", "100", "0", "01", "150", "1", "04", "10", "1");
        }

        static string Sell(string customerId = "C001", string goodsId = "G001")
        {
            // The "50" argument comes back as the Balance of payment 01. In the VIP table, V1 pays
            // 20 and V2 pays 0.
            return ShopSales.Business2(Detail(goodsId), Payment(), customerId, "备注", "U01", "V1", "50",
                Table("TokenCoilId,PaymentName", "T1", "01"), "班次", Table("VIP,Payment", "V1", "20", "V2", "0"),
                "POS1", new DateTime(2026, 3, 1), "M1", "M2", 5);
        }

        static DataRow[] Rows(DataSet ds, string table)
        {
            return ds.Tables[table].Rows.Cast<DataRow>().ToArray();
        }

        [Fact]
        public void Business2StoresTheSaleWithItsLinesAndPays()
        {
            WriteHeadOffice();

            // A fresh database holds no ShopSales rows, so the first bill number is XS000001.
            Assert.Equal("XS000001", Sell());

            DataSet ds = ReadHeadOffice();
            DataRow sale = Rows(ds, "ShopSales").Single();
            // Dates are stored as yyyy-MM-dd HH:mm:ss text, which is the format the stub uses when
            // writing DateTime properties.
            Assert.Equal("2026-03-02 00:00:00", sale["SalesDate"]);
            Assert.Equal("A", sale["ClassName"]);
            Assert.Equal("1", sale["Posted"]);
            DataRow line = Rows(ds, "BillDetail").Single();
            // The detail's Quantity 2 is stored as Number. Of BuisnessMan "S01：张三", only the id
            // before the full-width colon is kept.
            Assert.Equal(new object[] { "XS000001", "G001", "2", "S01" }, new[] { line["BillId"], line["GoodsId"], line["Number"], line["SalesMan"] });
            // Payment 02 pays 0 and is not stored. Payment 01 is the first remaining payment that
            // gives change, so it alone carries the 50, while 03 and 04 keep 0.
            Assert.Equal(new[] { "03:100:0", "01:150:50", "04:10:0" },
                Rows(ds, "SalesPay").Select(r => r["PaymentId"] + ":" + r["PayMoney"] + ":" + r["Balance"]));
            // V2's amount is zero, so it is not stored.
            Assert.Equal("V1", Rows(ds, "CheckVipAmount").Single()["Vip"]);
            Assert.Equal("T1", Rows(ds, "TokenCoil").Single()["TokenCoilId"]);
        }

        [Fact]
        public void Business2StoresTheSaleAsWaitingWhenSavedToTheTempTable()
        {
            WriteHeadOffice("<Option><Name>IsSaveToTempTable</Name><Value>1</Value></Option>");

            Assert.Equal("XS000001", Sell());

            // With IsSaveToTempTable set to 1, the bill is stored with Posted 0, which is the flag
            // the stub's SaveShopSalesEx writes.
            Assert.Equal("0", Rows(ReadHeadOffice(), "ShopSales").Single()["Posted"]);
        }

        [Fact]
        public void Business2ReportsRefusalAndUnreachableHeadOffice()
        {
            WriteHeadOffice();
            // ReturnMessage is static and holds only the last call's message, so each check
            // directly follows its own call.
            Assert.Equal("不成功", Sell("C999"));
            Assert.Contains("C999", ShopSales.ReturnMessage);
            Assert.Equal("不成功", Sell("C001", "G999"));
            Assert.Contains("G999", ShopSales.ReturnMessage);
            // Refused sales write nothing, so the database still has no ShopSales table.
            Assert.False(ReadHeadOffice().Tables.Contains("ShopSales"));

            File.Delete(HeadOfficePath);
            // Deleting the file makes head office unreachable, and this is reported as 无法连接 rather
            // than 不成功.
            Assert.Equal("无法连接", Sell());
            Assert.NotEmpty(ShopSales.ReturnMessage);
        }

        static string SendCheck(DataTable checkScale)
        {
            // The check row uses its own column names. CheckTime, PostUser and Money are expected
            // to reach SalesTime, PostedUser and the Balance of payment 01.
            DataTable check = Table("Customer_ID,Input_Date,CheckDate,PostedDate,CheckTime,Remark,Operator,PostUser,VIP_Card,ClassName," +
                                    "Manual_ID,MachineID,PaymentWay,PaymentWay1,CheckCounteractIntegral,MarketVip,MarketCheckID,MarketSPromoID,Money",
                "C001", "2026-03-01", "2026-03-01", "2026-03-02", "2026-03-01 10:30:00", "", "U01", "U02", "V1", "A",
                "M1", "POS1", "", "", "", "", "", "", "50");
            // Here V1 pays 0 and V2 pays 30, so only V2 should be stored.
            DataTable vipPayment = Table("VIP,Amount", "V1", "0", "V2", "30");
            // The CardId and BankCard tables have no rows and add nothing to the database.
            return ShopSales.Business2(Detail(), Payment(), check.Rows[0], Table("TokenCoilId,PaymentID", "T1", "01"),
                checkScale, vipPayment, Table("CardId"), Table("BankCard"));
        }

        [Fact]
        public void Business2SendsAStoredCheck()
        {
            WriteHeadOffice();

            Assert.Equal("XS000001", SendCheck(Table("GoodsId,Scale", "G001", "0.5")));

            DataSet ds = ReadHeadOffice();
            DataRow sale = Rows(ds, "ShopSales").Single();
            Assert.Equal("2026-03-01 10:30:00", sale["SalesTime"]);
            Assert.Equal("U02", sale["PostedUser"]);
            Assert.Equal("S01", Rows(ds, "BillDetail").Single()["SalesMan"]);
            Assert.Equal(new[] { "03:0", "01:50", "04:0" }, Rows(ds, "SalesPay").Select(r => r["PaymentId"] + ":" + r["Balance"]));
            Assert.Equal("V2:30", Rows(ds, "CheckVipAmount").Select(r => r["Vip"] + ":" + r["Amount"]).Single());
            Assert.Equal("0.5", Rows(ds, "CheckScale").Single()["Scale"]);
        }

        [Fact]
        public void Business2GivesTheExceptionMessageWhenACheckTableLacksAColumn()
        {
            // The database already holds a CheckScale table with a Scale column, so the stub
            // copies rows column by column. The passed table lacks Scale, which makes that copy
            // throw.
            WriteHeadOffice("<CheckScale><BillId>XS000000</BillId><GoodsId>G001</GoodsId><Scale>1</Scale></CheckScale>");

            Assert.Equal("不成功", SendCheck(Table("GoodsId", "G001")));

            // The exception's message is expected in ReturnMessage, and it names the missing
            // column.
            Assert.Contains("Scale", ShopSales.ReturnMessage);
        }
    }
}
