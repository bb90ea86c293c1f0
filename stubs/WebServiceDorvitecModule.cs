// 替身：总部模块服务 WebServiceDorvitecModule（不可获得），读写总部数据库（见 HeadOfficeService）。
using System;
using System.Data;
using System.Linq;
using EvviLin.Stubs;

namespace Dorvitec.Generic.WsDorvitecModule
{
    public class WebServiceDorvitecModule : HeadOfficeService
    {
        public string SaveShopSales(ShopSales sale)
        {
            return Save(sale, "1");
        }

        //存入临时表：待过账
        public string SaveShopSalesEx(ShopSales sale)
        {
            return Save(sale, "0");
        }

        //客户与货品须为总部所知，单据得新单号后写回总部数据库
        private string Save(ShopSales sale, string posted)
        {
            DataSet ds = Open();
            if (ds == null)
                return null;
            string unknown = !Rows(ds, "Customer", "CustomerId", sale.CustomerId).Any() ? "客户 " + sale.CustomerId
                : sale.Detail.Where(d => !Rows(ds, "Goods", "GoodsId", d.GoodsId).Any()).Select(d => "货品 " + d.GoodsId).FirstOrDefault();
            if (unknown != null)
            {
                Answer(-1, unknown + " 不存在");
                return "";
            }

            string billId = "XS" + (Rows(ds, "ShopSales").Count() + 1).ToString("D6");
            DataRow row = AddRow(ds, billId, sale);
            if (!row.Table.Columns.Contains("Posted"))
                row.Table.Columns.Add("Posted");
            row["Posted"] = posted;
            foreach (object item in sale.Detail.Concat<object>(sale.SalesPay).Concat(sale.CheckVipAmount).Concat(sale.TokenCoil))
                AddRow(ds, billId, item);
            AddRows(ds, billId, "CheckScale", sale.CheckScale);
            AddRows(ds, billId, "DepositCardUse", sale.DepositCardUse);
            AddRows(ds, billId, "CheckBankCardTran", sale.CheckBankCardTran);
            Write(ds);
            return billId;
        }

        public SalesMan[] GetSalesManListByFilter(SalesManFilter filter)
        {
            return Rows(Open(), "SalesMan", "MarriageState", filter.MarriageState.ToString())
                .Where(r => filter.CustomerId == null || r["CustomerId"].ToString() == filter.CustomerId)
                .Select(r => new SalesMan { SalesManId = r["SalesManId"].ToString(), SalesManName = r["SalesManName"].ToString() }).ToArray();
        }

        public VipGrade[] GetVipGradeList()
        {
            return List("VipGrade", "VipGradeName").Select(name => new VipGrade { VipGradeName = name }).ToArray();
        }
    }

    public class ShopSales
    {
        public string CustomerId { get; set; }
        public DateTime InputDate { get; set; }
        public DateTime SalesDate { get; set; }
        public DateTime PostedDate { get; set; }
        public DateTime SalesTime { get; set; }
        public string Remark { get; set; }
        public string UserId { get; set; }
        public string PostedUser { get; set; }
        public string VipId { get; set; }
        public string ClassName { get; set; }
        public string MachineID { get; set; }
        public string ManualId { get; set; }
        public string PaymentWay { get; set; }
        public string PaymentWay1 { get; set; }
        public decimal CounteractIntegral { get; set; }
        public bool UseVipSystem { get; set; }
        public string MarketVip { get; set; }
        public string MarketCheckID { get; set; }
        public string MarketSPromoID { get; set; }
        public BillDetail[] Detail { get; set; }
        public SalesPay[] SalesPay { get; set; }
        public CheckVipAmount[] CheckVipAmount { get; set; }
        public TokenCoil[] TokenCoil { get; set; }
        public DataTable CheckScale { get; set; }
        public DataTable DepositCardUse { get; set; }
        public DataTable CheckBankCardTran { get; set; }
    }

    public class BillDetail
    {
        public string GoodsId { get; set; }
        public string ColorId { get; set; }
        public string GoodsLong { get; set; }
        public string GoodsSize { get; set; }
        public short Number { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal RetailPrice { get; set; }
        public decimal BalancePrice { get; set; }
        public decimal FactPrice { get; set; }
        public decimal Discount { get; set; }
        public string Status { get; set; }
        public string SalesMan { get; set; }
        public decimal Integral { get; set; }
    }

    public class SalesPay
    {
        public string PaymentId { get; set; }
        public decimal PayMoney { get; set; }
        public decimal Balance { get; set; }
    }

    public class CheckVipAmount
    {
        public string Vip { get; set; }
        public decimal Amount { get; set; }
    }

    public class TokenCoil
    {
        public string TokenCoilId { get; set; }
        public string PaymentId { get; set; }
    }

    public class SalesMan
    {
        public string SalesManId { get; set; }
        public string SalesManName { get; set; }
    }

    public class SalesManFilter
    {
        public string CustomerId { get; set; }
        public MarriageState MarriageState { get; set; }
    }

    public enum MarriageState
    {
        已婚
    }

    public class VipGrade
    {
        public string VipGradeName { get; set; }
    }
}
