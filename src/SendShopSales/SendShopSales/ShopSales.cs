/*
 * Turns grid DataTables for one sale into a web-service sale request, posts it, and returns the
 * server's record number or one of two marker strings. Both Business2 overloads map detail,
 * payment, VIP-payment and token rows, choose SaveShopSalesEx or SaveShopSales from the
 * IsSaveToTempTable option, and translate ReturnID. The first takes its header fields as
 * parameters and dates the sale from a balance date. The second reads the header from a stored
 * check row and also forwards the scale, deposit-card and bank-card tables. The service clients
 * and ReturnMessage are static and shared by every caller.
 */
using System;
using System.Windows.Forms;
using System.IO; //加以引用
using System.Xml; //加以引用
using System.Runtime.InteropServices;//加以引用
using System.Data;
using System.Diagnostics;//加以引用

using Dorvitec.Generic;
using Dorvitec.Generic.WsDorvitecModule;
using Dorvitec.Generic.WsDorvitecGeneric;
using EvviLin;
using Dorvitec.LocalBusiness;


namespace EvviLin
{
    public class ShopSales
    {
        private static WebServiceDorvitecModule dorvitecModule = new WebServiceDorvitecModule();
        private static WebServiceDorvitecGeneric wsDorvitecGeneric = new WebServiceDorvitecGeneric();
        /// <summary>
        /// This is assigned only on failure paths, so after a successful save it still holds
        /// whatever message an earlier failure left.
        /// </summary>
        private static string _ReturnMessage = "";

        public static string ReturnMessage
        {
            get { return _ReturnMessage; }
            set { _ReturnMessage = value; }
        }


        /// <summary>
        /// Header fields come from the parameters, with the input and posted dates taken from the
        /// server clock. Parsing errors and service exceptions are not caught here, so they reach
        /// the caller.
        /// </summary>
        public static string Business2(DataTable dt, DataTable dt1, string sCustomerId, string sRemark, string sUserId, string sVipId, string cheng,
                               /*新会员积分制度*/DataTable dt2,
                               string sClassName,
                               DataTable dtVipPayment, string machineID, DateTime posBalaceDate,//posBalaceDate 销售日期
                               string manual_ID, string newManual_ID, decimal counteractIntegral)
        {
            Dorvitec.Generic.WsDorvitecModule.ShopSales sale = new Dorvitec.Generic.WsDorvitecModule.ShopSales();


            // Using the server's date keeps the input and posted dates independent of the local
            // machine clock.
            DateTime now = wsDorvitecGeneric.GetServerDate();//时间

            sale.CustomerId = sCustomerId;
            sale.InputDate = now.Date;
            // The sales date and time are the balance date plus one day, keeping its time of day;
            // a balance date at 23:00 becomes 23:00 on the following day.
            sale.SalesDate = posBalaceDate.AddDays(1);
            sale.PostedDate = now.Date;
            sale.SalesTime = posBalaceDate.AddDays(1);
            sale.Remark = sRemark;
            sale.UserId = sUserId;
            sale.PostedUser = sUserId;
            sale.VipId = sVipId;
            // When the class name equals this literal, it is sent as "A" instead.
            if (sClassName == "班次")
                sClassName = "A";
            sale.ClassName = sClassName;
            sale.MachineID = machineID;
            // newManual_ID goes into ManualId, while manual_ID goes into PaymentWay.
            sale.ManualId = newManual_ID;
            sale.PaymentWay = manual_ID;
            sale.CounteractIntegral = counteractIntegral;

            sale.UseVipSystem = GlobalDorvitec.VipMode;

            sale.Detail = new BillDetail[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                sale.Detail[i] = new BillDetail();
                sale.Detail[i].GoodsId = dt.Rows[i]["GoodsId"].ToString().Trim();
                sale.Detail[i].ColorId = dt.Rows[i]["ColorId"].ToString().Trim();
                sale.Detail[i].GoodsLong = dt.Rows[i]["GoodsLong"].ToString().Trim();
                sale.Detail[i].GoodsSize = dt.Rows[i]["GoodsSize"].ToString().Trim();
                // Quantity is parsed as Int16, so a value outside -32768..32767 or non-numeric
                // text throws.
                sale.Detail[i].Number = System.Convert.ToInt16(dt.Rows[i]["Quantity"].ToString().Trim());
                sale.Detail[i].UnitPrice = System.Convert.ToDecimal(dt.Rows[i]["UnitPrice"].ToString().Trim());
                sale.Detail[i].RetailPrice = System.Convert.ToDecimal(dt.Rows[i]["RetailPrice"].ToString().Trim());
                sale.Detail[i].BalancePrice = System.Convert.ToDecimal(dt.Rows[i]["BalancePrice"].ToString().Trim());
                sale.Detail[i].FactPrice = System.Convert.ToDecimal(dt.Rows[i]["RetailPriceUP"].ToString().Trim());
                sale.Detail[i].Discount = System.Convert.ToDecimal(dt.Rows[i]["Discount"].ToString().Trim());
                sale.Detail[i].Status = dt.Rows[i]["lSale"].ToString().Trim();
                // The salesman cell holds "id：name", as produced by
                // Dictionary.GetSalesManByCustomer. Splitting on the full-width colon keeps the
                // id, so "0012：name" gives "0012", and text without a colon is kept whole.
                sale.Detail[i].SalesMan = dt.Rows[i]["BuisnessMan"].ToString().Trim().Split('：')[0];//因增加工号与姓名组合字符串，需取前半截字符串
                sale.Detail[i].Integral = GenericObject.ConvertToDecimal(dt.Rows[i]["Integral"]);
            }

            // The array has one slot per payment row, but rows whose amount is zero leave their
            // slot null, and the array is sent with those null entries.
            sale.SalesPay = new SalesPay[dt1.Rows.Count];
            bool flagChange = true;
            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                if (System.Convert.ToDecimal(dt1.Rows[i]["Amount"].ToString().Trim()) != 0)
                {
                    sale.SalesPay[i] = new SalesPay();
                    sale.SalesPay[i].PaymentId = dt1.Rows[i]["PaymentId"].ToString().Trim();
                    sale.SalesPay[i].PayMoney = System.Convert.ToDecimal(dt1.Rows[i]["Amount"].ToString().Trim());
                    // Change is recorded once: the first non-zero payment whose IsReturnChange is
                    // "1" receives cheng as its Balance, with "" treated as 0, and later
                    // returnable payments get none. For example, rows cash(1), card(0) and
                    // voucher(1) put the change on cash only.
                    if (flagChange)
                    {
                        if ((dt1.Rows[i]["IsReturnChange"].ToString()) == "1")
                        {
                            if (cheng == "")
                                cheng = "0";
                            sale.SalesPay[i].Balance = System.Convert.ToDecimal(cheng);
                            flagChange = false;
                        }
                    }
                }
            }

