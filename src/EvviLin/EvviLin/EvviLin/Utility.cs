/*
 * Static helpers shared by the bill, point-of-sale and stock screens. They check bill dates
 * against balance and stock dates, compare and validate the goods and size tables of a bill, and
 * build the printable data set of a locally stored sale. They also look up and fill retail,
 * wholesale and cost prices, check bill quantities against stock, and set up DevExpress grids,
 * combo boxes and message boxes. Most bill helpers work on two linked tables: a goods table keyed
 * by PrimaryKey, and a color/length/size table whose ForeignKey points back to it, with quantities
 * in columns s1, s2 and so on. Server calls go through two lazily created web-service clients and
 * several static agent classes, while local sale data comes from local business classes. Rows in
 * Deleted state are either skipped or read through their Original version, and most switches are
 * option values compared with "1".
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Drawing;

using Torvoza.Common.GenericCommon;
using Dorvitec.Windows;
using Dorvitec.Generic.WsDorvitecGeneric;
using Dorvitec.Generic.WsDorvitecModule;
using Dorvitec.Generic;
using Dorvitec.GenericBusiness;
using Dorvitec.LocalBusiness;
using PosInterface;

using Microsoft.Win32;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.Data;
using Excel = Microsoft.Office.Interop.Excel;

namespace EvviLin
{
    /// <summary>
    /// 公共方法类
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// 实现调用服务器方法
        /// </summary>
        private static WebServiceDorvitecGeneric _DorvitecGeneric = null;
        /// <summary>
        /// Creates the generic web-service client on first use. Every helper in this class then
        /// shares this one instance, so ReturnID and ReturnMessage, which several methods read
        /// right after a call, always describe the most recent call made through it.
        /// </summary>
        private static WebServiceDorvitecGeneric DorvitecGeneric
        {
            get
            {
                if (_DorvitecGeneric == null)
                {
                    _DorvitecGeneric = new WebServiceDorvitecGeneric();
                }
                return _DorvitecGeneric;
            }
        }

        /// <summary>
        /// 实现调用服务器方法(module)
        /// </summary>
        private static WebServiceDorvitecModule _DorvitecModule = null;
        /// <summary>
        /// Same lazy pattern for the module web-service client. GetDataSourceFromLocal reads its
        /// ReturnID right after GetVipIntegral to decide whether the integral result may be copied.
        /// </summary>
        private static WebServiceDorvitecModule DorvitecModule
        {
            get
            {
                if (_DorvitecModule == null)
                {
                    _DorvitecModule = new WebServiceDorvitecModule();
                }
                return _DorvitecModule;
            }
        }

        /// <summary>
        /// Created once, when the class is first used. It serves the local existence checks in
        /// IsExistGoodsByCustBrand and IsExistBarcodeByCustBrand, which run before any server
        /// lookup.
        /// </summary>
        private static Dorvitec.Generic.LocalBusiness _LocalBusiness = new Dorvitec.Generic.LocalBusiness();

        #region 单据日期时间类

        /// <summary>
        /// 是否可用的单据日期
        /// </summary>
        /// <param name="BillDate"></param>
        /// <returns></returns>
        public static bool IsBillDateValid(DateTime BillDate, string CustomerID, string options)
        {
            // Only an option value of exactly "1" after trimming turns the check on. Any other
            // value, including an empty one, makes every bill date valid without a server call.
            string strPosBalaceDate = GlobalDorvitec.CacheManager.GetOption(options).Trim();
            if (strPosBalaceDate != "1")
            {
                return true;
            }

            // Only the date parts are compared, and the bill must be strictly later. With a
            // balance date of the 10th, a bill dated the 10th returns false and one dated the 11th
            // returns true.
            DateTime PosBalanceDate = DorvitecGeneric.GetPosBalaceDate(CustomerID);

            if (BillDate.Date > PosBalanceDate.Date)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 检查单据日期是否大于库存单据日期---代销专用
        /// </summary>
        /// <param name="billDate">日期</param>
        /// <param name="CustomerID">库存单据日期</param>
        /// <returns></returns>
        public static bool CheckBillDateStockDate(DateTime billDate, string customerID)
        {
            // Compares date parts only and requires the bill to be strictly after the customer's
            // latest stock date. A bill dated the same day as that stock date returns false.
            DateTime StockMaxDate = DorvitecModule.GetCustomerHStockMaxDate(customerID);
            if (billDate.Date > StockMaxDate.Date)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 检查单据日期是否大于库存日期（单位为公司）---其他专用
        /// </summary>
        /// <param name="billDate"></param>
        /// <param name="warehouseNo"></param>
        /// <returns></returns>
        public static bool BillCheckWareStockDate(DateTime billDate, string warehouseNo)
        {
            // Uses the same strict rule as CheckBillDateStockDate, but against the warehouse's
            // latest stock date rather than the customer's.
            DateTime StockMaxDate = DorvitecModule.GetWarehouseHStockMaxDate(warehouseNo);

            if (billDate.Date > StockMaxDate.Date)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion


        #region 差异显示类
        /// <summary>
        /// 创建差异数据表
        /// </summary>
        /// <returns></returns>
        public static DataTable CreateDifferentDataTable()
        {
            // Schema for GetDifferentBetweenBill: one row for each goods, color, length and size
            // whose quantity differs between two bills.
            DataTable dtDifferent = new DataTable();
            dtDifferent.Columns.Add("GoodsID", typeof(String));
            dtDifferent.Columns.Add("GoodsName", typeof(String));
            dtDifferent.Columns.Add("ColorID", typeof(String));
            dtDifferent.Columns.Add("ColorName", typeof(String));
            dtDifferent.Columns.Add("GoodsLong", typeof(String));
            dtDifferent.Columns.Add("Size", typeof(String));
            dtDifferent.Columns.Add("ImportQty", typeof(Int32));
            dtDifferent.Columns.Add("CurrentQty", typeof(Int32));
            // DifferentQty is an expression column and is never set directly. ImportQty 5 with
            // CurrentQty 3 gives 2, and ImportQty 0 with CurrentQty 4 gives -4.
            dtDifferent.Columns.Add("DifferentQty", typeof(Int32), @"ImportQty - CurrentQty");
            // Both quantities default to 0, so DifferentQty does not evaluate to null when one
            // side is left unassigned.
            dtDifferent.Columns["CurrentQty"].DefaultValue = 0;
            dtDifferent.Columns["ImportQty"].DefaultValue = 0;
            return dtDifferent;
        }

        /// <summary>
        /// 得到单据出货或者收货差异
        /// </summary>
        /// <param name="dsOrigin">原单据数据源</param>
        /// <param name="dsCurrent">当前单据数据源</param>
        /// <returns>比较过后差异数据集</returns>
        public static DataTable GetDifferentBetweenBill(DataSet dsOrigin, DataSet dsCurrent, int maxSizeCount)
        {
            // goodsID and goodsName live outside the loops, so a size row whose goods row cannot
            // be found reuses the previous row's values.
            string goodsID = "";
            string goodsName = "";
            string[] sizeList = null;
            bool notInOriginBill = false;
            DataTable dtDifferent = CreateDifferentDataTable();
            // The method works on a copy, so the IsInAccept marker column added below never
            // reaches the caller's original data set.
            dsOrigin = dsOrigin.Copy();
            // Any IsInAccept column already present is dropped and added again, so markers from an
            // earlier run cannot carry over.
            if (dsOrigin.Tables["ColorLongSizeTable"].Columns.Contains("IsInAccept"))
            {
                dsOrigin.Tables["ColorLongSizeTable"].Columns.Remove("IsInAccept");
            }
            dsOrigin.Tables["ColorLongSizeTable"].Columns.Add("IsInAccept", typeof(bool));
            // The default is set after the column is added. Rows already in the table therefore
            // hold DBNull, not false, and the second pass treats DBNull as "not matched".
            dsOrigin.Tables["ColorLongSizeTable"].Columns["IsInAccept"].DefaultValue = false;
            // First pass: for each live row of the current bill, look for the same goods, color
            // and length in the original bill.
            foreach (DataRow dr in dsCurrent.Tables["ColorLongSizeTable"].Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                // Resolves the goods of this size row through its ForeignKey into the current
                // bill's goods table.
                DataRow[] rows = dsCurrent.Tables["GoodsTable"].Select(" PrimaryKey = '" + dr["ForeignKey"].ToString() + "' ");
                if (rows.Length > 0)
                {
                    goodsID = GenericObject.ConvertToString(rows[0]["GoodsID"]);
                    goodsName = GenericObject.ConvertToString(rows[0]["GoodsName"]);
                }
                // The server's size list sets how many size columns are compared. With five sizes,
                // only s1 to s5 are checked and any higher columns are ignored.
                sizeList = DorvitecGeneric.GetGoodsSizeList(goodsID);
                // The original bill's goods row is found by goods number, not by key, because each
                // bill has its own PrimaryKey values.
                rows = dsOrigin.Tables["GoodsTable"].Select(" GoodsID = '" + goodsID + "' ");
                if (rows.Length > 0)
                {
                    // Matches original size rows on color, length and the original goods row's
                    // key. Select leaves out rows in Deleted state.
                    DataRow[] originDrs = dsOrigin.Tables["ColorLongSizeTable"].Select(" ColorID = '" + GenericObject.ConvertToString(dr["ColorID"]) + "' AND GoodsLong = '" + GenericObject.ConvertToString(dr["GoodsLong"]) + "' AND ForeignKey = '" + rows[0]["PrimaryKey"] + "' ");
                    if (originDrs.Length > 0)
                    {
                        foreach (DataRow originDr in originDrs)
                        {
                            // Marks the original row as seen, so the second pass does not report
                            // it again as missing from the current bill.
                            originDr["IsInAccept"] = true;
                            for (int i = 1; i <= sizeList.Length; i++)
                            {
                                // Adds one difference row per size whose quantities differ.
                                // Original s2 = 5 and current s2 = 3 give ImportQty 5, CurrentQty
                                // 3 and DifferentQty 2.
                                if (GenericObject.ConvertToInt(dr["s" + i.ToString()]) != GenericObject.ConvertToInt(originDr["s" + i.ToString()]))
                                {
                                    DataRow newDr = dtDifferent.NewRow();
                                    newDr["GoodsID"] = goodsID;
                                    newDr["GoodsName"] = goodsName;
                                    newDr["ColorID"] = dr["ColorID"];
                                    newDr["ColorName"] = dr["ColorName"];
                                    newDr["GoodsLong"] = dr["GoodsLong"];
                                    newDr["Size"] = sizeList[i - 1];
                                    newDr["ImportQty"] = originDr["s" + i.ToString()];
                                    newDr["CurrentQty"] = dr["s" + i.ToString()];
                                    dtDifferent.Rows.Add(newDr);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A goods row that matches but has no matching color and length is
                        // reported below as wholly new, with ImportQty 0.
                        notInOriginBill = true;
                    }
                }
                else
                {
                    // A goods number absent from the original bill is reported in the same way as
                    // a color or length that is absent.
                    notInOriginBill = true;
                }
                if (notInOriginBill)
                {
                    // The flag is shared across iterations, so it must be reset here before the
                    // next current row.
                    notInOriginBill = false;
                    for (int i = 1; i <= sizeList.Length; i++)
                    {
                        // Only sizes with a nonzero current quantity are reported, so an all-zero
                        // new row adds nothing to the result.
                        if (GenericObject.ConvertToInt(dr["s" + i.ToString()]) != 0)
                        {
                            DataRow newDr = dtDifferent.NewRow();
                            newDr["GoodsID"] = goodsID;
                            newDr["GoodsName"] = goodsName;
                            newDr["ColorID"] = dr["ColorID"];
                            newDr["ColorName"] = dr["ColorName"];
                            newDr["GoodsLong"] = dr["GoodsLong"];
                            newDr["Size"] = sizeList[i - 1];
                            newDr["ImportQty"] = 0;
                            newDr["CurrentQty"] = dr["s" + i.ToString()];
                            dtDifferent.Rows.Add(newDr);
                        }
                    }
                }
            }
            // Second pass: original rows never marked in the first pass exist only in the original
            // bill. Each of their nonzero sizes is reported with CurrentQty 0.
            foreach (DataRow dr in dsOrigin.Tables["ColorLongSizeTable"].Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                DataRow[] rows = dsOrigin.Tables["GoodsTable"].Select(" PrimaryKey = '" + GenericObject.ConvertToString(dr["ForeignKey"]) + "' ");
                if (rows.Length > 0)
                {
                    goodsID = GenericObject.ConvertToString(rows[0]["GoodsID"]);
                    goodsName = GenericObject.ConvertToString(rows[0]["GoodsName"]);
                }
                sizeList = DorvitecGeneric.GetGoodsSizeList(goodsID);
                // DBNull means the row was already in the copy when IsInAccept was added and was
                // never matched in the first pass.
                if (dr["IsInAccept"] == DBNull.Value || !Convert.ToBoolean(dr["IsInAccept"]))
                {
                    for (int i = 1; i <= sizeList.Length; i++)
                    {
                        if (GenericObject.ConvertToInt(dr["s" + i.ToString()]) != 0)
                        {
                            DataRow newDr = dtDifferent.NewRow();
                            newDr["GoodsID"] = goodsID;
                            newDr["GoodsName"] = goodsName;
                            newDr["ColorID"] = dr["ColorID"];
                            newDr["ColorName"] = dr["ColorName"];
                            newDr["GoodsLong"] = dr["GoodsLong"];
                            newDr["Size"] = sizeList[i - 1];
                            newDr["ImportQty"] = dr["s" + i.ToString()];
                            newDr["CurrentQty"] = 0;
                            dtDifferent.Rows.Add(newDr);
                        }
                    }
                }
            }
            return dtDifferent;
        }
        #endregion

        #region 调取POS销售单
        /// <summary>
        /// 获取本地pos单头数据
        /// </summary>
        /// <param name="CheckID">pos单号</param>
        /// <returns></returns>
        public static DataSet GetDataSourceFromLocal(string localCheckID)
        {
            // Builds the print data set for one locally stored sale, in this order: header row,
            // payments, promotion gifts, detail lines grouped by goods, discount price, status and
            // salesperson, optional VIP amounts, and finally the relations that tie the tables
            // together.
            CheckBusiness clsCheck = new CheckBusiness();
            CustomerBusiness clsCustomerInfo = new CustomerBusiness();
            RightBusiness clsRight = new RightBusiness();
            GoodsBusiness clsGoods = new GoodsBusiness();
            DataSet ds = new DataSet();
            string Money = "";
            // The relations at the end of this method look these tables up by name, so names used
            // here and there must stay in step.
            DataTable dtCheck = new DataTable("Check");
            DataTable dtCheckGoods = new DataTable("CheckGoods");
            DataTable dtCheckDetail = new DataTable("CheckDetail");
            DataTable dtGoods = new DataTable("Goods");
            DataTable dtCheckPay = new DataTable("CheckPay");
            DataTable dtCheckSPromoEx = new DataTable("CheckSPromoEx");
            ds.Tables.Add(dtCheck);
            ds.Tables.Add(dtCheckGoods);
            ds.Tables.Add(dtCheckDetail);
            ds.Tables.Add(dtGoods);
            ds.Tables.Add(dtCheckPay);
            ds.Tables.Add(dtCheckSPromoEx);

            #region **************************** 定义DATATABLES ****************************

            //pos
            //pos单头
            dtCheck.Columns.Add("CheckID", System.Type.GetType("System.String"));
            // Header schema: a single row holding the sale, VIP, shop, operator, payment totals
            // and payment text prepared for printing.
            dtCheck.Columns.Add("Manual_ID", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("PaymentWay", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("Customer_ID", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("CheckDate", System.Type.GetType("System.DateTime"));
            dtCheck.Columns.Add("CheckTime", System.Type.GetType("System.DateTime"));
            dtCheck.Columns.Add("Operator", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("operator_UserName", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("Vip_Card", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("VIPName", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("VipTel", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("VipMobileTel", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("VipRemark", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("CheckPayString", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("check_Abbrev", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("check_Address", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("Remark", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("check_Customer_na", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("check_Tel1", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("check_Tel2", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("IntegralAmount", System.Type.GetType("System.Decimal"));
            dtCheck.Columns.Add("VipIntegralAmount", System.Type.GetType("System.Decimal"));
            dtCheck.Columns.Add("PrintDate", System.Type.GetType("System.DateTime"));
            dtCheck.Columns.Add("PaperRemarks", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("CheckPayMoney", System.Type.GetType("System.Decimal"));
            dtCheck.Columns.Add("CheckPayBalance", System.Type.GetType("System.Decimal"));
            dtCheck.Columns.Add("VipAddress", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("CheckCounteractIntegral", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("MarketCheckID", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("WeiXinTradeNo", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("AliTradeNo", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("ManualPay", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("DiscountTicketID", System.Type.GetType("System.String"));
            dtCheck.Columns.Add("DiscountTicketDiscount", System.Type.GetType("System.Decimal"));


            //pos按货号分组表
            dtCheckGoods.Columns.Add("CheckID", System.Type.GetType("System.String"));
            // Grouping schema: one row per distinct goods number, discount price, status and
            // salesperson, with the pre-discount amount summed across its lines.
            dtCheckGoods.Columns.Add("Manual_ID", System.Type.GetType("System.String"));
            dtCheckGoods.Columns.Add("CheckGoodsID", System.Type.GetType("System.String"));
            dtCheckGoods.Columns.Add("Goods_No", System.Type.GetType("System.String"));
            dtCheckGoods.Columns.Add("Status", System.Type.GetType("System.String"));
            dtCheckGoods.Columns.Add("BusiManID", System.Type.GetType("System.String"));
            dtCheckGoods.Columns.Add("BusiManName", System.Type.GetType("System.String"));

            #region ADD Price

            dtCheckGoods.Columns.Add("UnitPrice", System.Type.GetType("System.Decimal"));
            dtCheckGoods.Columns.Add("DiscountPrice", System.Type.GetType("System.Decimal"));
            dtCheckGoods.Columns.Add("Discount", System.Type.GetType("System.Decimal"));
            dtCheckGoods.Columns.Add("BalancePrice", System.Type.GetType("System.Decimal"));
            dtCheckGoods.Columns.Add("Pre_DiscountPrice", System.Type.GetType("System.Decimal"));
            dtCheckGoods.Columns.Add("Pre_Discount", System.Type.GetType("System.Decimal"));
            dtCheckGoods.Columns.Add("Pre_DiscountAmount", System.Type.GetType("System.Decimal"));

            #endregion


            //pos明细表
            dtCheckDetail.Columns.Add("checkId", System.Type.GetType("System.String"));
            // Detail schema: one row per line of the local sale. The expression columns below
            // derive amounts from the stored prices and the quantity.
            dtCheckDetail.Columns.Add("Manual_ID", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("checkGoodsID", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("goods_no", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("colorId", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("color", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("long", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("goodsSize", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("quantity", System.Type.GetType("System.Int64"));

            dtCheckDetail.Columns.Add("unitprice", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("DpPrice", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("Balanceprice", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("discountprice", System.Type.GetType("System.Decimal"));
            // Amounts are computed per row and follow any change to price or quantity. DpPrice 120
            // with quantity 2 gives DpAmount 240.
            dtCheckDetail.Columns.Add("DpAmount", System.Type.GetType("System.Decimal"), @"DpPrice * quantity");
            dtCheckDetail.Columns.Add("UnitAmount", System.Type.GetType("System.Decimal"), @"unitprice * quantity");
            dtCheckDetail.Columns.Add("BalanceAmount", System.Type.GetType("System.Decimal"), @"Balanceprice * quantity");
            dtCheckDetail.Columns.Add("discountamount", System.Type.GetType("System.Decimal"), @"discountprice * quantity");
            dtCheckDetail.Columns.Add("Goods_Name", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("Discount", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("Status", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("DpDiscount", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("BusiManID", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("BusiManName", System.Type.GetType("System.String"));
            // discountprice2 is the per-unit reduction from unitprice: unitprice 100 and
            // discountprice 80 give 20, and with quantity 3 discountamount2 is 60. discountprice3
            // does the same against DpPrice.
            dtCheckDetail.Columns.Add("discountprice2", System.Type.GetType("System.Decimal"), @"unitprice - discountprice");
            dtCheckDetail.Columns.Add("discountamount2", System.Type.GetType("System.Decimal"), @"discountprice2 * quantity");
            dtCheckDetail.Columns.Add("discountprice3", System.Type.GetType("System.Decimal"), @"DpPrice - discountprice");
            dtCheckDetail.Columns.Add("discountamount3", System.Type.GetType("System.Decimal"), @"discountprice3 * quantity");

            //dtCheckDetail新增属性
            dtCheckDetail.Columns.Add("GoodsRemark", System.Type.GetType("System.String"));
            // Goods attributes, filled from the local goods table or, failing that, from the
            // server lookup further down.
            dtCheckDetail.Columns.Add("Category", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("Brand", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("Range", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("Item", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("Material", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("FillMaterial", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("DpPrice1", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("DpPrice2", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("DpPrice3", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("DpPrice4", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("DpPrice5", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("DpPrice6", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("DpPrice7", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("DpPrice8", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("DpPrice9", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("DpPrice10", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("DpPrice11", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("DpPrice12", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("Pre_DiscountPrice", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("Pre_Discount", System.Type.GetType("System.Decimal"));
            dtCheckDetail.Columns.Add("Pre_DiscountAmount", System.Type.GetType("System.Decimal"));
            //新增商品属性、备注
            dtCheckDetail.Columns.Add("Property", System.Type.GetType("System.String"));
            dtCheckDetail.Columns.Add("Explain", System.Type.GetType("System.String"));
            //附加的Table
            //按货号分组表
            dtGoods.Columns.Add("CheckGoodsID", System.Type.GetType("System.String"));
            // One row per grouping id and goods number. It is the parent of both the grouping rows
            // and the detail rows in the relations.
            dtGoods.Columns.Add("Goods_No", System.Type.GetType("System.String"));
            dtGoods.Columns.Add("Goods_Name", System.Type.GetType("System.String"));

            //pos付款明细
            dtCheckPay.Columns.Add("PaymentID", System.Type.GetType("System.String"));
            // One row per payment line with a nonzero amount. Balance holds the change amount on
            // at most one line.
            dtCheckPay.Columns.Add("PaymentName", System.Type.GetType("System.String"));
            dtCheckPay.Columns.Add("PayMoney", System.Type.GetType("System.Decimal"));
            dtCheckPay.Columns.Add("Balance", System.Type.GetType("System.Decimal"));

            //促销活动赠送信息
            dtCheckSPromoEx.Columns.Add("CheckID", typeof(System.String));
            // Gift information copied from the local promotion rows of the same sale.
            dtCheckSPromoEx.Columns.Add("SPromoID", typeof(System.String));
            dtCheckSPromoEx.Columns.Add("SPromoTypeID", typeof(System.String));
            dtCheckSPromoEx.Columns.Add("SPromoType", typeof(System.String));
            dtCheckSPromoEx.Columns.Add("Description", typeof(System.String));

            #endregion

            #region ******************************GetPos单*********************************

            // Exactly one header row is always added, even when the sale is not found, so later
            // steps can read dtCheck.Rows[0] without a check.
            DataRow dtrowCheck = dtCheck.NewRow();
            dtCheck.Rows.Add(dtrowCheck);
            //得到数据
            DataTable Pos = clsCheck.GetCheck(localCheckID);

            // The two payment lookups supply trade numbers and a manual-confirmation flag. Only
            // the first row of each is used.
            DataTable dtAliPay = clsCheck.GetCheckAlipay(localCheckID);

            DataTable dtCheckWeiXin = clsCheck.GetCheckWeiXinPay(localCheckID);

            // If the sale is missing, the header keeps only DBNull fields, while the payment, gift
            // and detail steps below still run for the same check id.
            if (Pos.Rows.Count > 0)
            {
                // CheckID is set to an empty string here and on every grouping and detail row. All
                // rows therefore share one key value, and the relations at the end link them all
                // to this one header.
                dtrowCheck["CheckID"] = "";
                dtrowCheck["Manual_ID"] = Pos.Rows[0]["Manual_ID"];
                dtrowCheck["PaymentWay"] = Pos.Rows[0]["PaymentWay"];
                dtrowCheck["Customer_ID"] = Pos.Rows[0]["Customer_ID"];
                dtrowCheck["CheckDate"] = Pos.Rows[0]["CheckDate"];
                dtrowCheck["CheckTime"] = Pos.Rows[0]["CheckTime"];
                dtrowCheck["Operator"] = Pos.Rows[0]["Operator"];
                dtrowCheck["Vip_Card"] = Pos.Rows[0]["Vip_Card"];
                dtrowCheck["CheckCounteractIntegral"] = Pos.Rows[0]["CheckCounteractIntegral"];
                dtrowCheck["MarketCheckID"] = Pos.Rows[0]["MarketCheckID"];

                // If either payment is flagged IsManual, the manual-confirmation note is printed.
                bool isManualPay = false;
                if (dtAliPay.Rows.Count > 0)
                {
                    dtrowCheck["AliTradeNo"] = dtAliPay.Rows[0]["TradeNo"];
                    isManualPay = isManualPay || GenericObject.ConvertToBoolean(dtAliPay.Rows[0]["IsManual"]);
                }

                if (dtCheckWeiXin.Rows.Count > 0)
                {
                    dtrowCheck["WeiXinTradeNo"] = dtCheckWeiXin.Rows[0]["TradeNo"];
                    isManualPay = isManualPay || GenericObject.ConvertToBoolean(dtCheckWeiXin.Rows[0]["IsManual"]);
                }

                if (isManualPay)
                    dtrowCheck["ManualPay"] = "支付信息经手工确认";

                // 查找会员
                DataTable dt = Dorvitec.LocalBusiness.GenericBusiness.GetTableData("CustomerVip", "Name,Address,Tel,MobileTel, Remark", " AND Vip='" + GenericObject.ConvertToString(dtrowCheck["Vip_Card"]).Replace("'", "''") + "'");
                // The lookup above doubles single quotes in the card number so it can sit inside
                // the quoted filter. With no match, the VIP fields stay empty.
                if (dt.Rows.Count > 0)
                {
                    dtrowCheck["VipName"] = dt.Rows[0]["Name"];
                    dtrowCheck["VipAddress"] = dt.Rows[0]["Address"];
                    dtrowCheck["VipTel"] = dt.Rows[0]["Tel"];
                    dtrowCheck["VipMobileTel"] = dt.Rows[0]["MobileTel"];
                    dtrowCheck["VipRemark"] = dt.Rows[0]["Remark"];
                }

                dtrowCheck["Remark"] = Pos.Rows[0]["Remark"];
                // The card is read from the source row rather than the header so the option test
                // below uses the raw card text.
                string cardNoByCheck = GenericObject.ConvertToString(Pos.Rows[0]["Vip_Card"]);

                // Integral amounts and the print date are fetched only when the option is "1", the
                // program is online and the sale has a nonblank VIP card.
                if (GlobalDorvitec.CacheManager.GetOption("IsPrintVipIntegralAmount").Trim() == "1" && !GenericObject.IsOffline && !string.IsNullOrWhiteSpace(cardNoByCheck))
                {
                    dtrowCheck["IntegralAmount"] = DorvitecModule.GetCheckIntegralAmountByManualID(GenericObject.ConvertToString(Pos.Rows[0]["Manual_ID"]));
                    DataSet dsIntegral = DorvitecModule.GetVipIntegral(GenericObject.ConvertToString(Pos.Rows[0]["Vip_Card"]));
                    // The VIP's current integral is copied only when the last module call returned
                    // a positive ReturnID; otherwise VipIntegralAmount stays empty.
                    if (DorvitecModule.ReturnID > 0)
                    {
                        if (dsIntegral != null && dsIntegral.Tables[0] != null && dsIntegral.Tables[0].Rows.Count > 0)
                        {
                            DataRow dr = dsIntegral.Tables[0].Rows[0];

                            dtrowCheck["VipIntegralAmount"] = dr["IntegralAmount"];
                        }
                    }
                    // The print date comes from the server clock, and only inside this option
                    // branch, so it stays empty otherwise.
                    dtrowCheck["PrintDate"] = DorvitecGeneric.GetServerDate();
                }

                // The Money text is kept for the payment loop below. There it becomes the change
                // shown on the first change-giving payment line.
                Money = Pos.Rows[0]["Money"].ToString();

                #region 得到商场/市柜资料 (根据客户资料表)

                // Shop fields come from the local customer table. If there is no match, the check_
                // fields stay empty.
                DataTable dtCustomer = clsCustomerInfo.GetCustomer(Pos.Rows[0]["Customer_ID"].ToString());

                if (dtCustomer.Rows.Count > 0)
                {
                    dtrowCheck["check_Abbrev"] = dtCustomer.Rows[0]["Abbrev"];
                    dtrowCheck["check_Address"] = dtCustomer.Rows[0]["Address"];
                    dtrowCheck["check_Customer_na"] = dtCustomer.Rows[0]["Customer_na"];
                    dtrowCheck["check_Tel1"] = dtCustomer.Rows[0]["Tel1"];
                    dtrowCheck["check_Tel2"] = dtCustomer.Rows[0]["Tel2"];
                }
                #endregion

                // The operator's user name comes from the local rights table. If there is no
                // match, the field stays empty.
                DataTable dtRight = clsRight.GetRight(Pos.Rows[0]["Operator"].ToString());

                if (dtRight.Rows.Count > 0)
                {
                    dtrowCheck["operator_UserName"] = dtRight.Rows[0]["UserName"];
                }
                // DiscountTicketID takes the sale's BusinessType value. The online lookup below
                // uses it to find the ticket's discount.
                dtrowCheck["DiscountTicketID"] = Pos.Rows[0]["BusinessType"];
            }


            // Offline, DiscountTicketDiscount stays empty. The row-count test inside always
            // passes, because one header row was added above.
            if (!GenericObject.IsOffline)
            {
                if (dtCheck.Rows.Count > 0)
                {
                    DataTable dtDiscount = Torvoza.Fgs.Agent.Generic.SelectTableDataByID("DiscountTicket", "DiscountTicketID,Discount", "DiscountTicketID", dtCheck.Rows[0]["DiscountTicketID"].ToString());
                    if (dtDiscount.Rows.Count > 0)
                    {
                        dtCheck.Rows[0]["DiscountTicketDiscount"] = dtDiscount.Rows[0]["Discount"];
                    }
                }
            }

            #endregion

            #region *****************************得到Pos单支付方式******************************

            // Only the first payment line flagged IsReturnChange "1" carries the change amount.
            // The flag is cleared after it, so later change-giving lines get 0.
            bool isReturnChange = true;

            DataRow dtPayrow;
            DataTable dtPayment = clsCheck.GetPayment(localCheckID);

            // The same option also gates the server goods lookup further down, which is tried only
            // when the option is "1".
            bool validUsePrice = DorvitecGeneric.GetOptions("IsPrintGoodsRemark").Trim() == "1";

            StringBuilder CheckPayString = new StringBuilder();

            for (int i = 0; i < dtPayment.Rows.Count; i++)
            {
                // Payment lines with an amount of 0 are dropped entirely, so they appear neither
                // in dtCheckPay nor in the printed payment text.
                if (Convert.ToDecimal(dtPayment.Rows[i]["Amount"].ToString().Trim()) != 0)
                {
                    dtPayrow = dtCheckPay.NewRow();
                    dtCheckPay.Rows.Add(dtPayrow);

                    dtPayrow["PaymentID"] = dtPayment.Rows[i]["PaymentId"];
                    dtPayrow["PaymentName"] = dtPayment.Rows[i]["PaymentName"];
                    dtPayrow["PayMoney"] = Convert.ToDecimal(dtPayment.Rows[i]["Amount"]);
                    if (isReturnChange && dtPayment.Rows[i]["IsReturnChange"].ToString() == "1")
                    {
                        // An empty Money would make Convert.ToDecimal fail, so it becomes "0". A
                        // Money of 12.345 is stored as 12.34, because decimal rounding goes to the
                        // even digit.
                        if (Money == "")
                        {
                            Money = "0";
                        }
                        dtPayrow["Balance"] = Math.Round(Convert.ToDecimal(Money), 2);
                        isReturnChange = false;
                    }
                    else
                    {
                        // 如果为" "空，则转换为decimal异常，所以在 office报表中，IIF(IsNull([Balance]),0,[Balance]) 这类判断不到
                        dtPayrow["Balance"] = 0;
                    }
                    // Each printed payment line is the name, a tab and the amount, ending in a
                    // newline.
                    CheckPayString.AppendFormat("{0}\t {1}\n", dtPayrow["PaymentName"], dtPayrow["PayMoney"]);
                }
            }

            dtrowCheck["CheckPayString"] = CheckPayString.ToString();
            // Compute returns DBNull when there are no payment rows, so for a sale without nonzero
            // payments both totals are empty rather than 0.
            dtrowCheck["CheckPayMoney"] = dtCheckPay.Compute("SUM(PayMoney)", "");
            dtrowCheck["CheckPayBalance"] = dtCheckPay.Compute("SUM(Balance)", "");

            #endregion

            //促销赠送
            DataTable dtSPromoEx = clsCheck.GetCheckSPromoEx(localCheckID);
            // Gift rows are copied column by column by name. Every column the local query returns
            // must therefore also exist in dtCheckSPromoEx, or the assignment fails.
            foreach (DataRow dr in dtSPromoEx.Rows)
            {
                DataRow newDataRow = dtCheckSPromoEx.NewRow();
                for (int i = 0; i < dtSPromoEx.Columns.Count; i++)
                {
                    newDataRow[dtSPromoEx.Columns[i].ColumnName] = dr[dtSPromoEx.Columns[i].ColumnName];
                }
                dtCheckSPromoEx.Rows.Add(newDataRow);
            }

            #region *****************************得到Pos单明细****************************

            // Each source line is processed once, in order. It either joins an existing group row
            // or starts a new one, and always gets its own detail row.
            DataTable CheckDetail = clsCheck.GetCheckDetail(localCheckID);

            #region 生成按货号分组的tables


            for (int i = 0; i < CheckDetail.Rows.Count; i++)
            {
                // Looks for an existing group with the same goods number, discount price, status
                // and salesperson id. The salesperson id is the text before the full-width colon,
                // so "A01：Name" gives "A01". The discount price is inserted unquoted, as a number.
                DataRow[] rows = dtCheckGoods.Select("Goods_No = '" + CheckDetail.Rows[i]["GoodsId"].ToString() + "'" + " AND Discountprice = " + CheckDetail.Rows[i]["RetailPriceUP"] + " AND Status = '" + CheckDetail.Rows[i]["lSale"].ToString() + "'" + " AND BusiManID = '" + CheckDetail.Rows[i]["BuisnessMan"].ToString().Trim().Split('：')[0] + "'");

                DataRow dtGoodsrow;
                if (rows.Length == 0)
                {
                    // A new group gets a fresh Guid as CheckGoodsID. That Guid then links the
                    // group's detail row and goods row to it.
                    dtGoodsrow = dtCheckGoods.NewRow();
                    dtCheckGoods.Rows.Add(dtGoodsrow);

                    dtGoodsrow["CheckID"] = "";
                    dtGoodsrow["Manual_ID"] = dtCheck.Rows[0]["Manual_ID"];
                    dtGoodsrow["CheckGoodsID"] = System.Guid.NewGuid();
                    dtGoodsrow["Goods_No"] = CheckDetail.Rows[i]["GoodsId"];
                    dtGoodsrow["Status"] = CheckDetail.Rows[i]["lSale"];

                    // The same salesperson text is split into id and name. Text without the colon
                    // yields only the id and leaves BusiManName empty.
                    string[] goodsBusiMan = CheckDetail.Rows[i]["BuisnessMan"].ToString().Trim().Split('：');
                    if (goodsBusiMan.Length > 0)
                    {
                        dtGoodsrow["BusiManID"] = goodsBusiMan[0];
                    }
                    if (goodsBusiMan.Length > 1)
                    {
                        dtGoodsrow["BusiManName"] = goodsBusiMan[1];
                    }

                    #region ADD Price

                    dtGoodsrow["UnitPrice"] = CheckDetail.Rows[i]["UnitPrice"];
                    dtGoodsrow["DiscountPrice"] = CheckDetail.Rows[i]["RetailPriceUP"];
                    // Discount is rounded to two places on the group row, while the detail row
                    // below keeps the raw value.
                    dtGoodsrow["Discount"] = Math.Round(GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["Discount"]), 2);
                    dtGoodsrow["BalancePrice"] = CheckDetail.Rows[i]["BalancePrice"];
                    // Pre_Discount is pre_discountprice divided by RetailPrice and rounded to 2
                    // places: 80 over 100 gives 0.80. A zero retail price gives 0 here, with no
                    // division.
                    dtGoodsrow["Pre_Discount"] = GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["RetailPrice"]) == 0 ? 0 : Math.Round(GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["pre_discountprice"]) / GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["RetailPrice"]), 2);
                    dtGoodsrow["Pre_DiscountAmount"] = Math.Round(GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["pre_discountprice"]) * GenericObject.ConvertToInt(CheckDetail.Rows[i]["Quantity"]), 2);

                    #endregion
                }
                else
                {
                    // For an existing group, the prices taken from its first line stay.
                    // Pre_Discount is overwritten with this line's value, and Pre_DiscountAmount
                    // keeps adding: lines of 2 × 80 and 1 × 80 give 240.
                    dtGoodsrow = rows[0];
                    dtGoodsrow["Pre_Discount"] = GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["RetailPrice"]) == 0 ? 0 : Math.Round(GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["pre_discountprice"]) / GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["RetailPrice"]), 2);
                    dtGoodsrow["Pre_DiscountAmount"] = GenericObject.ConvertToDecimal(dtGoodsrow["Pre_DiscountAmount"]) + Math.Round(GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["pre_discountprice"]) * GenericObject.ConvertToInt(CheckDetail.Rows[i]["Quantity"]), 2);
                }

                // Every source line becomes its own detail row, linked to its group through
                // checkGoodsID.
                DataRow dtDetailrow = dtCheckDetail.NewRow();
                dtCheckDetail.Rows.Add(dtDetailrow);
                dtDetailrow["checkId"] = "";
                dtDetailrow["Manual_ID"] = dtCheck.Rows[0]["Manual_ID"];
                dtDetailrow["checkGoodsID"] = dtGoodsrow["CheckGoodsID"];
                dtDetailrow["goods_no"] = CheckDetail.Rows[i]["GoodsId"];

                #region ADD Price

                // The column names cross over between the two sides: the detail's unitprice gets
                // the sale's RetailPrice, and its DpPrice gets the sale's UnitPrice.
                dtDetailrow["DiscountPrice"] = CheckDetail.Rows[i]["RetailPriceUP"];
                dtDetailrow["unitprice"] = CheckDetail.Rows[i]["RetailPrice"];
                dtDetailrow["DpPrice"] = CheckDetail.Rows[i]["UnitPrice"];
                dtDetailrow["BalancePrice"] = CheckDetail.Rows[i]["BalancePrice"];

                #endregion

                dtDetailrow["colorId"] = CheckDetail.Rows[i]["ColorId"];
                dtDetailrow["color"] = CheckDetail.Rows[i]["ColorName"]; 
                dtDetailrow["long"] = CheckDetail.Rows[i]["GoodsLong"];
                dtDetailrow["goodsSize"] = CheckDetail.Rows[i]["GoodsSize"];
                dtDetailrow["quantity"] = CheckDetail.Rows[i]["Quantity"];

                dtDetailrow["Goods_Name"] = CheckDetail.Rows[i]["GoodsName"];
                dtDetailrow["Discount"] = CheckDetail.Rows[i]["Discount"];
                dtDetailrow["Status"] = CheckDetail.Rows[i]["lSale"];

                #region ADD Price

                dtDetailrow["Pre_DiscountPrice"] = CheckDetail.Rows[i]["pre_discountprice"];
                // Unlike the group row, a zero retail price gives a Pre_Discount of 1 here.
                dtDetailrow["Pre_Discount"] = GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["RetailPrice"]) == 0 ? 1 : Math.Round(GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["pre_discountprice"]) / GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["RetailPrice"]), 2);
                dtDetailrow["Pre_DiscountAmount"] = Math.Round(GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["pre_discountprice"]) * GenericObject.ConvertToInt(CheckDetail.Rows[i]["Quantity"]), 2);

                #endregion

                dtDetailrow["Explain"] = CheckDetail.Rows[i]["Explain"];

                // DpDiscount is RetailPriceUP divided by UnitPrice, rounded to 2 places: 90 over
                // 120 gives 0.75. A zero UnitPrice gives 0 instead of a division.
                if (GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["UnitPrice"]) == 0)
                {
                    dtDetailrow["DpDiscount"] = 0;
                }
                else
                {
                    dtDetailrow["DpDiscount"] = Math.Round(GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["RetailPriceUP"]) / GenericObject.ConvertToDecimal(CheckDetail.Rows[i]["UnitPrice"]), 2);
                }

                #region 向Goods表提取

                // Goods attributes and the twelve DpPrice columns come from the local goods table
                // first. DpPrice1 takes that table's UnitPrice.
                string goodsNo = GenericObject.ConvertToString(CheckDetail.Rows[i]["GoodsId"]);
                DataTable dtGoodsDetail = clsGoods.GetGoods(goodsNo);
                if (dtGoodsDetail != null && dtGoodsDetail.Rows.Count > 0)
                {
                    dtDetailrow["GoodsRemark"] = dtGoodsDetail.Rows[0]["GoodsRemark"];
                    dtDetailrow["Category"] = dtGoodsDetail.Rows[0]["Category"];
                    dtDetailrow["Brand"] = dtGoodsDetail.Rows[0]["Brand"];
                    dtDetailrow["Range"] = dtGoodsDetail.Rows[0]["Range"];
                    dtDetailrow["Item"] = dtGoodsDetail.Rows[0]["Item"];
                    dtDetailrow["Material"] = dtGoodsDetail.Rows[0]["Material"];
                    dtDetailrow["FillMaterial"] = dtGoodsDetail.Rows[0]["FillMaterial"];
                    dtDetailrow["Property"] = dtGoodsDetail.Rows[0]["Property"];
                    dtDetailrow["DpPrice1"] = dtGoodsDetail.Rows[0]["UnitPrice"];
                    dtDetailrow["DpPrice2"] = dtGoodsDetail.Rows[0]["DpPrice2"];
                    dtDetailrow["DpPrice3"] = dtGoodsDetail.Rows[0]["DpPrice3"];
                    dtDetailrow["DpPrice4"] = dtGoodsDetail.Rows[0]["DpPrice4"];
                    dtDetailrow["DpPrice5"] = dtGoodsDetail.Rows[0]["DpPrice5"];
                    dtDetailrow["DpPrice6"] = dtGoodsDetail.Rows[0]["DpPrice6"];
                    dtDetailrow["DpPrice7"] = dtGoodsDetail.Rows[0]["DpPrice7"];
                    dtDetailrow["DpPrice8"] = dtGoodsDetail.Rows[0]["DpPrice8"];
                    dtDetailrow["DpPrice9"] = dtGoodsDetail.Rows[0]["DpPrice9"];
                    dtDetailrow["DpPrice10"] = dtGoodsDetail.Rows[0]["DpPrice10"];
                    dtDetailrow["DpPrice11"] = dtGoodsDetail.Rows[0]["DpPrice11"];
                    dtDetailrow["DpPrice12"] = dtGoodsDetail.Rows[0]["DpPrice12"];
                }
                else
                {
                    // 只有设置了参数才查询 Torvoza.Fgs.Agent.Generic.SelectTableDataByID 中会提示“与中央报错，请联系管理员”
                    // 打印挂不影响主功能，所以屏掉提示信息，不影响主功能
                    if (validUsePrice)
                    {
                        // Server fallback, used only when the local goods row is missing and the
                        // option read into validUsePrice is "1".
                        DataTable dtGoodsFGS = Torvoza.Fgs.Agent.Generic.SelectTableDataByID("Goods", "", "Goods_No", goodsNo);
                        if (dtGoodsFGS != null && dtGoodsFGS.Rows.Count > 0)
                        {
                            dtDetailrow["GoodsRemark"] = dtGoodsFGS.Rows[0]["GoodsRemark"];
                            dtDetailrow["Category"] = dtGoodsFGS.Rows[0]["Category"];
                            dtDetailrow["Brand"] = dtGoodsFGS.Rows[0]["Brand"];
                            dtDetailrow["Range"] = dtGoodsFGS.Rows[0]["Range"];
                            dtDetailrow["Item"] = dtGoodsFGS.Rows[0]["Item"];
                            dtDetailrow["Material"] = dtGoodsFGS.Rows[0]["Material"];
                            dtDetailrow["FillMaterial"] = dtGoodsFGS.Rows[0]["FillMaterial"];
                            dtDetailrow["Property"] = dtGoodsFGS.Rows[0]["Property"];
                            dtDetailrow["DpPrice1"] = dtGoodsFGS.Rows[0]["UnitPrice"];
                            dtDetailrow["DpPrice2"] = dtGoodsFGS.Rows[0]["DpPrice2"];
                            dtDetailrow["DpPrice3"] = dtGoodsFGS.Rows[0]["DpPrice3"];
                            dtDetailrow["DpPrice4"] = dtGoodsFGS.Rows[0]["DpPrice4"];
                            dtDetailrow["DpPrice5"] = dtGoodsFGS.Rows[0]["DpPrice5"];
                            dtDetailrow["DpPrice6"] = dtGoodsFGS.Rows[0]["DpPrice6"];
                            dtDetailrow["DpPrice7"] = dtGoodsFGS.Rows[0]["DpPrice7"];
                            dtDetailrow["DpPrice8"] = dtGoodsFGS.Rows[0]["DpPrice8"];
                            dtDetailrow["DpPrice9"] = dtGoodsFGS.Rows[0]["DpPrice9"];
                            dtDetailrow["DpPrice10"] = dtGoodsFGS.Rows[0]["DpPrice10"];
                            dtDetailrow["DpPrice11"] = dtGoodsFGS.Rows[0]["DpPrice11"];
                            dtDetailrow["DpPrice12"] = dtGoodsFGS.Rows[0]["DpPrice12"];
                        }
                    }
                }

                #endregion

                #region 处理营业员

                // The detail row gets the same id and name split as the group row.
                string[] busiMan = CheckDetail.Rows[i]["BuisnessMan"].ToString().Trim().Split('：');
                if (busiMan.Length > 0)
                {
                    dtDetailrow["BusiManID"] = busiMan[0];
                }
                if (busiMan.Length > 1)
                {
                    dtDetailrow["BusiManName"] = busiMan[1];
                }

                #endregion
                //生成货号附加表
                string checknogoodsrow = "CheckGoodsID = '" + dtGoodsrow["CheckGoodsID"].ToString() + "' " + " AND Goods_No = '" +
                                         CheckDetail.Rows[i]["GoodsId"].ToString() + "'";
                // The goods table keeps one row per group id and goods number. Each group has a
                // single goods number, so every group gets exactly one goods row, which keeps the
                // relation parent keys unique.
                DataRow[] rowcount = dtGoods.Select(checknogoodsrow);

                if (rowcount.Length == 0)
                {
                    DataRow dtgoodrow = dtGoods.NewRow();
                    dtGoods.Rows.Add(dtgoodrow);

                    dtgoodrow["CheckGoodsID"] = dtGoodsrow["CheckGoodsID"];
                    dtgoodrow["Goods_No"] = CheckDetail.Rows[i]["GoodsId"];
                    dtgoodrow["Goods_Name"] = CheckDetail.Rows[i]["GoodsName"];
                }
            }

            #endregion

            #endregion

            // The VIP amount table is added only when this shop's customer option is "1".
            if (ChannelOptions.GetCustomerValue(GlobalDorvitec.GlobalDorvitecObject.ShopID, "Cust_PosPrintCheckVipAmount") == "1")
            {
                DataTable dtCheckVipAmount = clsCheck.GetCheckVipAmount(localCheckID);
                dtCheckVipAmount.TableName = "CheckVipAmount";
                dtCheckVipAmount.Columns.Add("BalanceAmount", typeof(decimal));
                dtCheckVipAmount.Columns.Add("CurrentBalanceAmount", typeof(decimal));
                dtCheckVipAmount.Columns.Add("VipName", typeof(string));
                Dorvitec.LocalBusiness.CustomerVip vipBusiness = new Dorvitec.LocalBusiness.CustomerVip();
                foreach (DataRow dr in dtCheckVipAmount.Rows)
                {
                    string vipCardNo = GenericObject.ConvertToString(dr["Vip"]);
                    // The balance covers the period from a fixed early start date up to the sale's
                    // check date.
                    decimal balance = Torvoza.Vip.Agent.CustomerVip.GetAmount(vipCardNo, new DateTime(1900, 1, 1),
                        Convert.ToDateTime(dtCheck.Rows[0]["CheckDate"]));
                    DataTable dtCheckCustomerVip = vipBusiness.GetCustomerVip(vipCardNo);
                    if (GenericObject.IsHasRow(dtCheckCustomerVip))
                        dr["VipName"] = dtCheckCustomerVip.Rows[0]["Name"];
                    // BalanceAmount adds this sale's amount to that balance: a balance of 200 and
                    // an amount of 50 give 250, while CurrentBalanceAmount stays 200.
                    dr["BalanceAmount"] = balance + GenericObject.ConvertToDecimal(dr["Amount"]);
                    dr["CurrentBalanceAmount"] = balance;
                }
                // A copy is added under the name CheckVipAmount, so the data set owns its own
                // table.
                ds.Tables.Add(dtCheckVipAmount.Copy());
            }

            // Relations are added last, after all rows exist. Each parent column must hold unique
            // values, which the single header row and one Guid per group provide.
            ds.Relations.Add("Check_CheckDetail", ds.Tables["Check"].Columns["CheckId"], ds.Tables["CheckDetail"].Columns["CheckId"]);
            ds.Relations.Add("Check_CheckGoods", ds.Tables["Check"].Columns["CheckId"], ds.Tables["CheckGoods"].Columns["CheckId"]);
            ds.Relations.Add("CheckGoods_CheckDetail", ds.Tables["CheckGoods"].Columns["CheckGoodsId"], ds.Tables["CheckDetail"].Columns["CheckGoodsId"]);
            ds.Relations.Add("Goods_CheckGoods", ds.Tables["Goods"].Columns["CheckGoodsId"], ds.Tables["CheckGoods"].Columns["CheckGoodsId"]);
            ds.Relations.Add("Goods_CheckDetail", ds.Tables["Goods"].Columns["CheckGoodsId"], ds.Tables["CheckDetail"].Columns["CheckGoodsId"]);

            return ds;
        }
        #endregion

        #region 合并打印数据
        /// <summary>
        /// 合并打印数据
        /// </summary>
        /// <param name="dsSource"></param>
        /// <returns></returns>
        public static DataSet MergePringData(DataSet dsSource)
        {
            // Merges detail lines of the print data that match on goods, color, length, size,
            // discount price and group, summing their quantities into one line. Nothing happens
            // unless the IsMergePrintBill option is "1".
            DataRow[] dr = null;
            DataRow drrow = null;
            string Check2 = DorvitecGeneric.GetOptions("IsMergePrintBill").Trim();
            if (Check2 != "1")
            {
                return dsSource;
            }
            // Walks the detail rows from the end. Because of the break below, each pass folds at
            // most one duplicate into the first match.
            for (int i = dsSource.Tables["CheckDetail"].Rows.Count - 1; i >= 0; i--)
            {
                drrow = dsSource.Tables["CheckDetail"].Rows[i];
                // The discount price is inserted unquoted, as a number. Text values are quoted.
                dr = dsSource.Tables["CheckDetail"].Select("Goods_No = '"
                     + drrow["Goods_No"].ToString()
                     + "' AND ColorID = '"
                     + drrow["ColorID"].ToString()
                     + "' AND Long = '"
                     + drrow["Long"].ToString()
                     + "' AND GoodsSize = '"
                     + drrow["GoodsSize"].ToString()
                     + "' AND DiscountPrice = "
                     + drrow["DiscountPrice"].ToString()
                     + " AND CheckGoodsID = '"
                     + drrow["CheckGoodsID"].ToString()
                     + "'");
                for (int j = dr.Length - 1; j > 0; j--)
                {
                    // Lines with quantities 2 and 3 become a single line of 5, and the second row
                    // is removed from the table.
                    dr[0]["Quantity"] = GenericObject.ConvertToInt(dr[0]["Quantity"])
                                    + GenericObject.ConvertToInt(dr[j]["Quantity"]);
                    dsSource.Tables["CheckDetail"].Rows.Remove(dr[j]);

                    break;
                }
            }
            return dsSource;
        }

        /// <summary>
        /// 合并打印数据
        /// </summary>
        /// <param name="dsSource"></param>
        /// <returns></returns>
        public static DataSet MergePringData(DataSet dsSource, string detailTableName, string detaileGoodsID)
        {
            // Same merge as the other overload, except that the caller names the detail table and
            // the group-key column.
            DataRow[] dr = null;
            DataRow drrow = null;
            string Check2 = DorvitecGeneric.GetOptions("IsMergePrintBill").Trim();
            if (Check2 != "1")
            {
                return dsSource;
            }
            // Walks from the end and folds at most one duplicate per pass, as in the first
            // overload.
            for (int i = dsSource.Tables[detailTableName].Rows.Count - 1; i >= 0; i--)
            {
                drrow = dsSource.Tables[detailTableName].Rows[i];
                dr = dsSource.Tables[detailTableName].Select("Goods_No = '"
                     + drrow["Goods_No"].ToString()
                     + "' AND ColorID = '"
                     + drrow["ColorID"].ToString()
                     + "' AND Long = '"
                     + drrow["Long"].ToString()
                     + "' AND GoodsSize = '"
                     + drrow["GoodsSize"].ToString()
                     + "' AND DiscountPrice = "
                     + drrow["DiscountPrice"].ToString()
                     + " AND " + detaileGoodsID + " = '"
                     + drrow[detaileGoodsID].ToString()
                     + "'");
                for (int j = dr.Length - 1; j > 0; j--)
                {
                    dr[0]["Quantity"] = GenericObject.ConvertToInt(dr[0]["Quantity"])
                                    + GenericObject.ConvertToInt(dr[j]["Quantity"]);
                    dsSource.Tables[detailTableName].Rows.Remove(dr[j]);

                    break;
                }
            }
            return dsSource;
        }
        #endregion

        #region 是否能审核

        #region 检查单据数量是否合法

        /// <summary>
        /// 检查单据数量是否合法
        /// </summary>
        /// <param name="dsSource">审核前的数据源</param>
        /// <param name="goodsNo">数量为0的单据</param>
        /// <returns></returns>
        public static bool CheckDetailQuantity(DataSet dsSource, ref string goodsNo)
        {

            // For each live goods row, checks that its Counts equals the sum of its size rows. It
            // stops at the first mismatch and returns that row's GoodsID through goodsNo.
            int quantity = 0;
            int count = 0;
            string goodsID = ""; 
            DataRow[] detailrows = null;
            bool isRight = true;
            foreach (DataRow dr in dsSource.Tables["GoodsTable"].Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                quantity = GenericObject.ConvertToInt(dr["Counts"]);
                goodsID = dr["PrimaryKey"].ToString().Trim();
                // Select leaves out size rows in Deleted state.
                detailrows = dsSource.Tables["ColorLongSizeTable"].Select("ForeignKey='" + goodsID + "'");
                foreach (DataRow detailrow in detailrows)
                {
                    if (detailrow.RowState == DataRowState.Deleted)
                        continue;
                    foreach (DataColumn dc in dsSource.Tables["ColorLongSizeTable"].Columns)
                    {
                        // Every column whose name starts with a lowercase "s" is added: s1 = 2 and
                        // s2 = 3 give 5, which is then compared with Counts.
                        if (dc.ColumnName.StartsWith("s"))
                        {
                            count += GenericObject.ConvertToInt(detailrow[dc.ColumnName]);
                        }
                    }
                }
                if (quantity != count)
                {
                    isRight = false;
                    goodsNo = GenericObject.ConvertToString(dr["GoodsID"]);
                    break;
                }
                // Both totals are reset for each goods row. On a mismatch the loop has already
                // stopped, so goodsNo names the first goods row that is wrong.
                count = 0;
                quantity = 0;
            }
            return isRight;
        }

        #endregion

        #endregion

        #region 获取非实时库存信息

        /// <summary>
        /// 减法库存调整
        /// </summary>
        /// <param name="dtStock">库存管存Table</param>
        /// <param name="customerID">柜台号</param>
        /// <param name="shopDate">营业日期</param>
        public static void GetStockSubtractLocal(DataTable dtStock, string customerID, DateTime shopDate, string userShift, DataTable dtGoods)
        {
            // Subtracts the quantities of local sales for the given customer, date and shift from
            // an in-memory stock table, matching on goods, color, length and size.
            CheckBusiness clsCheck = new CheckBusiness();
            DataTable dtData = clsCheck.GetLocalCheckDetailData(customerID, shopDate, userShift, dtGoods);
            DataRow drRow;
            DataRow[] tmpDataRow;
            foreach (DataRow dr in dtData.Rows)
            {
                tmpDataRow = dtStock.Select("GoodsId = '" + dr["GoodsId"].ToString() + "'" +
                      " AND ColorID = '" + dr["ColorID"].ToString() + "'" +
                      " AND GoodsLong = '" + dr["GoodsLong"].ToString() + "'" +
                      " AND GoodsSize = '" + dr["GoodsSize"].ToString() + "'");
                // A sold item with no stock row is added with a negative quantity: selling 2 gives
                // -2.
                if (tmpDataRow.Length == 0)
                {
                    drRow = dtStock.NewRow();
                    drRow["CustomerId"] = dr["CustomerId"];
                    drRow["CustomerAbbrev"] = dr["CustomerAbbrev"];
                    drRow["GoodsId"] = dr["GoodsId"];
                    drRow["GoodsName"] = dr["GoodsName"];
                    drRow["ColorId"] = dr["ColorId"];
                    drRow["ColorName"] = dr["ColorName"];
                    drRow["GoodsLong"] = dr["GoodsLong"];
                    drRow["GoodsSize"] = dr["GoodsSize"];
                    drRow["Quantity"] = -Convert.ToInt32(dr["Quantity"]);
                    dtStock.Rows.Add(drRow);
                }
                else
                {
                    // An existing row is reduced in place: stock 5 minus 2 sold gives 3.
                    drRow = tmpDataRow[0];
                    drRow["Quantity"] = Convert.ToInt32(drRow["Quantity"]) - Convert.ToInt32(dr["Quantity"]);
                }
            }
        }

        /// <summary>
        /// 减法库存调整
        /// </summary>
        /// <param name="dtStock">库存管存Table</param>
        /// <param name="customerID">柜台号</param>
        /// <param name="shopDate">营业日期</param>
        public static void GetStockSubtractLocal(DataTable dtStock, string customerID, DateTime shopDate, string userShift, string barcode)
        {
            // Same as the overload above, except that local sales are selected by barcode instead
            // of by a goods table.
            CheckBusiness clsCheck = new CheckBusiness();
            DataTable dtData = clsCheck.GetLocalCheckDetailData(customerID, shopDate, userShift, barcode);
            DataRow drRow;
            DataRow[] tmpDataRow;
            foreach (DataRow dr in dtData.Rows)
            {
                tmpDataRow = dtStock.Select("GoodsId = '" + dr["GoodsId"].ToString() + "'" +
                      " AND ColorID = '" + dr["ColorID"].ToString() + "'" +
                      " AND GoodsLong = '" + dr["GoodsLong"].ToString() + "'" +
                      " AND GoodsSize = '" + dr["GoodsSize"].ToString() + "'");
                if (tmpDataRow.Length == 0)
                {
                    drRow = dtStock.NewRow();
                    drRow["CustomerId"] = dr["CustomerId"];
                    drRow["CustomerAbbrev"] = dr["CustomerAbbrev"];
                    drRow["GoodsId"] = dr["GoodsId"];
                    drRow["GoodsName"] = dr["GoodsName"];
                    drRow["ColorId"] = dr["ColorId"];
                    drRow["ColorName"] = dr["ColorName"];
                    drRow["GoodsLong"] = dr["GoodsLong"];
                    drRow["GoodsSize"] = dr["GoodsSize"];
                    drRow["Quantity"] = -Convert.ToInt32(dr["Quantity"]);
                    dtStock.Rows.Add(drRow);
                }
                else
                {
                    drRow = tmpDataRow[0];
                    drRow["Quantity"] = Convert.ToInt32(drRow["Quantity"]) - Convert.ToInt32(dr["Quantity"]);
                }
            }
        }
        #endregion

        #region VIP相关
        /// <summary>
        /// 是否使用VIP
        /// </summary>
        /// <param name="vip"></param>
        /// <returns></returns>
        public static bool IsUserVipIntetral(string vip)
        {
            // True only when VIP mode is on, the program is online and the card is nonblank after
            // trimming. A null card throws on Trim.
            bool lOffline = GenericObject.IsOffline;
            bool IsTrueVip = (vip.Trim() != "");   // 实体VIP和虚拟VIP
            bool slVip = GlobalDorvitec.VipMode && !lOffline && IsTrueVip;
            return slVip;
        }

        /// <summary>
        /// 是否使用VIP，并且保存为临时单据
        /// </summary>
        /// <param name="vip"></param>
        /// <returns></returns>
        public static bool IsUserVipIntetralAllowSaveTemp(string vip)
        {
            bool lOffline = GenericObject.IsOffline;
            bool bIsSaveToLocal = false;
            // bool.TryParse accepts only "true" or "false" in any letter case. An option stored as
            // "1" therefore reads as false here and does not block.
            bool.TryParse(GlobalDorvitec.CacheManager.GetOption("IsSaveToLocal"), out bIsSaveToLocal);
            bool IsTrueVip = (vip.Trim() != "");   // 实体VIP和虚拟VIP
            // Same rule as IsUserVipIntetral, with the extra condition that the save-to-local
            // option is not on.
            bool slVip = GlobalDorvitec.VipMode && !lOffline && IsTrueVip && !bIsSaveToLocal;
            return slVip;
        }
        #endregion

        /// <summary>
        /// Converts full-width characters in goodsID to half-width before searching. existIndex
        /// becomes the 1-based position of the match, or 0 when there is none, and the return value
        /// tells whether a match was found.
        /// </summary>
        public static bool ExistGoodsID(DataTable dtDetail, string goodsID, ref int existIndex)
        {
            goodsID = GenericObject.ConvertSBCCaseToDBCCase(goodsID);
            int index = DorvitecGeneric.LocateRowByMultipleValues(dtDetail, new string[] { "GoodsID" }, new object[] { goodsID });
            existIndex = index + 1;
            return index >= 0;
        }

        /// <summary>
        /// Same search, but the focused row itself is ignored, so a row never counts as its own
        /// duplicate.
        /// </summary>
        public static bool ExistGoodsIDEx(DataTable dtDetail, DataRow focusedRow, string goodsID, ref int existIndex)
        {
            goodsID = GenericObject.ConvertSBCCaseToDBCCase(goodsID);
            // Works on a copy, so removing the focused row does not touch the caller's table.
            DataTable dtTemp = dtDetail.Copy();
            DataRow[] selfRows = dtTemp.Select("PrimaryKey='" + focusedRow["PrimaryKey"].ToString() + "'");
            int selfIndex = 0;
            foreach (DataRow selfRow in selfRows)
            {
                selfIndex = dtTemp.Rows.IndexOf(selfRow);
                dtTemp.Rows.Remove(selfRow);
            }
            int index = DorvitecGeneric.LocateRowByMultipleValues(dtTemp, new string[] { "GoodsID" }, new object[] { goodsID });
            existIndex = index + 1;
            // Maps the index in the shortened copy back to the original table. With rows A, B, F
            // (focused), C, removing F puts C at index 2, so existIndex is 3 and then 4, which is
            // C's 1-based position in the original. If no focused row was found, selfIndex stays 0
            // and any match gets the extra 1.
            if (index >= selfIndex)
            {
                existIndex = existIndex + 1;
            }
            return index >= 0;
        }

        /// <summary>
        /// Like ExistGoodsIDEx, but matches goods number and carton mark together. The goods number
        /// is taken from the focused row as it stands, without width conversion.
        /// </summary>
        public static bool ExistGoodsIDAndCartonMarkEx(DataTable dtDetail, DataRow focusedRow, string var, ref int existIndex)
        {
            string goodsID = focusedRow["goodsID"].ToString();
            DataTable dtTemp = dtDetail.Copy();
            DataRow[] selfRows = dtTemp.Select("PrimaryKey='" + focusedRow["PrimaryKey"].ToString() + "'");
            int selfIndex = 0;
            foreach (DataRow selfRow in selfRows)
            {
                selfIndex = dtTemp.Rows.IndexOf(selfRow);
                dtTemp.Rows.Remove(selfRow);
            }
            int index = DorvitecGeneric.LocateRowByMultipleValues(dtTemp, new string[] { "GoodsID", "CartonMark" }, new object[] { goodsID, var });
            existIndex = index + 1;
            if (index >= selfIndex)
            {
                existIndex = existIndex + 1;
            }
            return index >= 0;
        }

        #region 单据公用控件及函数

        /// <summary>
        /// Replaces the combo box's items with the first-column value of every row, in row order.
        /// </summary>
        public static void InitRepositoryItemComboBox(RepositoryItemComboBox riCbo, DataTable dataSource)
        {
            riCbo.Items.Clear();
            object[] items = new object[dataSource.Rows.Count];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = dataSource.Rows[i][0];
            }
            riCbo.Items.AddRange(items);
        }
        /// <summary>
        /// gridview基本心愿
        /// </summary>
        /// <param name="gv"></param>
        public static void GridPropertySetting(GridView gv)
        {
            // Base grid setup: no filtering, no group panel, focus moves to new rows, the whole
            // row is highlighted, a footer is shown, and columns keep their own widths.
            gv.OptionsCustomization.AllowFilter = false;
            gv.OptionsNavigation.AutoFocusNewRow = true;
            gv.OptionsNavigation.AutoMoveRowFocus = true;
            gv.OptionsView.ShowGroupPanel = false;
            gv.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            gv.OptionsSelection.EnableAppearanceFocusedCell = true;
            gv.OptionsView.ShowFooter = true;
            gv.OptionsView.ColumnAutoWidth = false;
        }

        /// <summary>
        /// 销售、收货、出货单的GridView公用函数
        /// </summary>
        /// <param name="gv"></param>
        public static void BillDetailGridSetting(GridView gv)
        {
            
            // Relies on every column named below existing in the bound table of a bill's goods
            // grid.
            gv.Columns["PrimaryKey"].VisibleIndex = -1;
            gv.Columns["GoodsName"].OptionsColumn.AllowEdit = false;
            gv.Columns["Pattern"].OptionsColumn.AllowEdit = false;
            gv.Columns["Item"].OptionsColumn.AllowEdit = false;
            gv.Columns["UnitPrice"].OptionsColumn.AllowEdit = false;
            gv.Columns["Counts"].OptionsColumn.AllowEdit = false;
            gv.Columns["Money"].OptionsColumn.AllowEdit = false;

            gv.Columns["RetailMoney"].OptionsColumn.AllowEdit = false;
            gv.Columns["BalanceMoney"].OptionsColumn.AllowEdit = false;
            gv.Columns["Money"].DisplayFormat.FormatString = "c2";
            gv.Columns["RetailMoney"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            gv.Columns["RetailMoney"].DisplayFormat.FormatString = "n2";
            gv.Columns["BalanceMoney"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            gv.Columns["BalanceMoney"].DisplayFormat.FormatString = "n2";
            gv.Columns["Discount"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            gv.Columns["Discount"].DisplayFormat.FormatString = "n2";


            // The base settings are applied after the column-specific ones, within the same call.
            GridPropertySetting(gv);
            //脚底合计设置
            gv.Columns["GoodsID"].SummaryItem.FieldName = "GoodsID";
            gv.Columns["GoodsID"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Count;
            gv.Columns["GoodsID"].SummaryItem.DisplayFormat = "行数： {0}";

            gv.Columns["Counts"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
            gv.Columns["Money"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
            gv.Columns["RetailMoney"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
            gv.Columns["RetailMoney"].SummaryItem.DisplayFormat = "{0:n2}";
            gv.Columns["BalanceMoney"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
            gv.Columns["BalanceMoney"].SummaryItem.DisplayFormat = "{0:n2}";
        }

        /// <summary>
        /// 设置单据货号表数据
        /// </summary>
        /// <param name="billGoodsObjects">单据货号对象数组</param>
        /// <param name="dt">数据集</param>
        public static void SetBillGoodsTable(Dorvitec.Generic.WsDorvitecModule.BillDetail3[] billGoodsObjects, DataTable dt)
        {
            // Clearing first makes the table mirror the array exactly. The rows added here are in
            // Added state, so SetBillGoodsObject would report them all as Add unless AcceptChanges
            // runs in between.
            dt.Rows.Clear();

            foreach (Dorvitec.Generic.WsDorvitecModule.BillDetail3 bd3 in billGoodsObjects)
            {
                DataRow dr = dt.NewRow();
                dr["GoodsID"] = bd3.GoodsId;
                dr["GoodsName"] = bd3.GoodsName;
                dr["Counts"] = bd3.Number;
                dr["UnitPrice"] = bd3.UnitPrice;
                dr["PrimaryKey"] = bd3.DetailId;

                #region 市场/市柜EXCEL导入
                dr["Pattern"] = bd3.Pattern;
                dr["Item"] = bd3.Item;
                #endregion

                dr["RetailPrice"] = bd3.RetailPrice;
                dr["BalancePrice"] = bd3.BalancePrice;
                dr["Discount"] = bd3.Discount;

                dt.Rows.Add(dr);
            }
        }

        /// <summary>
        /// 设置单据明细表数据
        /// </summary>
        /// <param name="goodsColorList">明细对象数组</param>
        /// <param name="dt">数据集</param>
        public static void SetBillDetailTable(Dorvitec.Generic.WsDorvitecModule.BillDetail2[] goodsColorList, DataTable dt, int maxSizeCount)
        {
            // Rebuilds the size table from the server objects. Each SizeNumber array must hold at
            // least maxSizeCount values.
            dt.Rows.Clear();

            foreach (Dorvitec.Generic.WsDorvitecModule.BillDetail2 bd2 in goodsColorList)
            {
                DataRow dr = dt.NewRow();
                dr["ColorID"] = bd2.ColorId;
                dr["ColorName"] = bd2.ColorName;
                dr["GoodsLong"] = bd2.GoodsLong;
                int counts = 0;
                // Counts is the sum of the size quantities: sizes 1, 0 and 2 give 3.
                for (int i = 1; i <= maxSizeCount; i++)
                {
                    int j = bd2.SizeNumber[i - 1];
                    dr["s" + i.ToString()] = j;
                    counts = counts + j;
                }
                dr["PrimaryKey"] = bd2.AutoId;
                dr["ForeignKey"] = bd2.DetailId;
                dr["Counts"] = counts;
                dt.Rows.Add(dr);
            }
        }

        /// <summary>
        /// 设置单据货号表数据对象数组
        /// </summary>
        /// <param name="dt">数据集</param>
        /// <returns>单据货号对象数组</returns>
        public static Dorvitec.Generic.WsDorvitecModule.BillDetail3[] SetBillGoodsObject(DataTable dt)
        {
            // The array has one object per table row, deleted rows included, so the server is also
            // told about deletions.
            int n = dt.Rows.Count;
            Dorvitec.Generic.WsDorvitecModule.BillDetail3[] objList = new Dorvitec.Generic.WsDorvitecModule.BillDetail3[n];
            int i = 0;
            foreach (DataRow dr in dt.Rows)
            {
                objList[i] = new Dorvitec.Generic.WsDorvitecModule.BillDetail3();
                if (dr.RowState == DataRowState.Deleted)
                {
                    // A deleted row's current values cannot be read, so only its key is taken from
                    // the Original version. The state set below marks it as Delete.
                    objList[i].DetailId = dr["PrimaryKey", DataRowVersion.Original].ToString();
                }
                else
                {
                    objList[i].DetailId = dr["PrimaryKey"].ToString();
                    objList[i].GoodsId = dr["GoodsID"].ToString();
                    objList[i].Number = Convert.ToInt32(dr["Counts"]);
                    objList[i].RetailPrice = GenericObject.ConvertToDecimal(dr["RetailPrice"]);
                    objList[i].BalancePrice = GenericObject.ConvertToDecimal(dr["BalancePrice"]);
                    objList[i].Discount = GenericObject.ConvertToDecimal(dr["Discount"]);
                }
                // Added, Deleted and Modified map to the matching object states. Unchanged and
                // Detached rows map to NotChanged.
                switch (dr.RowState)
                {
                    case DataRowState.Added:
                        objList[i].ObjectState = Dorvitec.Generic.WsDorvitecModule.ObjectState.Add;
                        break;
                    case DataRowState.Deleted:
                        objList[i].ObjectState = Dorvitec.Generic.WsDorvitecModule.ObjectState.Delete;
                        break;
                    case DataRowState.Modified:
                        objList[i].ObjectState = Dorvitec.Generic.WsDorvitecModule.ObjectState.Modify;
                        break;
                    default:
                        objList[i].ObjectState = Dorvitec.Generic.WsDorvitecModule.ObjectState.NotChanged;
                        break;
                }
                i++;
            }
            return objList;
        }

        /// <summary>
        /// 设置单据明细表数据对象数组
        /// </summary>
        /// <param name="dt">数据集</param>
        /// <returns>明细对象数组</returns>
        public static Dorvitec.Generic.WsDorvitecModule.BillDetail2[] SetBillDetailObject(DataTable dt, int maxSizeCount)
        {
            int n = dt.Rows.Count;
            Dorvitec.Generic.WsDorvitecModule.BillDetail2[] objList = new Dorvitec.Generic.WsDorvitecModule.BillDetail2[n];
            int i = 0;
            foreach (DataRow dr in dt.Rows)
            {
                objList[i] = new Dorvitec.Generic.WsDorvitecModule.BillDetail2();
                if (dr.RowState == DataRowState.Deleted)
                {
                    // As with goods rows, a deleted row sends only its two keys, read from the
                    // Original version.
                    objList[i].DetailId = dr["ForeignKey", DataRowVersion.Original].ToString();
                    objList[i].AutoId = Convert.ToInt32(dr["PrimaryKey", DataRowVersion.Original]);
                }
                else
                {
                    objList[i].DetailId = dr["ForeignKey"].ToString();
                    objList[i].AutoId = Convert.ToInt32(dr["PrimaryKey"]);
                    // ColorId is the text before the first space: "01 Red" gives "01".
                    objList[i].ColorId = dr["ColorID"].ToString().Split(' ')[0];
                    objList[i].ColorName = dr["ColorName"].ToString();
                    objList[i].GoodsLong = dr["GoodsLong"].ToString();
                    objList[i].SizeNumber = new int[maxSizeCount];
                    for (int j = 1; j <= maxSizeCount; j++)
                    {
                        // Empty size cells are sent as 0.
                        if (dr["s" + j.ToString()] == DBNull.Value)
                            objList[i].SizeNumber[j - 1] = 0;
                        else
                            objList[i].SizeNumber[j - 1] = Convert.ToInt32(dr["s" + j.ToString()]);
                    }
                }
                switch (dr.RowState)
                {
                    case DataRowState.Added:
                        objList[i].ObjectState = Dorvitec.Generic.WsDorvitecModule.ObjectState.Add;
                        break;
                    case DataRowState.Deleted:
                        objList[i].ObjectState = Dorvitec.Generic.WsDorvitecModule.ObjectState.Delete;
                        break;
                    case DataRowState.Modified:
                        objList[i].ObjectState = Dorvitec.Generic.WsDorvitecModule.ObjectState.Modify;
                        break;
                    default:
                        objList[i].ObjectState = Dorvitec.Generic.WsDorvitecModule.ObjectState.NotChanged;
                        break;
                }
                i++;
            }
            return objList;
        }

        /// <summary>
        /// 实际表数据复制到原始表
        /// </summary>
        /// <param name="dsPractical"></param>
        /// <param name="dsOriginal"></param>
        public static void CopyPracticalToOriginal(DataSet dsPractical, DataSet dsOriginal)
        {
            // Marks every original row as deleted, then appends the practical rows. The loop runs
            // backwards because deleting an Added row removes it at once, which would shift the
            // indexes ahead of a forward loop.
            for (int i = dsOriginal.Tables["GoodsTable"].Rows.Count - 1; i >= 0; i--)
            {
                dsOriginal.Tables["GoodsTable"].Rows[i].Delete();
            }
            for (int i = dsOriginal.Tables["ColorLongSizeTable"].Rows.Count - 1; i >= 0; i--)
            {
                dsOriginal.Tables["ColorLongSizeTable"].Rows[i].Delete();
            }
            foreach (DataRow dr in dsPractical.Tables["GoodsTable"].Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                // ItemArray copies values by column position, so both tables need the same column
                // layout. The copies arrive as Added rows, next to the deleted originals.
                dsOriginal.Tables["GoodsTable"].Rows.Add(dr.ItemArray);
            }
            foreach (DataRow dr in dsPractical.Tables["ColorLongSizeTable"].Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                dsOriginal.Tables["ColorLongSizeTable"].Rows.Add(dr.ItemArray);
            }
        }

        /// <summary>
        /// 获得明细当前批发价
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static decimal GetBalancePrice(DataRow dr, string customerID, string status)
        {
            // Gift and gift-return statuses always get a wholesale price of 0, without a server
            // call.
            decimal balancePrice = 0;
            if (status != "赠送" && status != "赠送退货")
            {
                balancePrice = DorvitecGeneric.GetBalancePriceByRetail(customerID, GenericObject.ConvertToString(dr["GoodsId"]),
                    GenericObject.ConvertToString(dr["ColorId"]), GenericObject.ConvertToString(dr["GoodsLong"]), GenericObject.ConvertToString(dr["GoodsSize"]));

                // -1 from the server means no wholesale price was found. The price then becomes
                // discount price times marketplace discount: 200 × 0.7 gives 140.
                if (balancePrice == -1) //如果未取到批发价，用零售单价乘买场折扣
                {
                    balancePrice = GenericObject.ConvertToDecimal(dr["DiscountPrice"]) * GenericObject.ConvertToDecimal(dr["MarketPlaceDiscount"]);
                }
            }
            // Every result is rounded to four decimal places.
            balancePrice = Math.Round(balancePrice, 4);
            return balancePrice;
        }

        /// <summary>
        /// 获得明细当前批发价
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static decimal GetBalancePriceOffline(DataRow dr, string customerID, string status)
        {
            // Offline variant of GetBalancePrice. Its fallback multiplies RetailPriceUP instead of
            // DiscountPrice.
            decimal balancePrice = 0;
            if (status != "赠送" && status != "赠送退货")
            {
                balancePrice = DorvitecGeneric.GetBalancePriceByRetailOffline(customerID, GenericObject.ConvertToString(dr["GoodsId"]),
                    GenericObject.ConvertToString(dr["ColorId"]), GenericObject.ConvertToString(dr["GoodsLong"]), 
                    GenericObject.ConvertToString(dr["GoodsSize"]));

                if (balancePrice == -1) //如果未取到批发价，用零售单价乘买场折扣
                {
                    balancePrice = GenericObject.ConvertToDecimal(dr["RetailPriceUP"]) * GenericObject.ConvertToDecimal(dr["MarketPlaceDiscount"]);
                }
            }
            balancePrice = Math.Round(balancePrice, 4);
            return balancePrice;
        }

        /// <summary>
        /// Row-free variant: when no wholesale price exists, it fetches the goods record and its
        /// marketplace discount from the server, then multiplies the passed discount price by that
        /// discount.
        /// </summary>
        public static decimal GetBalancePrice(string goodsNo, string colorID, string goodsLong, string size, 
                    string customerID, string status, decimal discountPrice)
        {
            decimal balancePrice = 0;
            if (status != "赠送" && status != "赠送退货")
            {
                balancePrice = DorvitecGeneric.GetBalancePriceByRetailOffline(customerID, goodsNo, colorID, goodsLong, size);

                if (balancePrice == -1) //如果未取到批发价，用零售单价乘买场折扣
                {
                    Dorvitec.Generic.WsDorvitecGeneric.Goods goods = DorvitecGeneric.GetGoods(goodsNo);
                    string brand =  goods.Brand ;
                    decimal mp = DorvitecGeneric.GetMarketPlaceDiscount(goodsNo, customerID,
                            goods.Reserve1, brand);
                    balancePrice = discountPrice * mp;
                }
            }
            balancePrice = Math.Round(balancePrice, 4);
            return balancePrice;
        }

        /// <summary>
        /// 使用比较广泛的检查是否可以对单据日期进行编辑
        /// </summary>
        /// <param name="gr"></param>
        /// <returns></returns>
        public static bool IsCanEditBillDate(string moduleID)
        {
            // Editing the bill date is allowed when the module lookup finds nothing or when the
            // user holds the AllowEditBillBuildDate right.
            bool returnValue = false;

            bool dateExists = DorvitecGeneric.IsExistsModule(moduleID);
            bool allowEditBillBuildDateRoles = RightAddList.IsHaveModuleRightStatic("AllowEditBillBuildDate");

            if (!dateExists)
            {
                returnValue = true;
            }
            else
            {
                if (allowEditBillBuildDateRoles)
                {
                    returnValue = true;
                }
                else
                {
                    returnValue = false;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 获取船员加密狗的类型
        /// 默认
        /// </summary>
        /// <returns></returns>
        public static string GetCheckDogType()
        {
            // Only the configured values "1" and "3", after trimming, are kept, and they are
            // returned as read. A missing, empty or other value gives "2".
            string sDogType = GenericObject.ConvertToString(ConfigurationManager.AppSettings["DogType"]);
            if (string.IsNullOrEmpty(sDogType) || (sDogType.Trim() != "1" && sDogType.Trim() != "3"))
            {
                sDogType = "2";
            }
            return sDogType;
        }

        /// <summary>
        /// Sets the retail price from the retail price set and the wholesale price from the batch
        /// price's BuPrice. Each field is left unchanged when its lookup returns nothing.
        /// </summary>
        private static void SetBillPriceWhenEnterGoodsBatch(string customerID, string goodsNo, DataRow setRow)
        {
            //零售价

            DataSet dsPrice = DorvitecGeneric.GetPriceByRetail(customerID, goodsNo);
            if (dsPrice != null && dsPrice.Tables[0].Rows.Count > 0)
            {
                setRow["RetailPrice"] = dsPrice.Tables[0].Rows[0]["UnitPrice"];
            }

            //批发价
            Dorvitec.Generic.WsDorvitecGeneric.CustomerGoodsPrice price = DorvitecGeneric.GetPriceByBatch(customerID, goodsNo);
            if (price != null)
            {
                setRow["BalancePrice"] = price.BuPrice;
            }
        }

        /// <summary>
        /// Takes both retail and wholesale prices from the first row of the retail price set.
        /// Nothing changes when that set is empty.
        /// </summary>
        private static void SetBillPriceWhenEnterGoodsRetail(string customerID, string goodsNo, DataRow setRow)
        {
            //零售价
            DataSet ds = DorvitecGeneric.GetPriceByRetail(customerID, goodsNo);
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                setRow["RetailPrice"] = ds.Tables[0].Rows[0]["UnitPrice"];
                setRow["BalancePrice"] = ds.Tables[0].Rows[0]["BalancePrice"];
            }
        }
        /// <summary>
        /// 批发价格
        /// </summary>
        /// <param name="customerID"></param>
        /// <param name="dtRefGoods"></param>
        /// <param name="setRow"></param>
        /// <param name="isNeedBatch"></param>
        public static void SetBillPriceFromBatch(string customerID, DataTable dtRefGoods, DataRow setRow, bool isNeedBatch)
        {
            // Prices come first from a matching row in the reference bill. Only when there is
            // none, and isNeedBatch is false, are they fetched from the server.
            string goodsNo = GenericObject.ConvertToString(setRow["GoodsID"]);
            DataRow[] rows = null;
            if (dtRefGoods != null)
            {
                rows = dtRefGoods.Select("GoodsID = '" + goodsNo + "'");
            }
            if (rows != null && rows.Length > 0)
            {
                //零售价
                setRow["RetailPrice"] = rows[0]["RetailPrice"];
                setRow["BalancePrice"] = rows[0]["BalancePrice"];
            }
            else if (!isNeedBatch)
            {
                //零售价
                SetBillPriceWhenEnterGoodsBatch(customerID, goodsNo, setRow);
            }

            decimal balancePrice = GenericObject.ConvertToDecimal(setRow["BalancePrice"]);
            decimal retailPrice = GenericObject.ConvertToDecimal(setRow["RetailPrice"]);
            // The discount is always recomputed and not rounded: 70 over 100 gives 0.7, and a
            // retail price of 0 gives 0.
            decimal discount = retailPrice == 0 ? 0 : balancePrice / retailPrice;

            setRow["Discount"] = discount;
        }

        /// <summary>
        /// Same as SetBillPriceFromBatch, except that the server fallback takes both prices from
        /// the retail price set.
        /// </summary>
        public static void SetBillPriceFromRetail(string customerID, DataTable dtRefGoods, DataRow setRow, bool isNeedBatch)
        {
            string goodsNo = GenericObject.ConvertToString(setRow["GoodsID"]);
            DataRow[] rows = null;
            if (dtRefGoods != null)
            {
                rows = dtRefGoods.Select("GoodsID = '" + goodsNo + "'");
            }
            if (rows != null && rows.Length > 0)
            {
                //零售价
                setRow["RetailPrice"] = rows[0]["RetailPrice"];
                setRow["BalancePrice"] = rows[0]["BalancePrice"];
            }
            else if (!isNeedBatch)
            {
                //零售价
                SetBillPriceWhenEnterGoodsRetail(customerID, goodsNo, setRow);
            }

            decimal balancePrice = GenericObject.ConvertToDecimal(setRow["BalancePrice"]);
            decimal retailPrice = GenericObject.ConvertToDecimal(setRow["RetailPrice"]);
            decimal discount = retailPrice == 0 ? 0 : balancePrice / retailPrice;

            setRow["Discount"] = discount;
        }

        /// <summary>
        /// 软件销售单专用
        /// 由销售退货的参考单据得到零售价、批发价和折扣
        /// </summary>
        /// <param name="dtRefGoods"></param>
        /// <param name="setRow"></param>
        /// <param name="dtBatchPrice">该表中的批发价可能比服务器中的要低, 所以先取这个表中的批发价，如果自动取到</param>
        /// <param name="dtBatchPriceRetail">零售价使用该表中的</param>
        public static void SetBillPriceFromRetailForReturn(string customerID, DataTable dtRefGoods, DataRow setRow
            ,DataTable dtBatchPrice, DataTable dtBatchPriceRetail)
        {
            // The reference bill wins. Otherwise the retail and wholesale prices are each taken
            // from their own passed table or, when that table is null, from the server.
            string goodsNo = GenericObject.ConvertToString(setRow["GoodsID"]);
            DataRow[] rows = null;
            if (dtRefGoods != null)
            {
                rows = dtRefGoods.Select("GoodsID = '" + goodsNo + "'");
            }
            //零售价和批发价
            if (rows != null && rows.Length > 0)
            {
                setRow["RetailPrice"] = rows[0]["RetailPrice"];
                setRow["BalancePrice"] = rows[0]["BalancePrice"];
            }
            else 
            {
                //零售价
                if (dtBatchPriceRetail == null)
                {
                    SetBillPriceWhenEnterGoodsRetail(customerID, goodsNo, setRow);
                }
                else
                {
                    // A goods number missing from the retail table gives a retail price of 0
                    // rather than a server lookup.
                    DataRow drBatchPriceRetail = GenericObject.GetDataRowByDataTableSelect(dtBatchPriceRetail, "Goods_No = '" + goodsNo + "'");
                    if (drBatchPriceRetail == null)
                    {
                        setRow["RetailPrice"] = 0;
                    }
                    else
                    {
                        setRow["RetailPrice"] = drBatchPriceRetail["UnitPrice"];
                    }
                }
                
                //批发价
                if (dtBatchPrice == null)
                {
                    // Without a batch table, the wholesale price is the customer's return price
                    // from the server.
                    decimal lowerBalancePrice = DorvitecGeneric.GetDealeReturnBalancePrice(customerID, goodsNo);
                    setRow["BalancePrice"] = lowerBalancePrice;
                }
                else
                {
                    // A goods number missing from the batch table gives a wholesale price of 0.
                    DataRow drBatchPrice = GenericObject.GetDataRowByDataTableSelect(dtBatchPrice, "Goods_No = '" + goodsNo + "'");
                    if (drBatchPrice == null)
                    {
                        setRow["BalancePrice"] = 0;
                    }
                    else
                    {
                        setRow["BalancePrice"] = drBatchPrice["BalancePrice"];
                    }
                }
            }

            // The discount is recomputed as in the other setters: wholesale over retail, or 0 when
            // retail is 0.
            decimal balancePrice = GenericObject.ConvertToDecimal(setRow["BalancePrice"]);
            decimal retailPrice = GenericObject.ConvertToDecimal(setRow["RetailPrice"]);
            decimal discount = retailPrice == 0 ? 0 : balancePrice / retailPrice;

            setRow["Discount"] = discount;
        }

        /// <summary>
        /// Wholesale price over retail price, unrounded. It is 0 when the retail price is 0.
        /// </summary>
        public static decimal GetBillDiscount(DataRow dr)
        {
            decimal discount = 0;
            decimal balancePrice = GenericObject.ConvertToDecimal(dr["BalancePrice"]);
            decimal retailPrice = GenericObject.ConvertToDecimal(dr["RetailPrice"]);
            if (retailPrice != 0)
            {
                discount = balancePrice / retailPrice;
            }
            return discount;
        }

        /// <summary>
        /// 单据选项检查是否查看单据成本
        /// </summary>
        /// <returns></returns>
        public static bool BillIsShowDpPrice(GlobalDorvitec gr)
        {
            // True exactly when the user holds the ShowDpPrice module right.
            bool checkRight = gr.RightListObject.IsHaveModuleRight("ShowDpPrice");
            if (checkRight)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 判断是否设置了钱柜参数
        /// </summary>
        /// <returns></returns>
        public static void SetCashBox()
        {
            // The path comes from the registry value CashBoxFile. An empty value or a missing file
            // does nothing.
            string filePath = GenericObject.GetRegeditValue("CashBoxFile", "").ToString().Trim();
            if (filePath != "")
            {
                if (File.Exists(filePath))
                {
                    // After starting the program, the calling thread stays in this loop, polling
                    // HasExited, until the program ends.
                    System.Diagnostics.Process proc = System.Diagnostics.Process.Start(filePath);
                    while (true)
                    {
                        if (proc.HasExited)
                        {
                            proc.Close();
                            return;
                        }
                    }
                }
            }
        }
        #endregion

        #region 单据导入库存功能
        /// <summary>
        /// 创建单据中货号导入信息表---用于生成excel表格
        /// </summary>
        /// <param name="sizeCount">尺码起始位共[36,42)</param>
        /// <returns></returns>
        public static DataTable BillCreateImportInfoTable(int sizeCount)
        {
            // Result table for an import check, with S1 to S{sizeCount}. Those size columns are
            // added without a type, so they hold strings.
            DataTable dtImportInfo = new DataTable();
            dtImportInfo.Columns.Add("Goods_No", typeof(string));
            dtImportInfo.Columns.Add("Goods_Name", typeof(string));
            dtImportInfo.Columns.Add("ColorID", typeof(string));
            dtImportInfo.Columns.Add("ColorName", typeof(string));
            dtImportInfo.Columns.Add("Long", typeof(string));
            for (int i = 1; i <= sizeCount; i++)
            {
                dtImportInfo.Columns.Add("S" + i.ToString());
            }
            dtImportInfo.Columns.Add("Message", typeof(string));
            dtImportInfo.Columns.Add("Size_Class", typeof(string));
            return dtImportInfo;
        }

        /// <summary>
        /// 检查颜色是否存在
        /// </summary>
        /// <param name="goodsNo">货号</param>
        /// <param name="colorID">颜色码</param>
        /// <param name="colorList">颜色数据集</param>
        /// <returns></returns>
        public static bool CheckColorID(string goods_no, string colorID, Dorvitec.Generic.WsDorvitecGeneric.GoodsColor[] colorList)
        {
            // The comparison ignores surrounding spaces and letter case: " a1 " matches "A1".
            foreach (Dorvitec.Generic.WsDorvitecGeneric.GoodsColor gc in colorList)
            {
                if (gc.ColorId.Trim().Equals(colorID.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 检查长度是否存在
        /// </summary>
        /// <param name="goodsNo">货号</param>
        /// <param name="goodsLong">内长</param>
        /// <param name="longList">内长数据集</param>
        /// <returns></returns>
        public static bool CheckLong(string goods_no, string goodsLong, string[] longList)
        {
            // Ignores surrounding spaces and letter case, in the same way as CheckColorID.
            foreach (string gl in longList)
            {
                if (goodsLong.Trim().Equals(gl.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 检查尺码---导单据时应用
        /// </summary>
        /// <param name="sizeList">尺码数据集</param>
        /// <param name="goodsSize">尺码数组</param>
        /// <returns></returns>
        public static bool BillImportCheckSize(string[] sizeList, int[] goodsSize)
        {
            // Quantities beyond the goods' size list must be zero. With 5 sizes and an 8-slot
            // array holding 1 at index 6, the result is false. A list at least as long as the
            // array always passes.
            if (sizeList.Length != goodsSize.Length)
            {
                for (int i = sizeList.Length; i < goodsSize.Length; i++)
                {
                    if (goodsSize[i] > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 创建单据中数据信息行
        /// </summary>
        /// <param name="dtImportInfo">单据中数据信息表</param>
        /// <param name="goodsID">货号</param>
        /// <param name="goodsName">款名</param>
        /// <param name="colorID">颜色码</param>
        /// <param name="colorName">颜色中文名</param>
        /// <param name="goodsLong">内长</param>
        /// <param name="msg">检查结果信息</param>
        /// <param name="sizeCount">尺码数量</param>
        /// <param name="goodsSize">尺码数组</param>
        /// <param name="sizeClass">尺码数组集名</param>
        public static void BillSetImportInfoRow(DataTable dtImportInfo, string goodsID, string goodsName, string colorID,
            string colorName, string goodsLong, string msg, int sizeCount, int[] goodsSize, string sizeClass)
        {
            // The row is added before it is filled. goodsSize must hold at least sizeCount values,
            // and the table must have columns S1 to S{sizeCount}.
            DataRow dr = dtImportInfo.NewRow();
            dtImportInfo.Rows.Add(dr);
            dr["Goods_No"] = goodsID;
            dr["Goods_Name"] = goodsName;
            dr["ColorID"] = colorID;
            dr["ColorName"] = colorName;
            dr["Long"] = goodsLong;
            for (int i = 0; i < sizeCount; i++)
            {
                dr["S" + (i + 1).ToString()] = goodsSize[i];
            }
            dr["Message"] = msg;
            dr["Size_Class"] = sizeClass;
        }
        #endregion

        #region 产生date_time随机数
        /// <summary>
        /// 创建当前登陆注码申请类的标示key
        /// </summary>
        /// <param name="customerID"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string CreateLoginReserveMoneyKey2(string customerID, string date)
        {
            // Both parts are trimmed and joined with "##": "C01 " and " X" give "C01##X".
            string key = customerID.Trim() + "##" + date.Trim();
            return key;
        }
        #endregion

        #region 商品导入提示安装程序
        /// <summary>
        /// 显示商品导入提示安装程序
        /// </summary>
        /// <param name="goodsNo">货号</param>
        /// <returns></returns>
        public static void ShowRelateingGoodsRemind(string goodsNo)
        {

            // The reminder runs only when its add-on library exists under the program's
            // Enhancement folder. The library is loaded by reflection.
            string remindModuleDir = Application.StartupPath + "\\Enhancement\\RelatingGoodsRemind.dll";
            if (File.Exists(remindModuleDir))
            {
                Assembly asem = Assembly.LoadFile(remindModuleDir);
                if (asem != null)
                {
                    DataSet ds = DorvitecGeneric.GetGoodsTiDai(goodsNo);
                    // A negative ReturnID from the lookup is shown as a warning, and no window
                    // opens.
                    if (DorvitecGeneric.ReturnID < 0)
                    {
                        MessageBox.Show(DorvitecGeneric.ReturnMessage, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    // No related goods means no window.
                    if (ds == null || ds.Tables[0] == null || ds.Tables[0].Rows.Count == 0)
                    {
                        return;
                    }

                    // Creates Enhancement.FormRemind, passing the first table to its constructor,
                    // and shows it modally if it is a Form.
                    object instance = asem.CreateInstance("Enhancement.FormRemind", false, System.Reflection.BindingFlags.ExactBinding, null, new object[] { ds.Tables[0] }, null, null);
                    Form win = null;
                    if (instance != null)
                    {
                        win = instance as Form;
                        win.ShowDialog();
                    }
                }
            }
        }
        #endregion

        #region 值与数量核对
        /// <summary>
        /// 更新CaseQuantityGrid列
        /// </summary>
        /// <param name="updateRowIndex">gridview是那一行，不是值行，而是实际索引</param>
        /// <param name="caseColumn">触发更新的列</param>
        /// <param name="gv">要更新的grid</param>
        public static void UpdateAutoCalColumn(int updateRowIndex, GridColumn caseColumn, GridView gv)
        {
            // Recomputes the amount columns of one grid row from its prices and quantity.
            // UnitPrice 12.5 and Counts 4 give Money 50. A GoodsID change recomputes all four
            // amounts.
            if (caseColumn.FieldName == "UnitPrice" || caseColumn.FieldName == "Counts" || caseColumn.FieldName == "GoodsID")
            {
                gv.SetRowCellValue(updateRowIndex, "Money",
                     GenericObject.ConvertToDecimal(gv.GetRowCellValue(updateRowIndex, "UnitPrice")) *
                     GenericObject.ConvertToDecimal(gv.GetRowCellValue(updateRowIndex, "Counts")));
            }
            if (caseColumn.FieldName == "RetailPrice" || caseColumn.FieldName == "Counts" || caseColumn.FieldName == "GoodsID")
            {
                gv.SetRowCellValue(updateRowIndex, "RetailMoney",
                     GenericObject.ConvertToDecimal(gv.GetRowCellValue(updateRowIndex, "RetailPrice")) *
                     GenericObject.ConvertToDecimal(gv.GetRowCellValue(updateRowIndex, "Counts")));
            }
            if (caseColumn.FieldName == "BalancePrice" || caseColumn.FieldName == "Counts" || caseColumn.FieldName == "GoodsID")
            {
                gv.SetRowCellValue(updateRowIndex, "BalanceMoney",
                     GenericObject.ConvertToDecimal(gv.GetRowCellValue(updateRowIndex, "BalancePrice")) *
                     GenericObject.ConvertToDecimal(gv.GetRowCellValue(updateRowIndex, "Counts")));
            }
            if (caseColumn.FieldName == "InPrice" || caseColumn.FieldName == "Counts" || caseColumn.FieldName == "GoodsID")
            {
                gv.SetRowCellValue(updateRowIndex, "InMoney",
                     GenericObject.ConvertToDecimal(gv.GetRowCellValue(updateRowIndex, "InPrice")) *
                     GenericObject.ConvertToDecimal(gv.GetRowCellValue(updateRowIndex, "Counts")));
            }
        }

        /// <summary>
        /// 更新CaseQuantityGrid
        /// </summary>
        /// <param name="gv"></param>
        public static void UpdateAutoCalColumnGrid(GridView gv)
        {
            // Passing the GoodsID column makes every amount column in every grid row be
            // recomputed.
            for (int i = 0; i < gv.RowCount; i++)
            {
                UpdateAutoCalColumn(i, gv.Columns["GoodsID"], gv);
            }
        }
        #endregion

        #region 检查当前单据数据的数量

        /// <summary>
        /// 检查当前单据数据的数量
        /// </summary>
        /// <param name="dsBill">单据返回的DataSet</param>
        /// <param name="sizeCount">尺码数量</param>
        /// <returns>不符合数量时返回存储了GoodsID的DataSet</returns>
        public static DataSet BillCheckStock(string customerID, DataSet dsBill, int sizeCount, bool isNegativeNoCheck)
        {
            // The option decides the flag passed to the stock query. A value of "1" sets it.
            bool bEnabelStar = GlobalDorvitec.CacheManager.GetOption("IsSaveToTempTable").Trim() == "1";   // 保存暂解CST-FY05-50588

            DataSet ds = new DataSet();
            // Only the distinct goods numbers of the bill are sent, so the server returns stock
            // for those goods alone.
            DataSet goodsList = BillGetGoodsList(dsBill);

            DataSet customerStockList = DorvitecModule.GetCStock(customerID, goodsList, bEnabelStar);

            DataTable dt = new DataTable();
            ds.Tables.Add(dt);

            string goodsNo = "";
            string query = "";
            bool insert = false;
            string sSizeCheck = "";

            dt.Columns.Add("Goods_No", typeof(string));
            dt.Columns.Add("ColorID", typeof(string));
            dt.Columns.Add("Long", typeof(string));

            // For each size i, three column families are built: bill quantity 当前数量$Si, stock
            // 当前库存数$Si and difference 差异数$Si, each with a 合计 total. With sizeCount 2, the quantity
            // total expression is ISNULL(当前数量$S1,0) + ISNULL(当前数量$S2,0).
            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("当前数量$S" + i.ToString(), typeof(int));
                if (i > 1)
                {
                    sSizeCheck += " + ";
                }

                sSizeCheck += "ISNULL(当前数量$S" + i.ToString() + ",0)";
            }
            dt.Columns.Add("当前数量$合计", typeof(int), sSizeCheck);

            sSizeCheck = "";
            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("当前库存数$S" + i.ToString(), typeof(int));
                if (i > 1)
                {
                    sSizeCheck += " + ";
                }

                sSizeCheck += "ISNULL(当前库存数$S" + i.ToString() + ",0)";
            }
            dt.Columns.Add("当前库存数$合计", typeof(int), sSizeCheck);

            for (int i = 1; i <= sizeCount; i++)
            {
                // Difference is stock minus bill quantity: stock 3 and bill 5 give -2.
                dt.Columns.Add("差异数$S" + i.ToString(), typeof(int), "ISNULL(当前库存数$S" + i.ToString() + ",0) -ISNULL(当前数量$S" + i.ToString() + ",0)");
            }
            dt.Columns.Add("差异数$合计", typeof(int), "ISNULL([当前库存数$合计],0) -ISNULL([当前数量$合计],0)");
            
            foreach (DataRow dr in dsBill.Tables["ColorLongSizeTable"].Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                // The goods number is found through the size row's ForeignKey. If it is missing,
                // goodsNo keeps the previous row's value.
                DataRow[] rows = dsBill.Tables["GoodsTable"].Select(" PrimaryKey = '" + dr["ForeignKey"].ToString() + "' ");
                if (rows.Length > 0)
                {
                    goodsNo = rows[0]["GoodsID"].ToString();
                }

                query = string.Format("Goods_No = '{0}' and ColorID = '{1}' and Long = '{2}'",
                                                goodsNo,
                                                GenericObject.ConvertToString(dr["ColorID"]),
                                                GenericObject.ConvertToString(dr["GoodsLong"]));

                // Only the first stock row matching goods, color and length is used.
                rows = customerStockList.Tables[0].Select(query);

                DataRow drNew = dt.NewRow();
                drNew["Goods_No"] = goodsNo;
                drNew["ColorID"] = dr["ColorID"];
                drNew["Long"] = dr["GoodsLong"];
                drNew["当前数量$合计"] = dr["Counts"];

                // noPositiveQty stays true when no size quantity is above zero. It decides the
                // case where the stock row is missing.
                bool noPositiveQty = true;
                for (int i = 1; i <= sizeCount; i++)
                {
                    drNew["当前数量$S" + i.ToString()] = dr["S" + i.ToString()];
                    if (GenericObject.ConvertToInt(dr["S" + i.ToString()]) > 0)
                    {
                        noPositiveQty = false;
                    }
                }

                if (rows.Length > 0)
                {
                    DataRow dr1 = rows[0];
                    for (int i = 1; i <= sizeCount; i++)
                    {
                        // Sizes with a zero bill quantity are neither filled nor checked, so their
                        // stock cells stay empty.
                        if (GenericObject.ConvertToInt(dr["S" + i.ToString()]) != 0)
                        {
                            drNew["当前库存数$S" + i.ToString()] = dr1["S" + i.ToString()];

                            // A size is short when stock is below the bill quantity. With
                            // isNegativeNoCheck, negative bill quantities are never flagged, even
                            // against stock of -5.
                            if (GenericObject.ConvertToInt(dr1["S" + i.ToString()]) < GenericObject.ConvertToInt(dr["S" + i.ToString()]))
                            {
                                if (!isNegativeNoCheck || GenericObject.ConvertToInt(dr["S" + i.ToString()]) >= 0)
                                {
                                    insert = true;
                                }
                            }
                        }
                    }
                    // The flag is reset after the row is added, so the next bill row starts clear.
                    if (insert)
                    {
                        dt.Rows.Add(drNew);
                        insert = false;
                    }
                }
                else
                {
                    // When there is no stock record at all, the row is flagged only if some size
                    // is positive. Zero or negative-only rows pass.
                    if (!noPositiveQty)
                    {
                        dt.Rows.Add(drNew);
                    }
                }
            }
            // The single table holds only rows with too little stock. An empty table means the
            // bill fits the stock.
            return ds;
        }

        /// <summary>
        /// Returns null, not a data set, when the warehouse allows negative stock, so callers must
        /// test for null before reading Tables[0]. Unlike BillCheckStock, it uses warehouse stock,
        /// has no exemption for negative quantities, and always flags a row with no stock record.
        /// </summary>
        public static DataSet BillCheckStockByWarehouse(string warehouseNo, DataSet dsBill, int sizeCount)
        {
            Dorvitec.Generic.WsDorvitecGeneric.Warehouse wh = DorvitecGeneric.GetWarehouse(warehouseNo);
            if (wh.AllowMinusStock)
            {
                return null;
            }

            bool bEnabelStar = GlobalDorvitec.CacheManager.GetOption("IsSaveToTempTable").Trim() == "1";   // 保存暂解CST-FY05-50588

            DataSet ds = new DataSet();
            DataSet goodsList = BillGetGoodsList(dsBill);

            // Warehouse stock for the bill's distinct goods, returned as a single table.
            DataTable customerStockList = Torvoza.Fgs.Agent.Stock.GetWarehouseStock(warehouseNo, goodsList);

            DataTable dt = new DataTable();
            ds.Tables.Add(dt);

            string goodsNo = "";
            string query = "";
            bool insert = false;
            string sSizeCheck = "";

            dt.Columns.Add("Goods_No", typeof(string));
            dt.Columns.Add("ColorID", typeof(string));
            dt.Columns.Add("Long", typeof(string));

            // Builds the same three column families and totals as BillCheckStock.
            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("当前数量$S" + i.ToString(), typeof(int));
                if (i > 1)
                {
                    sSizeCheck += " + ";
                }

                sSizeCheck += "ISNULL(当前数量$S" + i.ToString() + ",0)";
            }
            dt.Columns.Add("当前数量$合计", typeof(int), sSizeCheck);

            sSizeCheck = "";
            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("当前库存数$S" + i.ToString(), typeof(int));
                if (i > 1)
                {
                    sSizeCheck += " + ";
                }

                sSizeCheck += "ISNULL(当前库存数$S" + i.ToString() + ",0)";
            }
            dt.Columns.Add("当前库存数$合计", typeof(int), sSizeCheck);

            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("差异数$S" + i.ToString(), typeof(int), "ISNULL(当前库存数$S" + i.ToString() + ",0) -ISNULL(当前数量$S" + i.ToString() + ",0)");
            }
            dt.Columns.Add("差异数$合计", typeof(int), "ISNULL([当前库存数$合计],0) -ISNULL([当前数量$合计],0)");

            foreach (DataRow dr in dsBill.Tables["ColorLongSizeTable"].Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                DataRow[] rows = dsBill.Tables["GoodsTable"].Select(" PrimaryKey = '" + dr["ForeignKey"].ToString() + "' ");
                if (rows.Length > 0)
                {
                    goodsNo = rows[0]["GoodsID"].ToString();
                }

                query = string.Format("Goods_No = '{0}' and ColorID = '{1}' and Long = '{2}'",
                                                goodsNo,
                                                GenericObject.ConvertToString(dr["ColorID"]),
                                                GenericObject.ConvertToString(dr["GoodsLong"]));

                rows = customerStockList.Select(query);

                DataRow drNew = dt.NewRow();
                drNew["Goods_No"] = goodsNo;
                drNew["ColorID"] = dr["ColorID"];
                drNew["Long"] = dr["GoodsLong"];
                drNew["当前数量$合计"] = dr["Counts"];

                for (int i = 1; i <= sizeCount; i++)
                {
                    drNew["当前数量$S" + i.ToString()] = dr["S" + i.ToString()];
                }

                if (rows.Length > 0)
                {
                    DataRow dr1 = rows[0];
                    for (int i = 1; i <= sizeCount; i++)
                    {
                        if (GenericObject.ConvertToInt(dr["S" + i.ToString()]) != 0)
                        {
                            drNew["当前库存数$S" + i.ToString()] = dr1["S" + i.ToString()];

                            // Any size with a nonzero bill quantity above stock is flagged,
                            // negative quantities included.
                            if (GenericObject.ConvertToInt(dr1["S" + i.ToString()]) < GenericObject.ConvertToInt(dr["S" + i.ToString()]))
                            {
                                insert = true;
                            }
                        }
                    }
                    if (insert)
                    {
                        dt.Rows.Add(drNew);
                        insert = false;
                    }
                }
                else
                {
                    // A row with no stock record is flagged whatever its quantities.
                    dt.Rows.Add(drNew);
                }
            }
            return ds;
        }

        /// <summary>
        /// 检查当前单据数据的仓库库存数量（不论仓库是否允许负库存都检查）
        /// </summary>
        /// <param name="warehouseNo"></param>
        /// <param name="dsBill"></param>
        /// <param name="sizeCount"></param>
        /// <param name="isNegativeNoCheck">负数量不检查</param>
        /// <returns></returns>
        public static DataSet BillCheckStockByWarehouseNotJustAllowMinusStock(string warehouseNo, DataSet dsBill, int sizeCount, bool isNegativeNoCheck)
        {
            // Checks warehouse stock even when the warehouse allows negative stock. It applies the
            // same rules as BillCheckStock, including the isNegativeNoCheck exemption and the
            // positive-quantity test for missing stock records.
            Dorvitec.Generic.WsDorvitecGeneric.Warehouse wh = DorvitecGeneric.GetWarehouse(warehouseNo);

            bool bEnabelStar = GlobalDorvitec.CacheManager.GetOption("IsSaveToTempTable").Trim() == "1";

            DataSet ds = new DataSet();
            DataSet goodsList = BillGetGoodsList(dsBill);

            // Warehouse stock for the bill's distinct goods.
            DataTable warehouseStockList = Torvoza.Fgs.Agent.Stock.GetWarehouseStock(warehouseNo, goodsList);

            DataTable dt = new DataTable();
            ds.Tables.Add(dt);

            string goodsNo = "";
            string query = "";
            bool insert = false;
            string sSizeCheck = "";

            dt.Columns.Add("Goods_No", typeof(string));
            dt.Columns.Add("ColorID", typeof(string));
            dt.Columns.Add("Long", typeof(string));

            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("当前数量$S" + i.ToString(), typeof(int));
                if (i > 1)
                {
                    sSizeCheck += " + ";
                }

                sSizeCheck += "ISNULL(当前数量$S" + i.ToString() + ",0)";
            }
            dt.Columns.Add("当前数量$合计", typeof(int), sSizeCheck);

            sSizeCheck = "";
            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("当前库存数$S" + i.ToString(), typeof(int));
                if (i > 1)
                {
                    sSizeCheck += " + ";
                }

                sSizeCheck += "ISNULL(当前库存数$S" + i.ToString() + ",0)";
            }
            dt.Columns.Add("当前库存数$合计", typeof(int), sSizeCheck);

            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("差异数$S" + i.ToString(), typeof(int), "ISNULL(当前库存数$S" + i.ToString() + ",0) -ISNULL(当前数量$S" + i.ToString() + ",0)");
            }
            dt.Columns.Add("差异数$合计", typeof(int), "ISNULL([当前库存数$合计],0) -ISNULL([当前数量$合计],0)");

            foreach (DataRow dr in dsBill.Tables["ColorLongSizeTable"].Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                DataRow[] rows = dsBill.Tables["GoodsTable"].Select(" PrimaryKey = '" + dr["ForeignKey"].ToString() + "' ");
                if (rows.Length > 0)
                {
                    goodsNo = rows[0]["GoodsID"].ToString();
                }

                query = string.Format("Goods_No = '{0}' and ColorID = '{1}' and Long = '{2}'",
                                                goodsNo,
                                                GenericObject.ConvertToString(dr["ColorID"]),
                                                GenericObject.ConvertToString(dr["GoodsLong"]));

                rows = warehouseStockList.Select(query);

                DataRow drNew = dt.NewRow();
                drNew["Goods_No"] = goodsNo;
                drNew["ColorID"] = dr["ColorID"];
                drNew["Long"] = dr["GoodsLong"];
                drNew["当前数量$合计"] = dr["Counts"];

                bool noPositiveQty = true;
                for (int i = 1; i <= sizeCount; i++)
                {
                    drNew["当前数量$S" + i.ToString()] = dr["S" + i.ToString()];
                    if (GenericObject.ConvertToInt(dr["S" + i.ToString()]) > 0)
                    {
                        noPositiveQty = false;
                    }
                }

                if (rows.Length > 0)
                {
                    DataRow drStock = rows[0];
                    for (int i = 1; i <= sizeCount; i++)
                    {
                        if (GenericObject.ConvertToInt(dr["S" + i.ToString()]) != 0)
                        {
                            drNew["当前库存数$S" + i.ToString()] = drStock["S" + i.ToString()];

                            // Flagged when stock is below the bill quantity, unless the quantity
                            // is negative and isNegativeNoCheck is set.
                            if (GenericObject.ConvertToInt(drStock["S" + i.ToString()]) < GenericObject.ConvertToInt(dr["S" + i.ToString()]))
                            {
                                if (!isNegativeNoCheck || GenericObject.ConvertToInt(dr["S" + i.ToString()]) >= 0)
                                {
                                    insert = true;
                                }
                            }
                        }
                    }
                    if (insert)
                    {
                        dt.Rows.Add(drNew);
                        insert = false;
                    }
                }
                else
                {
                    // With no stock record, the row is flagged only when some size is positive.
                    if (!noPositiveQty)
                    {
                        dt.Rows.Add(drNew);
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// 检查当前单据数据的库存数量(包括负库存仓库中可用的库存)
        /// (如果仓库允许负库存，直接返回null,页面作判断)
        /// </summary>
        /// <param name="warehouseNo"></param>
        /// <param name="dsBill"></param>
        /// <param name="sizeCount"></param>
        /// <param name="dsOrginal"></param>
        /// <param name="sortingID">分拣ID如果为空则表示查找的是真实仓，如果有值则查找和某分拣关联的仓库</param>
        /// <returns></returns>
        public static DataSet BillCheckStockUsableByWarehouse
            (string warehouseNo, DataSet dsBill, int sizeCount, DataSet dsOrginal, string sortingID, bool IsAllowMinusStock)
        {
            // With IsAllowMinusStock true, a warehouse that allows negative stock returns null.
            // With false, the check always runs.
            if (IsAllowMinusStock)
            {
                Dorvitec.Generic.WsDorvitecGeneric.Warehouse wh = DorvitecGeneric.GetWarehouse(warehouseNo);
                if (wh.AllowMinusStock)
                {
                    return null;
                }
            }

            bool bEnabelStar = GlobalDorvitec.CacheManager.GetOption("IsSaveToTempTable").Trim() == "1";   // 保存暂解CST-FY05-50588
            DataSet ds = new DataSet();
            DataSet goodsList = BillGetGoodsList(dsBill);
          
            // Usable stock for the current user, the warehouse and the sorting id. An empty
            // sorting id refers to the real warehouse.
            DataTable customerStockList = Torvoza.Fgs.Agent.Stock.GetUsableStock(GlobalDorvitec.StaticUserID, warehouseNo, null, "", goodsList, sortingID, "", "");

            DataTable dt = new DataTable();
            ds.Tables.Add(dt);

            string goodsNo = "";
            string query = "";
            bool insert = false;
            string sSizeCheck = "";

            dt.Columns.Add("Goods_No", typeof(string));
            dt.Columns.Add("ColorID", typeof(string));
            dt.Columns.Add("Long", typeof(string));

            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("当前数量$S" + i.ToString(), typeof(int));
                if (i > 1)
                {
                    sSizeCheck += " + ";
                }

                sSizeCheck += "ISNULL(当前数量$S" + i.ToString() + ",0)";
            }
            dt.Columns.Add("当前数量$合计", typeof(int), sSizeCheck);

            sSizeCheck = "";
            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("当前库存数$S" + i.ToString(), typeof(int));
                if (i > 1)
                {
                    sSizeCheck += " + ";
                }

                sSizeCheck += "ISNULL(当前库存数$S" + i.ToString() + ",0)";
            }
            dt.Columns.Add("当前库存数$合计", typeof(int), sSizeCheck);

            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("差异数$S" + i.ToString(), typeof(int), "ISNULL(当前库存数$S" + i.ToString() + ",0) -ISNULL(当前数量$S" + i.ToString() + ",0)");
            }
            dt.Columns.Add("差异数$合计", typeof(int), "ISNULL([当前库存数$合计],0) -ISNULL([当前数量$合计],0)");

            foreach (DataRow dr in dsBill.Tables["ColorLongSizeTable"].Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                DataRow[] rows = dsBill.Tables["GoodsTable"].Select(" PrimaryKey = '" + dr["ForeignKey"].ToString() + "' ");
                if (rows.Length > 0)
                {
                    goodsNo = rows[0]["GoodsID"].ToString();
                }

                query = string.Format("Goods_No = '{0}' and ColorID = '{1}' and Long = '{2}'",
                                                goodsNo,
                                                GenericObject.ConvertToString(dr["ColorID"]),
                                                GenericObject.ConvertToString(dr["GoodsLong"]));

                rows = customerStockList.Select(query);

                DataRow drNew = dt.NewRow();
                drNew["Goods_No"] = goodsNo;
                drNew["ColorID"] = dr["ColorID"];
                drNew["Long"] = dr["GoodsLong"];
                drNew["当前数量$合计"] = dr["Counts"];

                for (int i = 1; i <= sizeCount; i++)
                {
                    drNew["当前数量$S" + i.ToString()] = dr["S" + i.ToString()];
                }

                if (rows.Length > 0)
                {
                    DataRow dr1 = rows[0];
                    for (int i = 1; i <= sizeCount; i++)
                    {
                        if (GenericObject.ConvertToInt(dr["S" + i.ToString()]) != 0)
                        {
                            drNew["当前库存数$S" + i.ToString()] = dr1["S" + i.ToString()];
                            //加上原单据中的数量后再与可用库存比较
                            int originalQty = 0;
                            // When editing, the original bill's quantity for the same detail row
                            // (matched on AutoID = PrimaryKey in its third table) is set against
                            // the new one. Bill 10, original 4 and usable 5 give 5 < 6, so the row
                            // is flagged.
                            if (dsOrginal != null)
                            {
                                DataRow drOldDetail = GenericObject.GetDataRowByDataTableSelect(dsOrginal.Tables[2], "AutoID = " + GenericObject.ConvertToString(dr["PrimaryKey"]));
                                if (drOldDetail != null)
                                {
                                    originalQty = GenericObject.ConvertToInt(drOldDetail["S" + i.ToString()]);
                                }
                            }
                            // Only the extra quantity beyond what the original bill already held
                            // has to be covered by usable stock.
                            if (GenericObject.ConvertToInt(dr1["S" + i.ToString()]) < GenericObject.ConvertToInt(dr["S" + i.ToString()]) - originalQty)
                            {
                                insert = true;
                            }
                        }
                    }
                    if (insert)
                    {
                        dt.Rows.Add(drNew);
                        insert = false;
                    }
                }
                else
                {
                    // A row with no usable-stock record is always flagged.
                    dt.Rows.Add(drNew);
                }
            }
            return ds;
        }

        /// <summary>
        /// 检查当前单据数据的数量的货号的去重
        /// </summary>
        /// <param name="dsBill">单据返回的DataSet</param>
        /// <returns>不符合数量时返回存储了GoodsID的DataSet</returns>
        private static DataSet BillGetGoodsList(DataSet dsBill)
        {
            // One row per distinct live goods number from the bill's goods table. This is the
            // goods list the stock queries take.
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            dt.Columns.Add("Goods_No", typeof(string));
            ds.Tables.Add(dt);

            foreach (DataRow dr in dsBill.Tables["GoodsTable"].Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                // Skips a goods number that is already in the list, so repeated goods are sent
                // once.
                if (dt.Select("Goods_No = '" + GenericObject.ConvertToString(dr["GoodsID"]) + "'").Length == 0)
                {
                    DataRow drNew = dt.NewRow();
                    dt.Rows.Add(drNew);
                    drNew["Goods_No"] = dr["GoodsID"];
                }
            }
            return ds;
        }
        #endregion

        #region 检测当前单据是否已被全部删除

        /// <summary>
        /// 检测当前单据是否已被全部删除
        /// </summary>
        /// <param name="dsBill">单据返回的DataSet</param>
        /// <param name="sizeCount">尺码数量</param>
        /// <returns>当不符合条件时返回false</returns>
        public static bool BillCheckEmptyRows(DataSet dsBill, int sizeCount)
        {
            // Deletes empty size rows and the goods rows left without size rows, then reports
            // whether no live goods row remains.
            DataRow drGoods = null;
            DataRow drDetail = null;
            DataRow[] drSize = null;//第一是判断是否存在相应的行

            bool notAllZero = false;
            // Walks backwards, because Delete on an Added row removes it from the collection at
            // once.
            int index = dsBill.Tables["ColorLongSizeTable"].Rows.Count;
            //删除所有为0的行;
            while (index > 0)
            {
                notAllZero = false;
                drDetail = dsBill.Tables["ColorLongSizeTable"].Rows[index - 1];
                if (drDetail.RowState == DataRowState.Deleted)
                {
                    index--;
                    continue;
                }
                drGoods = GenericObject.GetDataRowByDataTableSelect(dsBill.Tables["GoodsTable"], "PrimaryKey = '" + GenericObject.ConvertToString(drDetail["ForeignKey"]) + "'");

                // A goods row with an empty GoodsID makes its size rows deleted whatever their
                // quantities. A missing goods row falls through to the zero check.
                if (drGoods != null && GenericObject.ConvertToString(drGoods["GoodsID"]) == "")
                {
                    drDetail.Delete();//没有货号就已经认为这行数据以经删除
                }
                else
                {
                    // A row survives if any of its sizes S1 to S{sizeCount} is nonzero, negative
                    // values included.
                    for (int i = 1; i <= sizeCount; i++)
                    {
                        if (GenericObject.ConvertToInt(drDetail["S" + i.ToString()]) != 0)
                        {
                            notAllZero = true;
                            break;
                        }
                    }
                    if (!notAllZero)
                    {
                        drDetail.Delete();
                    }
                }
                index--;
            }

            index = dsBill.Tables["GoodsTable"].Rows.Count;
            //删除所有不存在对应数量行的货号
            while (index > 0)
            {
                drGoods = dsBill.Tables["GoodsTable"].Rows[index - 1];
                if (drGoods.RowState == DataRowState.Deleted)
                {
                    index--;
                    continue;
                }
                // Select skips deleted rows, so goods rows whose size rows were all deleted above
                // are deleted too.
                drSize = dsBill.Tables["ColorLongSizeTable"].Select("ForeignKey = '" + GenericObject.ConvertToString(drGoods["PrimaryKey"]) + "'");
                if (drSize.Length == 0)
                {
                    drGoods.Delete();
                }
                index--;
            }
            //判断是否全部删除
            DataTable changedTable = dsBill.Tables["GoodsTable"].GetChanges(DataRowState.Deleted);
            // Rows.Count still includes rows in Deleted state, so those are subtracted; Added rows
            // deleted above are already gone from both counts. With three goods rows all deleted,
            // 3 - 3 = 0 gives true. GetChanges returns null when no row is Deleted.
            if (changedTable != null)
            {
                return dsBill.Tables["GoodsTable"].Rows.Count - changedTable.Rows.Count <= 0;
            }
            else
            {
                return dsBill.Tables["GoodsTable"].Rows.Count <= 0;
            }
        }
        #endregion

        #region 查询单据时候日期设置控件的函数

        /// <summary>
        /// 设置日期控件
        /// </summary>
        /// <param name="dateBegin">日期控件</param>
        /// <param name="chkBegin">检查控件</param>
        public static void SetFindFromDateControl(DateEditDorvitec dateBegin, CheckBoxDorvitec chkBegin)
        {
            // The start date is taken from the option-driven helper, based on the control's date
            // when its box is ticked, or on MinValue when it is not.
            DateTime findDate;
            if (chkBegin.Checked == true)
            {
                findDate = Dorvitec.GenericBusiness.Utility.GetFromDateByOptions(dateBegin.DateTime); //返回查询起始日期
            }
            else
            {
                findDate = Dorvitec.GenericBusiness.Utility.GetFromDateByOptions(DateTime.MinValue);  //返回查询起始日期
            }
            // A MinValue result leaves both controls as they are. Any other date ticks the box and
            // fills in the date.
            if (!findDate.Equals(DateTime.MinValue))
            {
                chkBegin.Checked = true;
                dateBegin.DateTime = findDate;
            }
        }

        /// <summary>
        /// 是否可修改零售价（有成本权限）
        /// </summary>
        /// <returns></returns>
        public static bool IsZeroDpPrice()
        {
            // Returns the LAllowModifyRetailPrice right when the customer method fails the IsCheck
            // test, and false when it passes.
            if (!Dorvitec.Generic.GenericObject.IsCheck(GlobalDorvitec.CustomerMathod))
            {
                return RightAddList.IsHaveModuleRightStatic("LAllowModifyRetailPrice");
            }
            return false;
        }

        /// <summary>
        /// 获得Pos是否允许修改零售价
        /// </summary>
        /// <returns></returns>
        public static bool IsPosAllowModifyRetailPrice()
        {
            // Either right is enough. The first right checked depends on the customer method's
            // IsCheck result.
            if (!Dorvitec.Generic.GenericObject.IsCheck(GlobalDorvitec.CustomerMathod))
            {
                return RightAddList.IsHaveModuleRightStatic("LAllowModifyRetailPrice") || RightAddList.IsHaveModuleRightStatic("PosAllowModifyRetailPrice");
            }
            else
            {
                //商场市柜
                return RightAddList.IsHaveModuleRightStatic("AllowModifyRetailPrice") || RightAddList.IsHaveModuleRightStatic("PosAllowModifyRetailPrice");
            }
        }

        /// <summary>
        /// 如果选项不允许零售用零售价开单，隐藏价格列
        /// </summary>
        /// <param name="gv"></param>
        public static void BillInvisiablePriceFeild(GridView gv)
        {
            // Hides prices only when the option is "1" and the customer method fails IsCheck. Any
            // other case returns with every column unchanged.
            string posModifyChoice = GlobalDorvitec.CacheManager.GetOption("PosAllowModifyRetailPrice").Trim();
            if (posModifyChoice != "1" || Dorvitec.Generic.GenericObject.IsCheck(GlobalDorvitec.CustomerMathod))
                return;
            foreach (GridColumn gc in gv.Columns)
            {
                // Matches by substring, so RetailPrice, BalanceMoney and DpAmount are all hidden.
                if (gc.FieldName.Contains("Price") || gc.FieldName.Contains("Amount") || gc.FieldName.Contains("Money"))
                {
                    gc.Visible = false;
                }
            }
        }
        #endregion

        #region  查询客户资料

        #region GetCustomerObjectList过程(搜索客户资料)
        public static Dorvitec.Generic.WsDorvitecGeneric.Customer[] GetCustomerObjectList(string userNo, bool editRight, bool validMathod, bool isAgent, bool isAgentHasPifa, bool isFilterShutout)
        {
            // Filter rows are ID/Data pairs. AddFilter skips empty values, so a blank userNo adds
            // no user filter.
            DataSet filterDS = GetFilterDataSet();
            AddFilter("__UserNo", userNo, filterDS.Tables[0]);
            AddFilter("IsEditRight", editRight ? "1" : "0", filterDS.Tables[0]);
            string mathod = "";
            if (validMathod)
            {
                // Builds a comma-separated method list: agent with wholesale gives "加盟,代理,批发".
                if (isAgent == true)
                {
                    mathod = "加盟,代理";
                }
                else
                {
                    mathod = "自营,专柜";
                }
                if (isAgentHasPifa)
                {
                    mathod = mathod + ",批发";
                }
                AddFilter("Mathod", mathod, filterDS.Tables[0]);
            }
            if (isFilterShutout)
            {
                // With isFilterShutout, only customers whose Shutout value is "0" are requested.
                AddFilter("Shutout", "0", filterDS.Tables[0]);
            }
            DataTable dtCustomer = Torvoza.Fgs.Agent.Customer.Find(filterDS);
            Dorvitec.Generic.WsDorvitecGeneric.Customer[] customerList = ConvertCustomerObjectList(dtCustomer);
            return customerList;
        }

        public static Dorvitec.Generic.WsDorvitecGeneric.Customer[] GetCustomerObjectListByMathod(string userNo, bool editRight, string[] mathod)
        {
            // The caller passes the method list directly, and the agent builds the query.
            DataTable dtCustomer = Torvoza.Fgs.Agent.Generic.GetCustomerList(userNo, editRight, mathod);
            Dorvitec.Generic.WsDorvitecGeneric.Customer[] customerList = ConvertCustomerObjectList(dtCustomer);
            return customerList;
        }
        /// <summary>
        /// 得到商场客户信息列表（供Cust程序使用）
        /// </summary>
        /// <param name="userNo"></param>
        /// <param name="editRight"></param>
        /// <param name="isFilterShutout"></param>
        /// <returns></returns>
        public static Dorvitec.Generic.WsDorvitecGeneric.Customer[] GetCustomerObjectListForCust(string userNo, bool editRight, bool isFilterShutout)
        {
            // Same filter as GetCustomerObjectList, but without the method condition.
            DataSet filterDS = GetFilterDataSet();
            AddFilter("__UserNo", userNo, filterDS.Tables[0]);
            AddFilter("IsEditRight", editRight ? "1" : "0", filterDS.Tables[0]);
            if (isFilterShutout)
            {
                AddFilter("Shutout", "0", filterDS.Tables[0]);
            }
            DataTable dtCustomer = Torvoza.Fgs.Agent.Customer.Find(filterDS);
            Dorvitec.Generic.WsDorvitecGeneric.Customer[] customerList = ConvertCustomerObjectList(dtCustomer);
            return customerList;
        }

        private static Dorvitec.Generic.WsDorvitecGeneric.Customer[] ConvertCustomerObjectList(DataTable dtCustomer)
        {
            // Only the id, abbreviation and name are copied, each trimmed. The array order follows
            // the rows.
            Dorvitec.Generic.WsDorvitecGeneric.Customer[] customerList = new Dorvitec.Generic.WsDorvitecGeneric.Customer[dtCustomer.Rows.Count];
            int i = 0;
            foreach (DataRow dr in dtCustomer.Rows)
            {
                customerList[i] = new Dorvitec.Generic.WsDorvitecGeneric.Customer();
                customerList[i].CustomerId = dr["Customer_ID"].ToString().Trim();
                customerList[i].CustomerAbbrev = dr["Abbrev"].ToString().Trim();
                customerList[i].CustomerName = dr["Customer_Na"].ToString().Trim();
                i++;
            }
            return customerList;
        }
        #endregion
        #endregion

        #region 显示错误警告信息文本框
        /// <summary>
        /// 显示提示信息文本框---使用全局参数UseMessageWindow
        /// </summary>
        /// <param name="Message">显示的提示信息</param>
        /// <param name="title">显示的标题</param>
        public static void ShowMessage(string text, string caption)
        {
            // An empty caption becomes the default information title, and an OK button with an
            // information icon is shown.
            if (string.IsNullOrEmpty(caption))
            {
                caption = "提示信息";
            }
            ShowMessage(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // 以窗口显示
            if (string.IsNullOrEmpty(caption))
            {
                caption = "提示信息";
            }
            // Shown through the DevExpress message box. The button the user pressed is returned.
            return DevExpress.XtraEditors.XtraMessageBox.Show(text, caption, buttons, icon);
        }

        /// <summary>
        /// 显示确认提示信息框
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <returns></returns>
        public static DialogResult ShowMessageQuestion(string text, string caption)
        {
            // An empty caption becomes the question title. The return value is Yes or No.
            if (string.IsNullOrEmpty(caption))
            {
                caption = "询问";
            }
            return DevExpress.XtraEditors.XtraMessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

        }
        #endregion


        #region 根据选项正确取得条码编号
        /// <summary>
        /// 根据选项正确取得条码编号
        /// </summary>
        /// <param name="barcode">带有待取得条码编号的条码</param>
        /// <returns>取得的条码编号或原条码</returns>
        public static string GetBarcodeByOption(string barcode)
        {
            // A null or empty barcode is returned unchanged, without a server call.
            if (string.IsNullOrEmpty(barcode)) return barcode;

            // A barcode already known for the current user is used as it is. Otherwise a part of
            // it is cut out according to the options.
            if (DorvitecGeneric.IsExistBarcode(GlobalDorvitec.GlobalDorvitecObject.UserID, barcode))
            {
                return barcode;
            }
            else
            {
                string result = barcode;
                string startindex = "0";
                string endindex = "0";
                DataTable barcodeSetting = GlobalDorvitec.CacheManager.GetBarcodeSetting();
                // Without setting rows, the start and end options are used, and only when both are
                // set and nonzero.
                if (barcodeSetting == null || barcodeSetting.Rows.Count == 0)
                {
                    startindex = DorvitecGeneric.GetOptions("BarcodeStartNum").Trim();
                    endindex = DorvitecGeneric.GetOptions("BarcodeEndNum").Trim();
                    if (startindex != "0" && startindex != "" && endindex != "0" && endindex != "")
                    {
                        // Start 3 and end 8 on a 12-character barcode give Substring(2, 6), that
                        // is characters 3 to 8. An end beyond the length is cut back to the
                        // length.
                        int length = GenericObject.ConvertToInt(endindex);
                        if (length > barcode.Length)
                        {
                            length = barcode.Length;
                        }
                        result = barcode.Substring(GenericObject.ConvertToInt(startindex) - 1, length - GenericObject.ConvertToInt(startindex) + 1); 
                    }
                }
                else
                {
                    foreach (DataRow drRow in barcodeSetting.Rows)
                    {
                        // A row with a positive Length applies only to barcodes of exactly that
                        // length.
                        int length = GenericObject.ConvertToInt(drRow["Length"]);                        //条码长度
                        if (length > 0 && barcode.Length != length)
                            continue;
                        startindex = GenericObject.ConvertToString(drRow["StartBit"]);  //开始位
                        endindex = GenericObject.ConvertToString(drRow["EndBit"]);      //结束位
                        int start = GenericObject.ConvertToInt(startindex);
                        length = GenericObject.ConvertToInt(endindex);
                        // Rows whose start and end bits are both "0" are skipped.
                        if (startindex == "0" && endindex == "0")
                        {
                            continue;
                        }
                        // A start of 0 makes the end bit the number of characters dropped from the
                        // end: end 2 on "ABC12345" gives "ABC123".
                        if (startindex == "0")
                        {
                            if (barcode.Length - length >= 0)
                                result = barcode.Substring(0, barcode.Length - length);
                        }
                        else
                        {
                            // Otherwise characters start to end (1-based) are kept: start 2 and
                            // end 5 on "X1234Y" give "1234". If the guard fails, result keeps its
                            // earlier value.
                            if (start - 1 >= 0 && (length - start + 1) >= 0 && length <= barcode.Length)
                                result = barcode.Substring(start - 1, length - start + 1);
                        }

                        //有若干种可能得到条码编号，只要其中一个有符合货号即可
                        if (!DorvitecGeneric.IsExistBarcode("",result))
                            continue;

                        // Stops at the first cut found as a barcode. If none is found, result is
                        // the last cut tried, or the original barcode.
                        break;
                    }
                }
                return result;
            }
        }
        #endregion

        #region 小数点保留几位

        /// <summary>
        /// 小数点保留几位
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static decimal ForamtDecimal(decimal value, int del)
        {
            // Uses decimal rounding to the even digit: 2.345 to 2 places gives 2.34, and 2.355
            // gives 2.36.
            return Math.Round(value, del);
        }


        /// <summary>
        /// 小数点保留几位，为0位时四舍五入转换为整数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static decimal ForamtDecimalToInt(decimal value, int del)
        {
            // With 0 digits, 0.5 is added and the result is truncated: 2.5 gives 3 and 2.4 gives
            // 2, but -2.5 gives -2. Other digit counts use Math.Round.
            if (del == 0)
                return Convert.ToDecimal((int)(value + Convert.ToDecimal(0.5)));

            return Math.Round(value, del);
        }
        #endregion

        #region 公共方法（与数据库有关的函数定义在最后）
        /// <summary>
        /// 更新当前Grid到DataTable
        /// </summary>
        /// <param name="gv"></param>
        public static void UpdateCurrentGridRow(GridView gv)
        {
            // Commits the grid's pending edit of the focused row to its data source.
            gv.UpdateCurrentRow();
        }
        /// <summary>
        /// 得到过滤条件的DataSet
        /// </summary>
        /// <returns></returns>
        public static DataSet GetFilterDataSet()
        {
            // Filter schema read by the agents' Find methods. CompareType stays empty unless the
            // four-argument AddFilter sets it.
            DataSet ds = new DataSet();
            DataTable dtFilter = new DataTable();
            ds.Tables.Add(dtFilter);
            dtFilter.Columns.Add("ID", typeof(string));
            dtFilter.Columns.Add("Data", typeof(string));
            dtFilter.Columns.Add("CompareType", typeof(int));
            return ds;
        }

        /// <summary>
        /// 给DataTable添加过滤信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="data"></param>
        /// <param name="dtFilter"></param>
        /// <returns></returns>
        public static void AddFilter(string id, object data, DataTable dtFilter)
        {
            // Empty or null data adds no row, so an unset filter value is simply left out.
            if (GenericObject.ConvertToString(data) == "")
                return;
            DataRow dr = dtFilter.NewRow();
            dtFilter.Rows.Add(dr);
            dr["ID"] = id;
            dr["Data"] = data;
        }

        /// <summary>
        /// 给DataTable添加过滤信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="data"></param>
        /// <param name="compareType"></param>
        /// <param name="dtFilter"></param>
        public static void AddFilter(string id, object data, int compareType, DataTable dtFilter)
        {
            // Same as the three-argument AddFilter, but it also records how the value is compared.
            if (GenericObject.ConvertToString(data) == "")
                return;
            DataRow dr = dtFilter.NewRow();
            dtFilter.Rows.Add(dr);
            dr["ID"] = id;
            dr["Data"] = data;
            dr["CompareType"] = compareType;
        }


        #endregion


        /// <summary>
        /// 根据渠道，获取批发价
        /// </summary>
        /// <param name="ChannelID"></param>
        /// <param name="goodsNo"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        public static decimal GetBalancePrice(string ChannelID, string goodsNo, string Type)
        {
            // An empty channel returns 0 without a server call.
            decimal price = 0;
            if (string.IsNullOrEmpty(ChannelID))
            {
                return price;
            }

            Dorvitec.Generic.WsDorvitecGeneric.CustomerGoodsPrice cgPrice = DorvitecGeneric.GetPriceByBatch(ChannelID, goodsNo);
            // Price type maps to QiPrice, BuPrice, PuPrice or MaiPrice. An unknown type returns 0.
            // A failed call shows the server message and also returns 0.
            if (DorvitecGeneric.ReturnID > 0)
            {
                //期货 = Qi_Price; 补货 = Bu_Price;铺货 = Pu_Price; 买断 = Mai_Price
                if (Type.Trim() == "期货")
                {
                    price = cgPrice.QiPrice;
                }
                else if (Type.Trim() == "补货")
                {
                    price = cgPrice.BuPrice;
                }
                else if (Type.Trim() == "铺货")
                {
                    price = cgPrice.PuPrice;
                }
                else if (Type.Trim() == "买断")
                {
                    price = cgPrice.MaiPrice;
                }
            }
            else
            {
                Utility.ShowMessage(DorvitecGeneric.ReturnMessage, "");
            }
            return price;
        }

        /// <summary>
        /// 判断是否为尺码列
        /// </summary>
        /// <param name="colName">列名</param>
        /// <returns></returns>
        public static bool IsSizeColumn(string colName)
        {
            // True for "s" or "S" followed only by digits: "s12" and "S3" pass, while "s", "Size"
            // and "s1a" do not.
            if (colName.Length > 1)
            {
                if (colName.Substring(0, 1).ToLower() == "s" &&
                    System.Text.RegularExpressions.Regex.IsMatch(colName.Substring(1), @"^[0-9]+$"))
                {
                    return true;
                }
            }
            return false;
        }

        #region  根据选项取得价格
        /// <summary>
        /// 根据选项取得价格
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>
        public static decimal GetPriceByOptions(decimal price)
        {
            // The GetPriceType option picks the rounding. For 12.34: "" or "0" gives 12.34, "1"
            // gives 13, "2" gives 12.3, "3" gives 12.34, "4" gives 12 and "5" gives 12. Any other
            // value returns 0.
            string choice = "";
            choice = GlobalDorvitec.CacheManager.GetOption("GetPriceType");
            decimal backPrice = 0;
            switch (choice)
            {
                case "":
                case "0":
                    backPrice = price;
                    break;
                case "1":
                    backPrice = Math.Ceiling(price);
                    break;
                case "2":
                    backPrice = ForamtDecimal(price, 1);
                    break;
                case "3":
                    backPrice = ForamtDecimal(price, 2);
                    break;
                case "4":
                    // Adds 0.5 and truncates, so 12.5 gives 13 while -12.5 gives -12.
                    backPrice = (int)(price + Convert.ToDecimal(0.5));
                    break;
                case "5":
                    backPrice = Math.Floor(price);
                    break;
            }
            return backPrice;
        }
        #endregion


        #region 显示错误警告信息文本框
        /// <summary>
        /// 显示错误警告信息文本框
        /// </summary>
        /// <param name="Message">显示的错误警告信息</param>
        /// <param name="title">显示的标题</param>
        public static void ShowMessageError(string Message, string title)
        {
            // An empty title becomes the default error title. The box shows an OK button and an
            // error icon.
            if (string.IsNullOrEmpty(title))
            {
                title = "错误信息";
            }
            DevExpress.XtraEditors.XtraMessageBox.Show(Message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// 显示错误警告信息文本框
        /// </summary>
        /// <param name="Message">显示的错误警告信息</param>
        /// <param name="title">显示的标题</param>
        public static void ShowMessageWarning(string Message, string title)
        {
            // An empty title becomes the default warning title.
            if (string.IsNullOrEmpty(title))
            {
                title = "警告信息";
            }
            DevExpress.XtraEditors.XtraMessageBox.Show(Message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }


        /// <summary>
        /// 获取语言包Common文件类中的某1个具体语言
        /// </summary>
        /// <param name="Message">传入一个具体语言的键值</param>
        public static string GetCaptionOfCommon(string Message, string LanguageID)
        {
            // Reads the given key from the Common section of the language pack for the given
            // language.
            return LanguageManager.GetLanguage("Common", Message, LanguageID);
        }

        public static bool IsTime1BigTime2(string time1, string time2)
        {
            // An empty time1 counts as the latest possible time and an empty time2 as the
            // earliest. Text that fails to parse becomes DateTime.MinValue, so an unparsable time1
            // is never later.
            DateTime time1DT = DateTime.MaxValue, time2DT = DateTime.MinValue;
            if (!string.IsNullOrEmpty(time1))
            {
                DateTime.TryParse(time1, out time1DT);
            }
            if (!string.IsNullOrEmpty(time2))
            {
                DateTime.TryParse(time2, out time2DT);
            }
            // Must be strictly later: equal times return false.
            if ((time1DT - time2DT).TotalSeconds > 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region 获取促销活动名称
        /// <summary>
        /// 获取促销活动名称
        /// </summary>
        /// <param name="SPromoExTypeID">促销类型</param>
        /// <returns></returns>
        public static string GetSPromoExTypeByID(string SPromoExTypeID)
        {
            // Returns "ID - type" for a known promotion type, and "" when the type table is empty
            // or has no match.
            DataTable dtSPromoExType = Torvoza.Fgs.Agent.SPromoEx.GetSPromoExType();
            if (GenericObject.IsHasRow(dtSPromoExType))
            {
                DataRow drSPromoExType = GenericObject.GetDataRowByDataTableSelect(dtSPromoExType, "SPromoTypeID = '" + SPromoExTypeID + "'");
                if (drSPromoExType != null)
                {
                    return GenericObject.ConvertToString(drSPromoExType["SPromoTypeID"]) + " - " + GenericObject.ConvertToString(drSPromoExType["SPromoType"]);
                }
            }
            return "";
        }
        #endregion

        #region 获取DataGridView里判断重复的数据行

        /// <summary>
        /// 获取DataGridView里判断重复的数据行
        /// </summary>
        /// <param name="dg">DataGridView</param>
        /// <param name="gv">GridView</param>
        /// <param name="ColumnName">重复列Name</param>
        /// <param name="var">修改的内容</param>
        /// <returns></returns>
        public static bool IsExistsSameRecord(DataGridViewDorvitec dg, GridView gv, string ColumnName, string var)
        {
            // Only an edit in the named column is checked. Edits in any other column return false.
            GridColumn gcol = gv.FocusedColumn;
            DataRow drFocused = gv.GetFocusedDataRow();

            bool flag = gcol.FieldName == ColumnName ? true : false;

            if (flag)
            {
                DataTable dt = (DataTable)dg.DataSource;
                // Works on a copy with the focused row removed, so the row's own old value is not
                // counted as a duplicate.
                DataTable dt2 = dt.Copy();
                dt2.Rows.RemoveAt(dt.Rows.IndexOf(drFocused));
                // The new value is quoted without escaping. A match in any other row returns true.
                string filter = ColumnName + "='" + var + "'";
                DataRow[] dr = dt2.Select(filter);
                if (dr != null && dr.Length >= 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取DataGridView里判断重复的数据行
        /// </summary>
        /// <param name="dg">DataGridView</param>
        /// <param name="gv">GridView</param>
        /// <param name="Cols">判断重复的所有Name</param>
        /// <param name="var">修改的内容</param>
        /// <returns></returns>
        public static bool IsExistsSameRecord(DataGridViewDorvitec dg, GridView gv, string[] Cols, string var)
        {
            // True only when the focused column is one of the key columns and another row already
            // has the same combination of values.
            GridColumn gcol = gv.FocusedColumn;
            DataRow drFocused = gv.GetFocusedDataRow();

            bool[] fs = new bool[Cols.Length];
            int sumFs = 0;

            for (int i = 0; i < Cols.Length; i++)
            {
                fs[i] = gcol.FieldName == Cols[i] ? true : false;
                sumFs += fs[i] ? 1 : 0;
            }

            bool flag = sumFs >= 1 ? true : false;

            if (flag)
            {
                DataTable dt = (DataTable)dg.DataSource;
                DataTable dt2 = dt.Copy();
                dt2.Rows.RemoveAt(dt.Rows.IndexOf(drFocused));
                string filter = " ";
                for (int i = 0; i < Cols.Length; i++)
                {
                    if (i != 0)
                    {
                        filter += " AND ";
                    }
                    // The edited column uses the new value; the other key columns use the focused
                    // row's current values. For columns A and B with B edited to "2", the filter
                    // is A = '<row A>' AND B = '2'.
                    filter += Cols[i] + " = '" + (fs[i] ? var : GenericObject.ConvertToString(drFocused[Cols[i]])) + "'";
                }

                DataRow[] dr = dt2.Select(filter);
                if (dr != null && dr.Length >= 1)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 连接拼接字符串列
        /// <summary>
        /// 连接拼接字符串列
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="fieldName"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static string StringConnecter(DataTable dt, string fieldName, string separator)
        {
            // A null table gives "". Values are joined with the separator: "A", "B", "C" with ","
            // give "A,B,C".
            string result = "";
            if (dt == null)
            {
                return "";
            }
            string var = "";
            foreach (DataRow dr in dt.Rows)
            {
                var = GenericObject.ConvertToString(dr[fieldName]);
                // The separator is added only once result is nonempty, so an empty first value is
                // followed by no separator: "", "B" gives "B".
                result += result == "" ? var : separator + var;
            }
            return result;
        }
        #endregion

        #region 设置尺码表的尺码名称列

        /// <summary>
        /// 设置尺码表的尺码名称列
        /// </summary>
        /// <param name="gridView"></param>
        /// <param name="sizeList"></param>
        /// <param name="sizeCount"></param>
        public static void SetGridViewSizeFieldCaption(GridView gridView, string[] sizeList, int sizeCount)
        {
            // Looks for a lowercase field name first and then an uppercase one. Columns beyond the
            // size list get a blank caption, and missing columns are skipped.
            for (int i = 0; i < sizeCount; i++)
            {
                GridColumn gc = gridView.Columns.ColumnByFieldName("s" + (i + 1).ToString());
                if (gc == null)
                {
                    gc = gridView.Columns.ColumnByFieldName("S" + (i + 1).ToString());
                }
                if (gc != null)
                {
                    if (i < sizeList.Length)
                    {
                        gc.Caption = sizeList[i];
                    }
                    else
                    {
                        gc.Caption = " ";
                    }
                }
            }
        }

        /// <summary>
        /// 设置尺码表的尺码名称列
        /// </summary>
        /// <param name="gridView"></param>
        /// <param name="sizeList"></param>
        /// <param name="sizeCount"></param>
        public static void SetGridViewSizeFieldCaption(GridView gridView, string[] sizeList, int sizeCount, bool invisibleNoUserSize)
        {
            // Same as the three-argument overload, but it also shows used size columns and, when
            // asked, hides unused ones.
            for (int i = 0; i < sizeCount; i++)
            {
                GridColumn gc = gridView.Columns.ColumnByFieldName("s" + (i + 1).ToString());
                if (gc == null)
                {
                    gc = gridView.Columns.ColumnByFieldName("S" + (i + 1).ToString());
                }
                if (gc != null)
                {
                    if (i < sizeList.Length)
                    {
                        gc.Caption = sizeList[i];
                        gc.Visible = true;
                    }
                    else
                    {
                        gc.Caption = " ";
                        if (invisibleNoUserSize)
                            gc.Visible = false;
                    }
                }
            }
            // Widths are then refit, but only for grids under 1000 rows.
            BestFitAllColumns(gridView);
        }

        /// <summary>
        ///单据查询中的大排码表格 设置颜色的栏位为不可见,设置大小排码的自动调整不可见
        /// </summary>
        /// <param name="gvColor"></param>
        public static void BillBrowseDetailGridSetting(GridView gvColor)
        {
            // Hides the key columns and sets Chinese captions on the fixed columns.
            gvColor.Columns["ForeignKey"].Visible = false;
            gvColor.Columns["PrimaryKey"].Visible = false;
            gvColor.Columns["ColorID"].Caption = "颜色编号";
            gvColor.Columns["ColorName"].Caption = "颜色说明";
            gvColor.Columns["GoodsLong"].Caption = "内长";
            gvColor.Columns["Counts"].Caption = "小计数量";

            // Non-size columns are fitted to their content. Size columns get a width of 50 and a
            // footer sum, and a caption that is still a field name such as "s3" is cleared.
            foreach (GridColumn gc in gvColor.Columns)
            {
                if (!IsSizeColumn(gc.FieldName))
                {
                    gc.BestFit();
                }
                else
                {
                    gc.Width = 50;
                    gc.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
                    if (IsSizeColumn(gc.Caption))
                    {
                        gc.Caption = "";
                    }
                }
            }
            gvColor.Columns["Counts"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
        }


        #endregion

        #region 给DataTable固定列赋固定值
        /// <summary>
        /// Writes the same value into the given column of every row, deleted rows included.
        /// </summary>
        public static void DatatableAddFixedValue(DataTable dt, string colName, string value)
        {
            foreach (DataRow dr in dt.Rows)
            {
                dr[colName] = value;
            }
        }
        #endregion

        #region 查看与重打
        public static void BillPrintRePrintUpdate(DataSet ds, string ModuleID, string _BillNo)
        {
            // The count is read before this print is recorded, so a count of 1 or more means the
            // bill was printed before.
            int quant = DorvitecGeneric.GetBillPrintQuantity(ModuleID, _BillNo);  //判断是否重新打印

            if (quant >= 1)
            {
                if (ds != null && ds.Tables.Count > 0)
                {
                    // Adds a RePrint column to the first table and sets it on its first row. A
                    // second call on the same data set would fail on the duplicate column.
                    ds.Tables[0].Columns.Add("RePrint", typeof(bool));
                    if (GenericObject.IsHasRow(ds.Tables[0]))
                    {
                        ds.Tables[0].Rows[0]["RePrint"] = true;
                    }
                }
            }

            // Records this print on the server. The next call for the same bill will then see a
            // count of at least 1.
            DorvitecGeneric.BillPrint(ModuleID, _BillNo);    //加打印记录
        }
        #endregion

        #region GridView相关的公共方法

        /// <summary>
        /// 自动调整Grid各列的宽度默认只在数据小于1000行自动调整
        /// </summary>
        /// <param name="gv">gv</param>
        public static void BestFitAllColumns(GridView gv)
        {
            // Fitting is skipped from 1000 rows upward.
            if (gv.RowCount < 1000)
            {
                gv.BestFitColumns();
            }
        }

        #endregion

        #region 将datatable中值类型的值0转换为null值
        public static void GridViewZeroClearNull(DataTable dtDetail)
        {
            // Clears zero values in writable value-type columns, except DateTime columns, so zeros
            // show as blank cells. Expression columns are read-only and are left alone.
            foreach (DataColumn dc in dtDetail.Columns)
            {
                if (!(dc.DataType == typeof(DateTime)))
                {
                    if (dc.DataType.BaseType == typeof(System.ValueType) && !dc.ReadOnly)
                    {
                        foreach (DataRow dr in dtDetail.Rows)
                        {
                            if (GenericObject.ConvertToDecimal(dr[dc.ColumnName]) == 0)
                            {
                                dr[dc.ColumnName] = DBNull.Value;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 使用excel导出本GridView的数据

        public static void GridViewExportToExcel(GridView gridView)
        {
            // An empty grid exports nothing and opens no dialog.
            if (gridView.RowCount == 0)
            {
                return;
            }
            SaveFileDialog dig = new SaveFileDialog();
            dig.FileName = "CashInquire.xls";
            dig.DefaultExt = "xls";
            dig.Filter = "Excel files (*.xls)|*.xls|All files (*.*)|*.*";
            string fileName = "";
            if (dig.ShowDialog() == DialogResult.OK)
            {
                fileName = dig.FileName;
                // Exports only when the user confirms the dialog, and then reports success.
                gridView.ExportToXls(fileName);
                DevExpress.XtraEditors.XtraMessageBox.Show("导出成功", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion

        #region 复制Copy单据DataSource数据到参数对象中
        public static DataTable ConvertBillGoodsTableParamater(DataTable dtGoods)
        {
            // Returns null for a null table. Otherwise it returns a copy holding only the goods
            // number, with GoodsID renamed to Goods_No. This is the goods list the price agents
            // take.
            DataTable dtParamater = null;
            if (dtGoods != null)
            {
                dtParamater = dtGoods.Copy();
                // AcceptChanges on the copy drops the rows in Deleted state, so deleted goods are
                // not sent for pricing.
                dtParamater.AcceptChanges();
                // Walks backwards because columns are removed while looping.
                for (int i = dtParamater.Columns.Count - 1; i >= 0; i--)
                {
                    DataColumn dc = dtParamater.Columns[i];
                    if (dc.ColumnName.Equals("Goods_No", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    else if (dc.ColumnName.Equals("GoodsID", StringComparison.OrdinalIgnoreCase))
                    {
                        dtParamater.Columns["GoodsID"].ColumnName = "Goods_No";
                    }
                    else
                    {
                        dtParamater.Columns.Remove(dc);
                    }
                }
            }
            return dtParamater;
        }
        #endregion

        #region 通过单据数据调用通知价格函数
        /// <summary>
        /// 通过单据数据调用通知价格函数
        /// </summary>
        /// <param name="gv">单据的GridView</param>
        /// <param name="priceFieldName">通知单价字段名</param>
        public static void GetBatchRenoticePrice(DataTable dtGoodsDetail, DataTable dtGoods, string customerID, string priceFieldName, string priceType,
            bool forceRecal, bool byOption)
        {
            DataTable dtParamater = ConvertBillGoodsTableParamater(dtGoods);
            // Options "1" and "2" leave prices unchanged here. Any other value fills prices from
            // the customer's batch price.
            string wareHousePriceChoice = GlobalDorvitec.CacheManager.GetOption("GetWareOutLowestPrice");
            if (wareHousePriceChoice == "1" || wareHousePriceChoice == "2") // 设为“执行接货方最低批发价手工开单”和“执行接货方货品资料批发价手工开单”（反向单据退货、付款、出货、修货直接取发货方的批发价手工录入；丢失类单据（挖仓、盘盈盘亏、门店调拨入与出），直接进调出方批发价；）
            {
            }
            else
            {
                GetBatchBalancePriceByBatch(dtGoodsDetail, customerID, dtGoods, priceType, priceFieldName, forceRecal, "", byOption);
            }
        }

        /// <summary>
        /// 反向单据批发价取值方式
        /// </summary>
        /// <param name="dtGoodsDetail"></param>
        /// <param name="customerID"></param>
        /// <param name="dtGoods"></param>
        /// <param name="priceFieldName"></param>
        /// <param name="mode"></param>
        /// <param name="forceRecal"></param>
        public static void GetBatchWarehouseReturnPrice(DataTable dtGoodsDetail, DataTable dtGoods, string customerID, string priceFieldName, string mode, bool forceRecal, bool byOption)
        {
            // Fills return prices according to the GetWareOutLowestPrice option. Options "1" and
            // "2" take the lowest delivery price, for this customer or with no customer. Any other
            // value takes the batch price and a lower reference price.
            DataTable dtParamater = ConvertBillGoodsTableParamater(dtGoods);
            // 设为“执行发货方最低批发价手工开单”
            DataTable dtPrice = null;
            string wareHousePriceChoice = GlobalDorvitec.CacheManager.GetOption("GetWareOutLowestPrice");
            if (wareHousePriceChoice == "1")
            {
                dtPrice = Torvoza.Fgs.Agent.Generic.GetLowestDeliveryPrice(customerID, dtParamater, "");
            }
            else if (wareHousePriceChoice == "2") //设为“执行发货方货品资料批发价手工开单”
            {
                dtPrice = Torvoza.Fgs.Agent.Generic.GetLowestDeliveryPrice("", dtParamater, "");
            }
            else
            {
                // Fills the main price field from the customer's batch price.
                GetBatchBalancePriceByBatch(dtGoodsDetail, customerID, dtGoods, mode, priceFieldName, forceRecal, "", byOption);
                // LowerBalancePrice comes from the customer's default price customer when there is
                // one. Otherwise it copies the price just filled.
                string defaultLowerCustomerID = Torvoza.Fgs.Agent.Customer.GetDefaultPriceCustomer(customerID);
                if (!string.IsNullOrEmpty(defaultLowerCustomerID))
                {
                    GetBatchBalancePriceByBatch(dtGoodsDetail, defaultLowerCustomerID, dtGoods, mode, "LowerBalancePrice", forceRecal, "", byOption);
                }
                else 
                {
                    foreach (DataRow dr in dtGoodsDetail.Rows)
                    {
                        if (dr.RowState == DataRowState.Deleted)
                        {
                            continue;
                        }
                        dr["LowerBalancePrice"] = dr[priceFieldName];
                    }
                }
                // Returns here, so the lowest-price loop below runs only for options "1" and "2".
                return;                
            }

            if (dtPrice != null && dtPrice.Rows.Count > 0)
            {
                DataRow drPrice = null;
                foreach (DataRow dr in dtGoodsDetail.Rows)
                {
                    if (dr.RowState == DataRowState.Deleted)
                    {
                        continue;
                    }
                    // Only rows whose price is still 0 are filled, unless forceRecal is set.
                    if (!(GenericObject.ConvertToDecimal(dr[priceFieldName]) == 0 || forceRecal == true))
                    {
                        continue;
                    }
                    drPrice = GenericObject.GetDataRowByDataTableSelect(dtPrice, "Goods_No = '" + GenericObject.ConvertToString(dr["GoodsID"]) + "'");
                    if (drPrice == null)
                    {
                        // A goods number missing from the price table gets 0.
                        dr[priceFieldName] = 0;
                    }
                    else
                    {
                        dr[priceFieldName] = drPrice["UnitPrice"];
                    }
                    if (byOption)
                    {
                        // With byOption, the price is rounded by GetPriceByOptions, e.g. option
                        // "1" turns 12.34 into 13.
                        dr[priceFieldName] = GetPriceByOptions(GenericObject.ConvertToDecimal(dr[priceFieldName]));
                    }
                    // LowerBalancePrice mirrors the final price.
                    dr["LowerBalancePrice"] = dr[priceFieldName];
                }
            }
        }

        /// <summary>
        /// 通过单据数据调用通知价格函数--零售价
        /// </summary>
        /// <param name="gv"></param>
        /// <param name="_priceFieldName"></param>
        public static void GetBatchRetailPrice(DataTable dtGoodsDetail, DataTable dtGoods, string customerID,
            string priceFieldName, string getPriceField, bool forceRecal)
        {
            // Requests only the goods number and the requested price column.
            DataTable dtParamater = ConvertBillGoodsTableParamater(dtGoods);
            DataTable dtPrice = Torvoza.Fgs.Agent.Price.GetPriceByRetail("", dtParamater, customerID, null, "Goods_No," + getPriceField);

            if (dtPrice != null && dtPrice.Rows.Count > 0)
            {
                DataRow drPrice = null;
                foreach (DataRow dr in dtGoodsDetail.Rows)
                {
                    if (dr.RowState == DataRowState.Deleted)
                    {
                        continue;
                    }
                    // A price already set is kept unless forceRecal is true.
                    if (!(GenericObject.ConvertToDecimal(dr[priceFieldName]) == 0 || forceRecal == true))
                    {
                        continue;
                    }
                    drPrice = GenericObject.GetDataRowByDataTableSelect(dtPrice, "Goods_No = '" + GenericObject.ConvertToString(dr["GoodsID"]) + "'");
                    if (drPrice == null)
                    {
                        dr[priceFieldName] = 0;
                    }
                    else
                    {
                        // The value is copied from the column named by getPriceField, e.g.
                        // UnitPrice.
                        dr[priceFieldName] = drPrice[getPriceField];
                    }
                }
            }
        }
        #endregion

        #region 以货号从货号资料中取得货号零售价
        /// <summary>
        /// 以货号从货号资料中取得货号相关字段
        /// </summary>
        /// <param name="gv"></param>
        /// <param name="priceFieldName"></param>
        /// <param name="goodsPrice"></param>
        public static void GetBatchGoodsPrice(DataTable dtGoodsDetail, DataTable dtGoods, string priceFieldName, string goodsPriceField, bool forceRecal, string amountField, bool byOption)
        {
            // Reads the chosen price field of each goods item from the goods data.
            DataTable dtParamater = ConvertBillGoodsTableParamater(dtGoods);
            DataTable dtPrice = Torvoza.Fgs.Agent.Goods.Select("", dtParamater, "Goods_No," + goodsPriceField);

            if (dtPrice != null && dtPrice.Rows.Count > 0)
            {
                DataRow drPrice = null;
                foreach (DataRow dr in dtGoodsDetail.Rows)
                {
                    if (dr.RowState == DataRowState.Deleted)
                    {
                        continue;
                    }
                    // Already-set prices are kept unless forceRecal is true.
                    if (!(GenericObject.ConvertToDecimal(dr[priceFieldName]) == 0 || forceRecal == true))
                    {
                        continue;
                    }
                    drPrice = GenericObject.GetDataRowByDataTableSelect(dtPrice, "Goods_No = '" + GenericObject.ConvertToString(dr["GoodsID"]) + "'");
                    if (drPrice == null)
                    {
                        dr[priceFieldName] = 0;
                    }
                    else
                    {
                        dr[priceFieldName] = GenericObject.ConvertToDecimal(drPrice[goodsPriceField]);
                    }
                    if (byOption)
                    {
                        dr[priceFieldName] = GetPriceByOptions(GenericObject.ConvertToDecimal(dr[priceFieldName]));
                    }
                    if (!string.IsNullOrEmpty(amountField))
                    {
                        // With amountField set, the amount is price times Counts: 45.5 × 3 gives
                        // 136.5.
                        dr[amountField] = GenericObject.ConvertToDecimal(dr[priceFieldName]) * GenericObject.ConvertToInt(dr["Counts"]);
                    }
                }
            }
        }

        public static void GetBatchPurchasePrice(DataTable dtGoodsDetail, DataTable dtGoods, string priceFieldName, bool forceRecal)
        {
            DataTable dtParamater = ConvertBillGoodsTableParamater(dtGoods);
            // The GetPurchasePriceType option decides the source. "1" and "2" use plan prices and
            // "4" uses goods data. Any other value gives no price table and leaves the rows
            // unchanged.
            string choice = GlobalDorvitec.CacheManager.GetOption("GetPurchasePriceType").Trim();
            DataTable dtPrice = null;
            switch (choice)
            {
                case "1":
                case "2":
                    dtPrice = Torvoza.Fgs.Agent.Plan.Select("", dtParamater);
                    break;
                case "4":
                    dtPrice = Torvoza.Fgs.Agent.Goods.Select("", dtParamater, "Goods_No,WholeSalePrice");
                    break;
            }

            if (dtPrice != null && dtPrice.Rows.Count > 0)
            {
                DataRow drPrice = null;
                foreach (DataRow dr in dtGoodsDetail.Rows)
                {
                    if (dr.RowState == DataRowState.Deleted)
                    {
                        continue;
                    }
                    if (!(GenericObject.ConvertToDecimal(dr[priceFieldName]) == 0 || forceRecal == true))
                    {
                        continue;
                    }
                    drPrice = GenericObject.GetDataRowByDataTableSelect(dtPrice, "Goods_No = '" + GenericObject.ConvertToString(dr["GoodsID"]) + "'");
                    if (drPrice == null)
                    {
                        dr[priceFieldName] = 0;
                    }
                    else
                    {
                        switch (choice)
                        {
                            case "1":
                                dr[priceFieldName] = drPrice["MachiningPrice"];
                                break;
                            case "2":
                                // Option "2" adds material to machining price: 30 + 20 gives 50.
                                dr[priceFieldName] = GenericObject.ConvertToDecimal(drPrice["MachiningPrice"])
                                                        + GenericObject.ConvertToDecimal(drPrice["MaterialPrice"]);
                                break;
                            case "4":
                                dr[priceFieldName] = drPrice["WholeSalePrice"];
                                break;
                        }
                    }
                }
            }
        }

        public static DataTable GetBatchPriceTableLower(DataTable dtGoods, string customerID)
        {
            // Returns null when the customer has no default price customer. Otherwise it returns
            // that customer's batch prices for the given goods.
            DataTable dtPrice = null;
            string defaultLowerCustomerID = Torvoza.Fgs.Agent.Customer.GetDefaultPriceCustomer(customerID);
            if (!string.IsNullOrEmpty(defaultLowerCustomerID))
            {
                DataTable dtParamater = ConvertBillGoodsTableParamater(dtGoods);
                dtPrice = Torvoza.Fgs.Agent.Generic.GetPriceByBatch(defaultLowerCustomerID, "", dtParamater);
            }
            return dtPrice;
        }

        private static bool IsReferenceBillExistGoods(string goodsNo, DataTable dtReferenceBill)
        {
            // True when the reference table holds a row for the goods number.
            DataRow dr = GenericObject.GetDataRowByDataTableSelect(dtReferenceBill, "Goods_No = '" + goodsNo + "'");
            if (dr == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Fills the price field from the customer's batch prices. The price type chooses the
        /// column: QiPrice, BuPrice, PuPrice or MaiPrice.
        /// </summary>
        public static void GetBatchBalancePriceByBatch(DataTable dtGoodsDetail, string customerID, DataTable dtGoods, string priceType, string priceFieldName,
            bool forceRecal, string amountFiled, bool byOption)
        {
            DataTable dtParamater = ConvertBillGoodsTableParamater(dtGoods);
            DataTable dtPrice = Torvoza.Fgs.Agent.Generic.GetPriceByBatch(customerID, "", dtParamater);

            if (dtPrice != null && dtPrice.Rows.Count > 0)
            {
                DataRow drPrice = null;
                foreach (DataRow dr in dtGoodsDetail.Rows)
                {
                    if (dr.RowState == DataRowState.Deleted)
                    {
                        continue;
                    }
                    // Only zero prices are filled unless forceRecal is set, so manual prices
                    // survive a normal refresh.
                    if (!(GenericObject.ConvertToDecimal(dr[priceFieldName]) == 0 || forceRecal == true))
                    {
                        continue;
                    }
                    drPrice = GenericObject.GetDataRowByDataTableSelect(dtPrice, "Goods_No = '" + GenericObject.ConvertToString(dr["GoodsID"]) + "'");
                    if (drPrice == null)
                    {
                        dr[priceFieldName] = 0;
                    }
                    else
                    {
                        // An unknown price type leaves the field as it was before the rounding
                        // below.
                        if (priceType.Trim() == "期货")
                        {
                            dr[priceFieldName] = drPrice["QiPrice"];
                        }
                        else if (priceType.Trim() == "补货")
                        {
                            dr[priceFieldName] = drPrice["BuPrice"];
                        }
                        else if (priceType.Trim() == "铺货")
                        {
                            dr[priceFieldName] = drPrice["PuPrice"];
                        }
                        else if (priceType.Trim() == "买断")
                        {
                             dr[priceFieldName] = drPrice["MaiPrice"];
                        }

                        if (byOption)
                        {
                            dr[priceFieldName] = GetPriceByOptions(GenericObject.ConvertToDecimal(dr[priceFieldName]));
                        }
                        if (!string.IsNullOrEmpty(amountFiled))
                        {
                            // The amount is computed only for rows with a price row: Counts 3 ×
                            // 45.5 gives 136.5.
                            dr[amountFiled] = GenericObject.ConvertToInt(dr["Counts"]) * GenericObject.ConvertToDecimal(dr[priceFieldName]);
                        }
                    }
                }
            }
        }

        public static decimal GetBalancePriceFromBatchTable(DataTable dtBatchTable, string goodsNo, string priceType)
        {
            // A goods number missing from the table gives 0. Otherwise the price column follows
            // the type, as in GetBatchBalancePriceByBatch.
            object obj = null;
            DataRow drPrice = GenericObject.GetDataRowByDataTableSelect(dtBatchTable, "Goods_No = '" + goodsNo + "'");
            if (drPrice == null)
            {
                obj = 0;
            }
            else
            {
                if (priceType.Trim() == "期货")
                {
                    obj = drPrice["QiPrice"];
                }
                else if (priceType.Trim() == "补货")
                {
                    obj = drPrice["BuPrice"];
                }
                else if (priceType.Trim() == "铺货")
                {
                    obj = drPrice["PuPrice"];
                }
                else if (priceType.Trim() == "买断")
                {
                    obj = drPrice["MaiPrice"];
                }
            }
            return GenericObject.ConvertToDecimal(obj);
        }

        public static decimal GetDpPriceByBatch(string goodsNo, string customerID, DataTable dtGoods)
        {
            // With no customer, returns 0 without a call. With no goods table, returns the single
            // goods item's cost price. With a goods table, writes UnitPrice on each live row and
            // returns 0.
            decimal price = 0;

            DataTable dtParamater = null;

            if (string.IsNullOrEmpty(customerID))
            {
                return price;
            }

            if (dtGoods != null)
            {
                // The copy keeps only the GoodsID column, renamed to Goods_No. dtGoods must
                // therefore have a GoodsID column.
                dtParamater = dtGoods.Copy();
                dtParamater.AcceptChanges();

                for (int i = dtParamater.Columns.Count - 1; i >= 0; i--)
                {
                    DataColumn dc = dtParamater.Columns[i];
                    if (!dc.ColumnName.Equals("GoodsID", StringComparison.OrdinalIgnoreCase))
                    {
                        dtParamater.Columns.Remove(dc);
                    }
                }
                dtParamater.Columns["GoodsID"].ColumnName = "Goods_No";
            }

            DataTable dtGoodsPrice = Torvoza.Fgs.Agent.Generic.GetGoodsDpPrice(customerID, goodsNo, dtParamater);
            if (dtGoodsPrice != null && dtGoodsPrice.Rows.Count > 0)
            {
                if (dtGoods == null)
                {
                    price = GenericObject.ConvertToDecimal(dtGoodsPrice.Rows[0]["DpPriceByBatch"]);
                }
                else
                {
                    DataRow drNew = null;
                    foreach (DataRow drDetail in dtGoods.Rows)
                    {
                        if (drDetail.RowState == DataRowState.Deleted)
                        {
                            continue;
                        }

                        drNew = GenericObject.GetDataRowByDataTableSelect(dtGoodsPrice, "Goods_No = '" + GenericObject.ConvertToString(drDetail["GoodsID"]) + "'");
                        if (drNew == null)
                        {
                            // Goods missing from the price result get a UnitPrice of 0.
                            drDetail["UnitPrice"] = 0;
                        }
                        else
                        {
                            drDetail["UnitPrice"] = drNew["DpPriceByBatch"];
                        }
                    }
                }
            }
            return price;
        }

        public static void RecalBillDiscount(DataTable dtGoods, string balancePriceField, int discountDecimal)
        {
            // Sets Discount to the chosen price over UnitPrice, rounded to discountDecimal places:
            // 70 over 100 at 2 places gives 0.70. A zero UnitPrice gives 0.
            foreach (DataRow drGoods in dtGoods.Rows)
            {
                if (drGoods.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                if (GenericObject.ConvertToDecimal(drGoods["UnitPrice"]) == 0)
                {
                    drGoods["Discount"] = 0;
                    continue;
                }
                drGoods["Discount"] = ForamtDecimal(GenericObject.ConvertToDecimal(drGoods[balancePriceField]) / GenericObject.ConvertToDecimal(drGoods["UnitPrice"]), discountDecimal);
            }
        }

        public static decimal GetDpPriceByBatchFromBatchTable(DataTable dtBatchTable, string goodsNo)
        {
            // Reads DpPriceByBatch for one goods number from a prefetched table. A missing row
            // gives 0.
            object obj = null;
            DataRow drPrice = GenericObject.GetDataRowByDataTableSelect(dtBatchTable, "Goods_No = '" + goodsNo + "'");
            if (drPrice == null)
            {
                obj = 0;
            }
            else
            {
                obj = drPrice["DpPriceByBatch"];
            }
            return GenericObject.ConvertToDecimal(obj);
        }
        #endregion

        #region 其他
        /// <summary>
        /// 显示子程序并将之置于焦点
        /// </summary>
        /// <param name="fee"></param>
        /// <param name="form"></param>
        public static void OpenWin(MainConsole mainConsole, AreaWorkBase fee, Form form)
        {
            // Order: open the work area, clear its tools, attach the console to the parent form,
            // show it, and only then give focus to the work area's active control.
            mainConsole.OpenWork(fee);
            fee.ClearWorkToolsEx();
            mainConsole.MdiParent = form;
            mainConsole.Show();
            mainConsole.ActiveControl = fee.ActiveCtrl();
        }
        #endregion

        #region 手工导入货号
        /// <summary>
        /// 选择文件导入货号(文件货号在第一列，第一行是表头)
        /// </summary>
        /// <param name="dt"></param>
        public static DataTable GetGoodsFromFile()
        {
            // Always returns the table, which is empty when the dialog is cancelled or the file
            // type is not supported. Only the goods-number column is filled.
            DataTable dt = new DataTable("Goods");
            dt.Columns.Add("货号", typeof(string));
            dt.Columns.Add("品名", typeof(string));
            DevExpress.Utils.WaitDialogForm dig = null;

            OpenFileDialog opg = new OpenFileDialog();
            try
            {
                opg.DefaultExt = "xls";
                opg.Filter = "Excel Files(*.xls)|*.xls|Text files (*.txt)|*.txt|All files (*.*)|*.*";
                if (opg.ShowDialog() == DialogResult.OK)
                {
                    dig = new DevExpress.Utils.WaitDialogForm();
                    dig.Caption = "正在导入数据";
                    FileInfo fi = new FileInfo(opg.FileName);
                    // .xlsx is accepted as well, although the dialog filter lists only .xls.
                    if (fi.Extension.Equals(".xls", StringComparison.OrdinalIgnoreCase) || fi.Extension.Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
                    {
                        GetGoodsFromExcelFile(dt, opg.FileName);
                    }
                    else if (fi.Extension.Equals(".txt", StringComparison.OrdinalIgnoreCase))
                    {
                        GetGoodsFromTxtFile(dt, opg.FileName);
                    }
                    else
                    {
                        ShowMessage("不支持该类型文件", "");
                    }
                }
            }
            finally
            {
                // The wait dialog is closed even when the import throws.
                if (dig != null)
                {
                    dig.Caption = "完成";
                    dig.Close();
                }
            }
            return dt;
        }

        private static void GetGoodsFromExcelFile(DataTable dt, string fileName)
        {
            // Reads goods numbers from column 1 of the first sheet, starting at row 2 below the
            // header. Each number that does not exist gets a marker in column 2.
            Excel.Application objExcel = null;
            Excel.Workbook rBook = null;
            try
            {
                objExcel = new Excel.Application();
                // Workbooks.Add opens a new workbook based on the file. SaveCopyAs below then
                // writes the marked copy back over the original path.
                rBook = objExcel.Workbooks.Add(fileName);
                int rowsCount = 0;
                Excel.Worksheet rSheet1 = (Excel.Worksheet)rBook.Worksheets[1];
                rowsCount = rSheet1.UsedRange.Rows.Count;
                DataRow dr = null;
                for (int i = 2; i <= rowsCount; i++)
                {
                    dr = dt.NewRow();
                    Excel.Range celOperate = (Excel.Range)rSheet1.Cells[i, 1];
                    // Empty cells are skipped, and only goods known for the current user are
                    // added.
                    string goodsID = GenericObject.ConvertToString(celOperate.Value2);
                    if (string.IsNullOrEmpty(goodsID))
                        continue;
                    else if (!Torvoza.Fgs.Agent.Goods.IsExistByCustBrand("", GlobalDorvitec.StaticUserID, goodsID))
                    {
                        ((Excel.Range)rSheet1.Cells[i, 2]).Value2 = "货号不存在";
                        ((Excel.Range)rSheet1.Cells[i, 2]).Font.Color = System.Drawing.Color.Blue.ToArgb();
                    }
                    else
                    {
                        ((Excel.Range)rSheet1.Cells[i, 2]).Value2 = "";
                        dr["货号"] = goodsID;
                        dt.Rows.Add(dr);
                    }
                }
                // Alerts are turned off so that overwriting the file does not prompt.
                objExcel.DisplayAlerts = false;
                rBook.SaveCopyAs(fileName);
            }
            finally
            {
                // The workbook is closed without saving and Excel is quit, even on failure.
                if (rBook != null)
                    rBook.Close(false, "", false);
                if (objExcel != null)
                    objExcel.Quit();
            }
        }

        private static void GetGoodsFromTxtFile(DataTable dt, string fileName)
        {
            // The first line is a header and must not be empty. Every later nonblank line is taken
            // as one goods number, read with the system default encoding.
            StreamReader sr = null;
            string goodsNo = "";
            try
            {
                sr = new StreamReader(fileName, Encoding.Default);
                goodsNo = sr.ReadLine();//读取第一行表头
                if (string.IsNullOrEmpty(goodsNo))
                {
                    ShowMessage("文件不符合要求", "");
                    return;
                }
                DataRow dr = null;
                while ((goodsNo = sr.ReadLine()) != null)
                {
                    // Blank lines are skipped.
                    if (string.IsNullOrEmpty(goodsNo))
                        continue;
                    dr = dt.NewRow();
                    dt.Rows.Add(dr);
                    dr["货号"] = goodsNo;
                }
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// 初始化下拉框的数据
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="dictTypes"></param>
        public static void InitCombobox(ComboBoxEditDorvitec comboBox, Dorvitec.Generic.WsDorvitecGeneric.DictType dict)
        {
            // A combo box marked for one-time initialisation and already initialised is left
            // untouched.
            if (comboBox.IsInited && comboBox.OnlyInitOneTime) return;
            DataSet ds = DorvitecGeneric.GetDictList(dict);
            if (ds != null)
                InitCombobox(comboBox, ds.Tables[0], "");
            comboBox.IsInited = true;
        }

        public static void InitCombobox(DevExpress.XtraEditors.ComboBoxEdit comboBox, DataTable dt, string filename)
        {
            // Items are always cleared, even when the table is null.
            comboBox.Properties.Items.Clear();
            if (dt == null) return;
            string var = "";
            string file = filename.Trim();
            bool usefile = file.Length > 0;
            foreach (DataRow dr in dt.Rows)
            {
                // Uses the named column when one is given, otherwise the first column.
                var = usefile ? GenericObject.ConvertToString(dr[file]) : GenericObject.ConvertToString(dr[0]);
                comboBox.Properties.Items.Add(var);
            }
        }

        /// <summary>
        /// Replaces the local size rows with server rows: Color becomes ColorName, Long becomes
        /// GoodsLong, AutoId becomes PrimaryKey, and the named column becomes ForeignKey. Counts is
        /// the sum of the sizes.
        /// </summary>
        public static void BillFillDetail(DataTable dtLocalDetail, DataTable dtServerDetail, int sizeCount, string detailIDFieldName)
        {
            dtLocalDetail.Rows.Clear();
            DataRow dr;
            int totalNumber;
            foreach (DataRow drServer in dtServerDetail.Rows)
            {
                dr = dtLocalDetail.NewRow();
                dr["ColorID"] = drServer["ColorID"];
                dr["ColorName"] = drServer["Color"];
                dr["GoodsLong"] = drServer["Long"];
                totalNumber = 0;
                for (int i = 1; i <= sizeCount; i++)
                {
                    dr["s" + i.ToString()] = drServer["s" + i.ToString()];
                    totalNumber += GenericObject.ConvertToInt(drServer["s" + i.ToString()]);
                }
                dr["Counts"] = totalNumber;
                dr["PrimaryKey"] = drServer["AutoId"];
                dr["ForeignKey"] = drServer[detailIDFieldName];
                dtLocalDetail.Rows.Add(dr);
            }
        }

        /// <summary>
        /// Appends the local live size rows to the server table without clearing it first. Empty
        /// size cells become 0.
        /// </summary>
        public static void BillSetDetail(DataTable dtLocalDetail, DataTable dtServerDetail, int sizeCount, string detailIDFieldName)
        {
            DataRow dr = null;
            foreach (DataRow drDetail in dtLocalDetail.Rows)
            {
                if (drDetail.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                dr = dtServerDetail.NewRow();
                dtServerDetail.Rows.Add(dr);

                dr["AutoID"] = drDetail["PrimaryKey"];
                dr[detailIDFieldName] = drDetail["ForeignKey"];
                dr["ColorID"] = drDetail["ColorID"];
                dr["Long"] = drDetail["GoodsLong"];
                for (int i = 1; i <= sizeCount; i++)
                {
                    if (drDetail["s" + i.ToString()] == DBNull.Value)
                        dr["s" + i.ToString()] = 0;
                    else
                        dr["s" + i.ToString()] = drDetail["s" + i.ToString()];
                }
            }
        }

        #region  查询供应商资料

        public static DataTable GetSupplierList(string userNo)
        {
            // Requests suppliers for the user whose Shutout value is "0".
            DataSet filterDS = Utility.GetFilterDataSet();
            AddFilter("__Userno", userNo, filterDS.Tables[0]);
            AddFilter("Shutout", "0", filterDS.Tables[0]);
            DataTable dt = Torvoza.Fgs.Agent.Supply.Find(filterDS);
            return dt;
        }
        #endregion

        /// <summary>
        /// Copies all values from drTarget into drSource, by column position.
        /// </summary>
        public static void CopyDataRow(DataRow drSource, DataRow drTarget)
        {
            drSource.ItemArray = drTarget.ItemArray;
        }

        /// <summary>
        ///单据查询中的大排码表格 设置颜色的栏位为不可见,设置大小排码的自动调整不可见
        /// </summary>
        /// <param name="gvColor"></param>
        public static void BillBrowseDetailGridSetting(GridView gvColor, string goodsDetailIDField)
        {
            // Same as the other BillBrowseDetailGridSetting, but for server-named columns: the key
            // field and AutoID are hidden, and Color, Long and Quantity get the captions.
            gvColor.Columns[goodsDetailIDField].Visible = false;
            gvColor.Columns["AutoID"].Visible = false;
            gvColor.Columns["ColorID"].Caption = "颜色编号";
            gvColor.Columns["Color"].Caption = "颜色说明";
            gvColor.Columns["Long"].Caption = "内长";
            gvColor.Columns["Quantity"].Caption = "小计数量";

            foreach (GridColumn gc in gvColor.Columns)
            {
                if (!IsSizeColumn(gc.FieldName))
                {
                    gc.BestFit();
                }
                else
                {
                    gc.Width = 50;
                    gc.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
                    if (IsSizeColumn(gc.Caption))
                    {
                        gc.Caption = "";
                    }
                }
            }
            gvColor.Columns["Quantity"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
        }

        /// <summary>
        /// Same as ExistGoodsID, but searches the Goods_No column.
        /// </summary>
        public static bool ExistGoodsID2(DataTable dtDetail, string goodsID, ref int existIndex)
        {
            goodsID = GenericObject.ConvertSBCCaseToDBCCase(goodsID);
            int index = DorvitecGeneric.LocateRowByMultipleValues(dtDetail, new string[] { "Goods_No" }, new object[] { goodsID });
            existIndex = index + 1;
            return index >= 0;
        }

        /// <summary>
        /// Same as the DataSet overload, but it links goods and size rows through the caller's id
        /// field and reads Goods_No.
        /// </summary>
        public static bool BillCheckEmptyRows(DataTable dtGoodsDetail, DataTable dtSizeDetail, int sizeCount, string goodsDetailIDField)
        {
            DataRow drGoods = null;
            DataRow drDetail = null;
            DataRow[] drSize = null;//第一是判断是否存在相应的行

            bool notAllZero = false;
            int index = dtSizeDetail.Rows.Count;
            //删除所有为0的行;
            while (index > 0)
            {
                notAllZero = false;
                drDetail = dtSizeDetail.Rows[index - 1];
                if (drDetail.RowState == DataRowState.Deleted)
                {
                    index--;
                    continue;
                }
                drGoods = GenericObject.GetDataRowByDataTableSelect(dtGoodsDetail, goodsDetailIDField + " = '" + GenericObject.ConvertToString(drDetail[goodsDetailIDField]) + "'");

                if (drGoods != null && GenericObject.ConvertToString(drGoods["Goods_No"]) == "")
                {
                    drDetail.Delete();//没有货号就已经认为这行数据以经删除
                }
                else
                {
                    for (int i = 1; i <= sizeCount; i++)
                    {
                        if (GenericObject.ConvertToInt(drDetail["S" + i.ToString()]) != 0)
                        {
                            notAllZero = true;
                            break;
                        }
                    }
                    if (!notAllZero)
                    {
                        drDetail.Delete();
                    }
                }
                index--;
            }

            index = dtGoodsDetail.Rows.Count;
            //删除所有不存在对应数量行的货号
            while (index > 0)
            {
                drGoods = dtGoodsDetail.Rows[index - 1];
                if (drGoods.RowState == DataRowState.Deleted)
                {
                    index--;
                    continue;
                }
                drSize = dtSizeDetail.Select(goodsDetailIDField + " = '" + GenericObject.ConvertToString(drGoods[goodsDetailIDField]) + "'");
                if (drSize.Length == 0)
                {
                    drGoods.Delete();
                }
                index--;
            }
            //判断是否全部删除
            DataTable changedTable = dtGoodsDetail.GetChanges(DataRowState.Deleted);
            if (changedTable != null)
            {
                return dtGoodsDetail.Rows.Count - changedTable.Rows.Count <= 0;
            }
            else
            {
                return dtGoodsDetail.Rows.Count <= 0;
            }
        }

        /// <summary>
        /// Same as GetDpPriceByBatch, but keeps the Goods_No column and writes into the field named
        /// by the caller.
        /// </summary>
        public static decimal GetDpPriceByBatchNew(string goodsNo, string customerID, DataTable dtGoods, string dpPriceFieldName)
        {
            decimal price = 0;
            DataTable dtParamater = null;
            if (string.IsNullOrEmpty(customerID))
            {
                return price;
            }
            if (dtGoods != null)
            {
                dtParamater = dtGoods.Copy();
                dtParamater.AcceptChanges();
                for (int i = dtParamater.Columns.Count - 1; i >= 0; i--)
                {
                    DataColumn dc = dtParamater.Columns[i];
                    if (!dc.ColumnName.Equals("Goods_No", StringComparison.OrdinalIgnoreCase))
                    {
                        dtParamater.Columns.Remove(dc);
                    }
                }
            }
            DataTable dtGoodsPrice = Torvoza.Fgs.Agent.Generic.GetGoodsDpPrice(customerID, goodsNo, dtParamater);
            if (dtGoodsPrice != null && dtGoodsPrice.Rows.Count > 0)
            {
                if (dtGoods == null)
                {
                    price = GenericObject.ConvertToDecimal(dtGoodsPrice.Rows[0]["DpPriceByBatch"]);
                }
                else
                {
                    DataRow drNew = null;
                    foreach (DataRow drDetail in dtGoods.Rows)
                    {
                        if (drDetail.RowState == DataRowState.Deleted)
                        {
                            continue;
                        }
                        drNew = GenericObject.GetDataRowByDataTableSelect(dtGoodsPrice, "Goods_No = '" + GenericObject.ConvertToString(drDetail["Goods_No"]) + "'");
                        if (drNew == null)
                        {
                            drDetail[dpPriceFieldName] = 0;
                        }
                        else
                        {
                            drDetail[dpPriceFieldName] = drNew["DpPriceByBatch"];
                        }
                    }
                }
            }
            return price;
        }
        /// <summary>
        /// 取得去除税额后的价格
        /// </summary>
        /// <param name="price"></param>
        /// <param name="taxRate"></param>
        /// <returns></returns>
        public static decimal GetNotTaxPrice(decimal price, decimal taxRate)
        {
            // The tax rate is a fraction: 113 with 0.13 gives 100.
            return price / (1 + taxRate);
        }

        /// <summary>
        /// True when the EnabledSPromoEx option is "1".
        /// </summary>
        public static bool IsNewPromotionMode()
        {
            return DorvitecGeneric.GetOptions("EnabledSPromoEx").Trim() == "1";
        }

        #region 反射动态调用MEM注挂程序
        /// <summary>
        /// Returns null when the add-on library is missing, its type cannot be created, or the
        /// created object does not implement ICheckOrder.
        /// </summary>
        public static ICheckOrder GetICheckOrder()
        {
            ICheckOrder iCheckOrder = null;
            string remindModuleDir = Application.StartupPath + "\\Enhancement\\CheckOrderMEM.dll";
            if (File.Exists(remindModuleDir))
            {
                Assembly asem = Assembly.LoadFile(remindModuleDir);
                if (asem != null)
                {
                    object instance = asem.CreateInstance("Enhancement.CheckOrderMEM", false, System.Reflection.BindingFlags.ExactBinding
                           , null, null, null, null);
                    if (instance != null)
                    {
                        iCheckOrder = instance as ICheckOrder;
                    }
                }
            }
            return iCheckOrder;
        }
        #endregion

        /// <summary>
        /// Finds the item whose part before the separator, or whose whole text, equals the value,
        /// ignoring letter case. With no break, the last match wins, and -1 means none.
        /// </summary>
        public static int GetComboboxListIndex(DevExpress.XtraEditors.ComboBoxEdit cbo, string value, string separator)
        {
            string[] strArray;
            string strButton;
            int retVal = -1;
            for (int i = 0; i < cbo.Properties.Items.Count; i++)
            {
                strButton = cbo.Properties.Items[i].ToString();
                strArray = strButton.Split(new string[] { separator }, StringSplitOptions.None);
                if (strArray[0].Trim().Equals(value, StringComparison.OrdinalIgnoreCase)
                    || strButton.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    retVal = i;
                }
            }
            return retVal;
        }
        /// <summary>
        /// 按照服务器上的选项将会员卡格式化
        /// </summary>
        /// <param name="vip"></param>
        /// <returns></returns>
        public static string FormatVip(string vip)
        {
            // Masks characters from the start option (1-based) for the length option. Start 3 and
            // length 4 turn "6200123456" into "62****3456". A length of 0 masks nothing.
            char[] charA = vip.ToCharArray();
            int startIndex = GenericObject.ConvertToInt(DorvitecGeneric.GetOptions("VipHideIndexStar")) - 1;              //起始位置
            int endIndex = startIndex + GenericObject.ConvertToInt(DorvitecGeneric.GetOptions("VipHideIndexLength")) - 1;  //结束位置
            char format = '*';
            for (int i = 0; i < charA.Length; i++)
            {
                if (i >= startIndex && i <= endIndex)
                    charA[i] = format;
            }
            string newCard = new string(charA);
            return newCard;
        }

        /// <summary>
        /// 检查服务器上的DLInOutShowPriceMode选项是否开启
        /// </summary>
        /// <returns></returns>
        public static bool IsDLInOutShowPriceMode()
        {
            // True when the server option is "1" after trimming.
            if (DorvitecGeneric.GetOptions("DLInOutShowPriceMode").Trim() == "1")
            {               
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 使用比较广泛的检查是否可以对单据日期进行编辑
        /// </summary>
        /// <param name="gr"></param>
        /// <returns></returns>
        public static bool IsCanEditBillDate(string moduleID, GlobalDorvitec gr)
        {
            // Same rule as the other IsCanEditBillDate overload, but reads the right from the
            // given global object.
            bool returnValue = false;

            bool dateExists = DorvitecGeneric.IsExistsModule(moduleID);
            bool allowEditBillBuildDateRoles = gr.RightListObject.IsHaveModuleRight("AllowEditBillBuildDate");

            if (!dateExists)
            {
                returnValue = true;
            }
            else
            {
                if (allowEditBillBuildDateRoles)
                {
                    returnValue = true;
                }
                else
                {
                    returnValue = false;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 检测当前单据明细是否有负数
        /// </summary>
        /// <param name="dsBill">单据返回的DetailColorSize</param>
        /// <param name="sizeCount">尺码数量</param>
        /// <returns>当不符合条件时返回false</returns>
        public static bool BillCheckNegativeQty(DataTable dtDetail, int sizeCount)
        {
            // False at the first negative size quantity in a live row, otherwise true.
            foreach (DataRow dr in dtDetail.Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                for (int i = 1; i <= sizeCount; i++)
                {
                    if (GenericObject.ConvertToInt(dr["S" + i.ToString()]) < 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The option is compared without trimming, so " 1" reads as false.
        /// </summary>
        public static bool IsPosOnlyGetDataFromLocal()
        {
            return DorvitecGeneric.GetOptions("PosOnlyGetLocalData") == "1";
        }

        /// <summary>
        /// 修复Excel2007无法在Excel框体中打开的问题
        /// </summary>
        public static void RepairOpenExcel()
        {
            // A pointer size of 8 means a 64-bit process, which uses the wow6432node key paths.
            bool is64Bit = (IntPtr.Size == 8);
            //注册表路径
            string registryPath2007 = @"Software\Microsoft\Office\12.0\Excel\Security";
            if(is64Bit) registryPath2007 = @"Software\wow6432node\Microsoft\Office\12.0\Excel\Security";
            RegistryKey rKey = null;
            rKey = Registry.CurrentUser.OpenSubKey(registryPath2007, true);
            // Only when the key exists and its ExtensionHardening value is not already 0 is a
            // subkey of that name created and the value set to 0. A missing key leaves the
            // registry unchanged.
            if (rKey != null && rKey.GetValue("ExtensionHardening", "").ToString().Trim() != "0")
            {
                rKey.CreateSubKey(@"ExtensionHardening").Close();
                rKey.SetValue("ExtensionHardening", 0);
                GenericObject.WriteTextLog("2007 0");
            }
            if (rKey != null)
                rKey.Close();

            string registryPath2010 = @"Software\Microsoft\Office\14.0\Excel\Security";
            if (is64Bit) registryPath2010 = @"Software\wow6432node\Microsoft\Office\14.0\Excel\Security";
            rKey = Registry.CurrentUser.OpenSubKey(registryPath2010, true);
            if (rKey != null && rKey.GetValue("ExtensionHardening", "").ToString().Trim() != "0")
            {
                rKey.CreateSubKey(@"ExtensionHardening").Close();
                rKey.SetValue("ExtensionHardening", 0);
            }
            if (rKey != null)
                rKey.Close();
        }

        /// <summary>
        /// Compares the ID part that GenericObject.SplitID gives for each item with the trimmed
        /// value, ignoring letter case. The last match wins, and -1 means none.
        /// </summary>
        public static int GetComboboxListIndex(RepositoryItemComboBox cbo, string value, string separator)
        {
            string strButton, strID;
            int retVal = -1;
            for (int i = 0; i < cbo.Items.Count; i++)
            {
                strButton = cbo.Items[i].ToString();
                strID = GenericObject.SplitID(strButton, separator);
                if (strID.Trim().Equals(value.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    retVal = i;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Variant of BillCheckStock that reads the flag option from the server. It has no
        /// exemption for negative quantities, and it flags a row with no stock record only when its
        /// Counts is above 0.
        /// </summary>
        public static DataSet BillCheckStock2(string customerID, DataSet dsBill, int sizeCount)
        {
            bool bEnabelStar = DorvitecGeneric.GetOptions("IsSaveToTempTable").Trim() == "1";   // 保存暂解CST-FY05-50588

            DataSet ds = new DataSet();
            DataSet goodsList = BillGetGoodsList(dsBill);

            DataSet customerStockList = DorvitecModule.GetCStock(customerID, goodsList, bEnabelStar);

            DataTable dt = new DataTable();
            ds.Tables.Add(dt);

            string goodsNo = "";
            string query = "";
            bool insert = false;
            string sSizeCheck = "";

            dt.Columns.Add("Goods_No", typeof(string));
            dt.Columns.Add("ColorID", typeof(string));
            dt.Columns.Add("Long", typeof(string));

            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("当前数量$S" + i.ToString(), typeof(int));
                if (i > 1)
                {
                    sSizeCheck += " + ";
                }

                sSizeCheck += "ISNULL(当前数量$S" + i.ToString() + ",0)";
            }
            dt.Columns.Add("当前数量$合计", typeof(int), sSizeCheck);

            sSizeCheck = "";
            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("当前库存数$S" + i.ToString(), typeof(int));
                if (i > 1)
                {
                    sSizeCheck += " + ";
                }

                sSizeCheck += "ISNULL(当前库存数$S" + i.ToString() + ",0)";
            }
            dt.Columns.Add("当前库存数$合计", typeof(int), sSizeCheck);

            for (int i = 1; i <= sizeCount; i++)
            {
                dt.Columns.Add("差异数$S" + i.ToString(), typeof(int), "ISNULL(当前库存数$S" + i.ToString() + ",0) -ISNULL(当前数量$S" + i.ToString() + ",0)");
            }
            dt.Columns.Add("差异数$合计", typeof(int), "ISNULL([当前库存数$合计],0) -ISNULL([当前数量$合计],0)");

            foreach (DataRow dr in dsBill.Tables["ColorLongSizeTable"].Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                DataRow[] rows = dsBill.Tables["GoodsTable"].Select(" PrimaryKey = '" + dr["ForeignKey"].ToString() + "' ");
                if (rows.Length > 0)
                {
                    goodsNo = rows[0]["GoodsID"].ToString();
                }

                query = string.Format("Goods_No = '{0}' and ColorID = '{1}' and Long = '{2}'",
                                                goodsNo,
                                                GenericObject.ConvertToString(dr["ColorID"]),
                                                GenericObject.ConvertToString(dr["GoodsLong"]));

                rows = customerStockList.Tables[0].Select(query);

                DataRow drNew = dt.NewRow();
                drNew["Goods_No"] = goodsNo;
                drNew["ColorID"] = dr["ColorID"];
                drNew["Long"] = dr["GoodsLong"];
                drNew["当前数量$合计"] = dr["Counts"];

                for (int i = 1; i <= sizeCount; i++)
                {
                    drNew["当前数量$S" + i.ToString()] = dr["S" + i.ToString()];
                }

                if (rows.Length > 0)
                {
                    DataRow dr1 = rows[0];
                    for (int i = 1; i <= sizeCount; i++)
                    {
                        if (GenericObject.ConvertToInt(dr["S" + i.ToString()]) != 0)
                        {
                            drNew["当前库存数$S" + i.ToString()] = dr1["S" + i.ToString()];

                            // Any nonzero bill size above stock flags the row.
                            if (GenericObject.ConvertToInt(dr1["S" + i.ToString()]) < GenericObject.ConvertToInt(dr["S" + i.ToString()]))
                            {
                                insert = true;
                            }
                        }
                    }
                    if (insert)
                    {
                        dt.Rows.Add(drNew);
                        insert = false;
                    }
                }
                else
                {
                    if (GenericObject.ConvertToInt(dr["Counts"]) > 0)
                    {
                        dt.Rows.Add(drNew);
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// When the local schema has the timestamp column, a local hit returns true. Otherwise the
        /// server decides, and offline the answer is false.
        /// </summary>
        public static bool IsExistGoodsByCustBrand(string customer_ID, string userNo, string goods_No)
        {
            if (GenericObject.IsHasTimestampColumn)
            {
                bool resultLocal = _LocalBusiness.IsExistGoods(userNo, goods_No);
                if(resultLocal)
                {
                    return resultLocal;
                }
            }

            if (!GenericObject.IsOffline)
            {
                return Torvoza.Fgs.Agent.Goods.IsExistByCustBrand(customer_ID,userNo, goods_No);
            }
            else
                return false;
        }

        private static BarcodeBusiness _barcodeBusiness = new BarcodeBusiness();

        /// <summary>
        /// Same local-first rule as IsExistGoodsByCustBrand, applied to barcodes.
        /// </summary>
        public static bool IsExistBarcodeByCustBrand(string customer_ID, string userNo, string barcode)
        {
            if (GenericObject.IsHasTimestampColumn)
            {
                bool resultLocal = _LocalBusiness.IsExistBarcode(userNo, barcode);
                if (resultLocal)
                {
                    return resultLocal;
                }
            }

            if (!GenericObject.IsOffline)
            {
                return Torvoza.Fgs.Agent.BarCode.IsExistByCustBrand(customer_ID ,userNo, barcode);
            }
            else
                return false;
        }

        /// <summary>
        /// 得到具体异常信息
        /// </summary>
        /// <param name="inMessage"></param>
        /// <returns></returns>
        public static string GetExceptionMessage(string inMessage)
        {
            // Takes the text after "--->" up to the newline and keeps what follows the first
            // colon: "---> System.Exception: boom\n" gives " boom". With no match it returns "".
            Match reg = Regex.Match(inMessage, @"--->[^:](.*)\n");
            if (!string.IsNullOrEmpty(reg.Value))
            {
                string detailMsg = reg.Value;
                string disMsg = detailMsg.Remove(detailMsg.Length - 1, 1).Substring(detailMsg.IndexOf(':') + 1);
                return disMsg;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Builds the filter set for the log query. Empty arguments add no filter rows.
        /// </summary>
        public static DataSet GetLogDt(string user, string vipNo, string vipName, string SMStype, string customer_ID)
        {
            DataSet filterDS = GetFilterDataSet();
            DataTable filterDt = filterDS.Tables[0];
            AddFilter("User", user, filterDt );
            AddFilter("Vip", vipNo, filterDt);
            AddFilter("VipName", vipName, filterDt);
            AddFilter("SmsType", SMStype, filterDt);
            AddFilter("Customer_ID", customer_ID, filterDt);

            return filterDS;
        }


	    /// <summary>
	    /// 递归查找控件
	    /// </summary>
	    /// <param name="controlName"></param>
	    /// <param name="controls"></param>
	    /// <returns></returns>
		public static Control FindControl(string controlName,Control.ControlCollection controls)
		{
			Control foundControl = null;

			// Checks the direct children by name first, then searches each child's children
			// depth-first, returning the first match or null.
			foundControl = controls[controlName];

			if (foundControl == null)
			{
				foreach (Control c in controls)
				{
					foundControl = FindControl(controlName, c.Controls);
					if (foundControl != null)
						break;
				}
			}
			return foundControl;
		}

        /// <summary>
        /// 检查单据日期是否大于跳过当前日期
        /// </summary>
        public static bool CheckBillDateOverNow(DateTime billDate)
        {
            // Returns true, after showing a message, when the bill date is after the server's
            // date. It checks only when online and the option is "1"; otherwise it returns false.
            if (!GenericObject.IsOffline && DorvitecGeneric.GetOptions("BillDateNotOverCurDate").Trim() == "1")
            {
                if (billDate.Date > DorvitecGeneric.GetServerDate().Date)
                {
                    ShowMessage("单据日期不能大于当前日期", "提示");
                    return true;
                }
            }
            return false;
        }
    }
}
