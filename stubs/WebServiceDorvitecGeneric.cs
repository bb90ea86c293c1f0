// 替身：总部通用服务 WebServiceDorvitecGeneric（不可获得），读总部数据库（见 HeadOfficeService）。
using System;
using System.Data;
using System.Linq;
using EvviLin.Stubs;

namespace Dorvitec.Generic.WsDorvitecGeneric
{
    public class WebServiceDorvitecGeneric : HeadOfficeService
    {
        public DateTime GetServerDate()
        {
            Open();
            return DateTime.Now;
        }

        public string GetOptions(string name)
        {
            return List("Option", "Value", "Name", name).FirstOrDefault() ?? "";
        }

        public string[] GetGoodsLongList(string goodsId)
        {
            return List("GoodsLong", "Long", "GoodsId", goodsId);
        }

        public string[] GetGoodsSizeList(string goodsId)
        {
            return List("GoodsSize", "Size", "GoodsId", goodsId);
        }

        public GoodsColor[] GetGoodsColorList(string goodsId)
        {
            return Rows(Open(), "GoodsColor", "GoodsId", goodsId)
                .Select(r => new GoodsColor { ColorId = r["ColorId"].ToString(), ColorName = r["ColorName"].ToString() }).ToArray();
        }

        public RetailPayment[] GetRetailPaymentList()
        {
            return Rows(Open(), "RetailPayment")
                .Select(r => new RetailPayment
                {
                    PaymentId = r["PaymentId"].ToString(),
                    PaymentName = r["PaymentName"].ToString(),
                    IsReturnChange = r["ReturnChange"].ToString(),
                    IsDefault = r["SetDefault"].ToString()
                }).ToArray();
        }

        //营业员须属于与客户同组的店
        public SalesMan GetSalesManByCustomerGroup(string salesManId, string customerId)
        {
            DataSet ds = Open();
            if (ds == null)
                return null;
            string group = Rows(ds, "Customer", "CustomerId", customerId).Select(r => r["CustomerGroup"].ToString()).FirstOrDefault();
            DataRow salesMan = Rows(ds, "SalesMan", "SalesManId", salesManId)
                .FirstOrDefault(s => Rows(ds, "Customer", "CustomerId", s["CustomerId"].ToString()).Any(c => c["CustomerGroup"].ToString() == group));
            if (salesMan == null)
            {
                Answer(0, "营业员 " + salesManId + " 不在客户 " + customerId + " 的组内");
                return null;
            }
            return new SalesMan { SalesManId = salesMan["SalesManId"].ToString(), SalesManName = salesMan["SalesManName"].ToString() };
        }

        public string[] GetDepartmentList()
        {
            return List("Department", "DepartmentName");
        }

        public string[] GetGroupList()
        {
            return List("Group", "GroupName");
        }
    }

    public class GoodsColor
    {
        public string ColorId { get; set; }
        public string ColorName { get; set; }
    }

    public class RetailPayment
    {
        public string PaymentId { get; set; }
        public string PaymentName { get; set; }
        public string IsReturnChange { get; set; }
        public string IsDefault { get; set; }
    }

    public class SalesMan
    {
        public string SalesManId { get; set; }
        public string SalesManName { get; set; }
    }
}