            sale.CheckVipAmount = new CheckVipAmount[dtVipPayment.Rows.Count];
            for (int i = 0; i < dtVipPayment.Rows.Count; i++)
            {
                // Only strictly positive VIP payments are kept; zero or negative rows leave null
                // slots, which FindAll then removes, so payments 50, 0 and 30 become a two-element
                // array.
                if (Convert.ToDecimal(dtVipPayment.Rows[i]["Payment"]) > 0)
                {
                    sale.CheckVipAmount[i] = new CheckVipAmount();
                    sale.CheckVipAmount[i].Vip = dtVipPayment.Rows[i]["VIP"].ToString();
                    sale.CheckVipAmount[i].Amount = Convert.ToDecimal(dtVipPayment.Rows[i]["Payment"]);
                }
            }
            sale.CheckVipAmount = Array.FindAll(sale.CheckVipAmount, vip => vip != null);//去掉未付款的空项

            /* 
             * 新会员积分制度
             */
            sale.TokenCoil = new TokenCoil[dt2.Rows.Count];
            for(int i =0;i < dt2.Rows.Count;i++)
            {
                sale.TokenCoil[i] = new TokenCoil();
                sale.TokenCoil[i].TokenCoilId = dt2.Rows[i]["TokenCoilId"].ToString();
                // The token payment id is read from the PaymentName column in this overload,
                // whereas the other overload reads PaymentID.
                sale.TokenCoil[i].PaymentId = dt2.Rows[i]["PaymentName"].ToString();
            }


            string recNO = "";
            // The option must be exactly "1" after trimming to route the save through
            // SaveShopSalesEx.
            if (wsDorvitecGeneric.GetOptions("IsSaveToTempTable").Trim() == "1")
            {
                recNO = dorvitecModule.SaveShopSalesEx(sale);
            }
            else
            {
                recNO = dorvitecModule.SaveShopSales(sale);
            }
            // A null result or a ReturnID of -100 or lower yields the connection marker. An empty
            // number or a ReturnID below 1 yields the failure marker. Otherwise the server's
            // record number is returned unchanged. Callers must compare the result against these
            // two marker strings.
            if ((recNO == null) || (dorvitecModule.ReturnID <= -100))
            {
                recNO = "无法连接";
                ReturnMessage = dorvitecModule.ReturnMessage;
            }
            else if ((recNO.Trim() == "") || (dorvitecModule.ReturnID < 1))
            {
                recNO = "不成功";
                ReturnMessage = dorvitecModule.ReturnMessage;
            }

            return recNO;
        }

        /// <summary>
        /// All header fields, including the dates and the change amount, come from the stored check
        /// row rather than the server clock. Only the save and result mapping are wrapped in try,
        /// so conversion errors while building the request still reach the caller.
        /// </summary>
        public static string Business2(DataTable dtCheckDetail, DataTable dtPayment,
            DataRow drCheck,
            DataTable dtTokenCoil,
            DataTable dtCheckScale,
            DataTable dtVipPayment, DataTable dtDepositCardUse,
            DataTable dtCheckBandCard)
        {
            Dorvitec.Generic.WsDorvitecModule.ShopSales sale = new Dorvitec.Generic.WsDorvitecModule.ShopSales();

            sale.CustomerId = drCheck["Customer_ID"].ToString();
            sale.InputDate = System.Convert.ToDateTime(drCheck["Input_Date"]);
            sale.SalesDate = System.Convert.ToDateTime(drCheck["CheckDate"]);
            sale.PostedDate = System.Convert.ToDateTime(drCheck["PostedDate"]);
            sale.SalesTime = System.Convert.ToDateTime(drCheck["CheckTime"]);
            sale.Remark = drCheck["Remark"].ToString();
            sale.UserId = drCheck["Operator"].ToString();
            sale.PostedUser = drCheck["PostUser"].ToString();
            sale.VipId = drCheck["VIP_Card"].ToString();
            sale.ClassName = drCheck["ClassName"].ToString();
            sale.ManualId = drCheck["Manual_ID"].ToString();
            sale.MachineID = drCheck["MachineID"].ToString();
            sale.PaymentWay = drCheck["PaymentWay"].ToString();
            sale.PaymentWay1 = drCheck["PaymentWay1"].ToString();
            sale.CounteractIntegral = GenericObject.ConvertToDecimal(drCheck["CheckCounteractIntegral"]);

            sale.UseVipSystem = GlobalDorvitec.VipMode;
            sale.MarketVip = drCheck["MarketVip"].ToString();
            sale.MarketCheckID = drCheck["MarketCheckID"].ToString();
            sale.MarketSPromoID = drCheck["MarketSPromoID"].ToString();
            // The change amount is taken from the row's Money column and applied by the same
            // first-returnable-payment rule as the other overload.
            string cheng = drCheck["Money"].ToString();

            sale.Detail = new BillDetail[dtCheckDetail.Rows.Count];
            for (int i = 0; i < dtCheckDetail.Rows.Count; i++)
            {
                sale.Detail[i] = new BillDetail();
                sale.Detail[i].GoodsId = dtCheckDetail.Rows[i]["GoodsId"].ToString().Trim();
                sale.Detail[i].ColorId = dtCheckDetail.Rows[i]["ColorId"].ToString().Trim();
                sale.Detail[i].GoodsLong = dtCheckDetail.Rows[i]["GoodsLong"].ToString().Trim();
                sale.Detail[i].GoodsSize = dtCheckDetail.Rows[i]["GoodsSize"].ToString().Trim();
                sale.Detail[i].Number = System.Convert.ToInt16(dtCheckDetail.Rows[i]["Quantity"].ToString().Trim());
                sale.Detail[i].UnitPrice = System.Convert.ToDecimal(dtCheckDetail.Rows[i]["UnitPrice"].ToString().Trim());
                sale.Detail[i].RetailPrice = System.Convert.ToDecimal(dtCheckDetail.Rows[i]["RetailPrice"].ToString().Trim());
                sale.Detail[i].BalancePrice = GenericObject.ConvertToDecimal(dtCheckDetail.Rows[i]["BalancePrice"]);
                sale.Detail[i].FactPrice = System.Convert.ToDecimal(dtCheckDetail.Rows[i]["RetailPriceUP"].ToString().Trim());
                sale.Detail[i].Discount = System.Convert.ToDecimal(dtCheckDetail.Rows[i]["Discount"].ToString().Trim());
                sale.Detail[i].Status = dtCheckDetail.Rows[i]["lSale"].ToString().Trim();
                sale.Detail[i].SalesMan = dtCheckDetail.Rows[i]["BuisnessMan"].ToString().Trim().Split('：')[0];//因增加工号与姓名组合字符串，需取前半截字符串
                sale.Detail[i].Integral = GenericObject.ConvertToDecimal(dtCheckDetail.Rows[i]["Integral"]);
            }

            sale.SalesPay = new SalesPay[dtPayment.Rows.Count];
            bool flagChange = true;
            for (int i = 0; i < dtPayment.Rows.Count; i++)
            {
                if (System.Convert.ToDecimal(dtPayment.Rows[i]["Amount"].ToString().Trim()) != 0)
                {
                    sale.SalesPay[i] = new SalesPay();
                    sale.SalesPay[i].PaymentId = dtPayment.Rows[i]["PaymentId"].ToString().Trim();
                    sale.SalesPay[i].PayMoney = System.Convert.ToDecimal(dtPayment.Rows[i]["Amount"].ToString().Trim());
                    if (flagChange)
                    {
                        if ((dtPayment.Rows[i]["IsReturnChange"].ToString()) == "1")
                        {
                            if (cheng == "")
                                cheng = "0";
                            sale.SalesPay[i].Balance = System.Convert.ToDecimal(cheng);
                            flagChange = false;
                        }
                    }
                }
            }

            // Select counts rows with a non-zero Amount, negative ones included, and that count
            // sizes the array exactly, so unlike the other overload no null slots need removing.
            System.Data.DataRow[] dr = dtVipPayment.Select("Amount <> 0");
            sale.CheckVipAmount = new CheckVipAmount[dr.Length];

            int vipIndex = 0;
            for (int i = 0; i < dtVipPayment.Rows.Count; i++)
            {
                // vipIndex packs the kept rows together, and the bound check stops writing once
                // the array sized from Select is full.
                if (GenericObject.ConvertToDecimal(dtVipPayment.Rows[i]["Amount"]) != 0 && vipIndex < dr.Length)
                {
                    sale.CheckVipAmount[vipIndex] = new CheckVipAmount();
                    sale.CheckVipAmount[vipIndex].Vip = dtVipPayment.Rows[i]["VIP"].ToString();
                    sale.CheckVipAmount[vipIndex].Amount = Convert.ToDecimal(dtVipPayment.Rows[i]["Amount"]);
                    vipIndex++;
                }
            }

            /* 
             * 新会员积分制度
             */
            sale.TokenCoil = new TokenCoil[dtTokenCoil.Rows.Count];
            for (int i = 0; i < dtTokenCoil.Rows.Count; i++)
            {
                sale.TokenCoil[i] = new TokenCoil();
                sale.TokenCoil[i].TokenCoilId = dtTokenCoil.Rows[i]["TokenCoilId"].ToString();
                sale.TokenCoil[i].PaymentId = dtTokenCoil.Rows[i]["PaymentID"].ToString();
            }
            // These tables are passed through as DataTables, without the row mapping used for
            // details and payments.
            sale.CheckScale = dtCheckScale;
            sale.DepositCardUse = dtDepositCardUse;
            sale.CheckBankCardTran = dtCheckBandCard;


            string recNO = "";
            // Any exception thrown by the option lookup or the save is turned into the failure
            // marker below, with ReturnMessage set to the exception text.
            try
            {
                if (wsDorvitecGeneric.GetOptions("IsSaveToTempTable").Trim() == "1")
                {
                    recNO = dorvitecModule.SaveShopSalesEx(sale);
                }
                else
                {
                    recNO = dorvitecModule.SaveShopSales(sale);
                }
                if ((recNO == null) || (dorvitecModule.ReturnID <= -100))
                {
                    recNO = "无法连接";
                    ReturnMessage = dorvitecModule.ReturnMessage;
                }
                else if ((recNO.Trim() == "") || (dorvitecModule.ReturnID < 1))
                {
                    recNO = "不成功";
                    ReturnMessage = dorvitecModule.ReturnMessage;
                }
                // After the mapping above, a null or blank number also falls back to the failure
                // marker with the service message.
                if (recNO == null || recNO.Trim() == "")
                {
                    recNO = "不成功";
                    ReturnMessage = dorvitecModule.ReturnMessage;
                }
            }
            catch (System.Exception ex)
            {
                recNO = "不成功";
                ReturnMessage = ex.Message;
            }
            return recNO;
        }

    }
}
