/*
 * Fills DevExpress combo-box item lists and payment DataTables with lookup data fetched from two
 * web service clients created per instance. Each method makes one service call and adds the
 * returned entries; the colour, payment, salesman and VIP-grade methods then read the client's
 * ReturnID, where a positive value means success, a value below -100 shows a connection-failure
 * message box and anything else is passed over silently. The RepositoryItemComboBox overloads
 * clear their items and stop on an empty goods ID, while the ComboBoxEdit overloads only append.
 * The two payment-table methods also add a NumNO column and write the filled table to a fixed XML
 * file.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using System.Data;
using System.Windows.Forms;

using Dorvitec.Generic ;
using Dorvitec.Generic.WsDorvitecGeneric;
using Dorvitec.Generic.WsDorvitecModule;
using WsDorvitecGeneric = Dorvitec.Generic.WsDorvitecGeneric;
using WsDorvitecModule = Dorvitec.Generic.WsDorvitecModule;

namespace EvviLin 
{
    public class Dictionary
    {
        /// <summary>
        /// ReturnID and ReturnMessage are read from the client right after each call, so they
        /// describe only the most recent request made through this instance.
        /// </summary>
        private WebServiceDorvitecGeneric dorvitecGeneric;	//通用服务对象
        private WebServiceDorvitecModule dorvitecModule;	//模块服务对象


        public Dictionary()
        {
            dorvitecGeneric = new WebServiceDorvitecGeneric();
            dorvitecModule = new WebServiceDorvitecModule();
        }

        /// <summary>
        /// Appends to whatever items the editor already holds, without clearing and without
        /// checking GoodsID or ReturnID; calling it twice lists every length twice.
        /// </summary>
        public void GetDictLong(DevExpress.XtraEditors.ComboBoxEdit comLong, string GoodsID)
        {
            string[] dict;
            dict = dorvitecGeneric.GetGoodsLongList(GoodsID);
            foreach (string s in dict)
            {
                comLong.Properties.Items.Add(s);
            }
        }

        public void GetDictLong(DevExpress.XtraEditors.Repository.RepositoryItemComboBox ricbLong, string GoodsID)
        {
            // Clearing first makes the list reflect only the goods passed in; a null or empty
            // GoodsID leaves the editor with no items and makes no service call.
            ricbLong.Items.Clear();

            if (String.IsNullOrEmpty(GoodsID))
                return;

            string[] dict;

            dict = dorvitecGeneric.GetGoodsLongList(GoodsID);
            foreach (string s in dict)
            {
                ricbLong.Items.Add(s);
            }
        }

        /// <summary>
        /// Same append-only behaviour as the ComboBoxEdit length overload, with no check of GoodsID
        /// or ReturnID.
        /// </summary>
        public void GetDictSize(DevExpress.XtraEditors.ComboBoxEdit comSize, string GoodsID)
        {
            string[] dict;

            dict = dorvitecGeneric.GetGoodsSizeList(GoodsID);
            foreach (string s in dict)
            {
                comSize.Properties.Items.Add(s);
            }
        }

        public void GetDictSize(DevExpress.XtraEditors.Repository.RepositoryItemComboBox ricbSize, string GoodsID)
        {
            // Cleared before the goods check, so an empty GoodsID still empties the list.
            ricbSize.Items.Clear();

            if (String.IsNullOrEmpty(GoodsID))
                return;

            string[] dict;

            dict = dorvitecGeneric.GetGoodsSizeList(GoodsID);
            foreach (string s in dict)
            {
                ricbSize.Items.Add(s);
            }
        }

        /// <summary>
        /// Each item is built as ColorId, a full-width colon, then ColorName; for example, id "01"
        /// with name "Red" becomes "01：Red".
        /// </summary>
        public void GetDictColor(DevExpress.XtraEditors.ComboBoxEdit comColor, string GoodsID)
        {
            WsDorvitecGeneric.GoodsColor[] dict;

            dict = dorvitecGeneric.GetGoodsColorList(GoodsID);
            // Items are added only on a positive ReturnID with a non-empty array; otherwise the
            // combo keeps its earlier items.
            if (dorvitecGeneric.ReturnID > 0)
            {
                if (dict.Length > 0)
                {
                    foreach (WsDorvitecGeneric.GoodsColor goodsColor in dict)
                    {
                        comColor.Properties.Items.Add(goodsColor.ColorId + "：" + goodsColor.ColorName);
                    }
                }
            }
            else
            {
                // A ReturnID from -100 up to 0 falls through with no message, so only codes below
                // -100 are reported to the user.
                if (dorvitecGeneric.ReturnID < -100)
                {
                    XtraMessageBox.Show(dorvitecGeneric.ReturnMessage,
                                      "无法连接到服务器",
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Asterisk);
                }
            }
        }

        public void GetDictColor(DevExpress.XtraEditors.Repository.RepositoryItemComboBox ricbColor, string GoodsID)
        {
            // Clearing first ensures the grid editor lists only the colours of the goods passed
            // in.
            ricbColor.Items.Clear() ;

            if (String.IsNullOrEmpty(GoodsID))
                return;

            WsDorvitecGeneric.GoodsColor[] dict;

            dict = dorvitecGeneric.GetGoodsColorList(GoodsID);
            if (dorvitecGeneric.ReturnID > 0)
            {
                if (dict.Length > 0)
                {
                    foreach (WsDorvitecGeneric.GoodsColor goodsColor in dict)
                    {
                        ricbColor.Items.Add(goodsColor.ColorId + "：" + goodsColor.ColorName);
                    }
                }
            }
            else
            {
                if (dorvitecGeneric.ReturnID < -100)
                {
                    XtraMessageBox.Show(dorvitecGeneric.ReturnMessage,
                                      "无法连接到服务器",
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Appends "PaymentId：PaymentName" entries without clearing, so the editor should be filled
        /// once.
        /// </summary>
        public void GetDictPayway(DevExpress.XtraEditors.Repository.RepositoryItemComboBox ComPayway)
        {
            WsDorvitecGeneric.RetailPayment[] dict;

            dict = dorvitecGeneric.GetRetailPaymentList();
            if (dorvitecGeneric.ReturnID > 0)
            {
                if (dict.Length > 0)
                {
                    foreach (WsDorvitecGeneric.RetailPayment retailPayment in dict)
                    {
                        ComPayway.Items.Add(retailPayment.PaymentId + "：" + retailPayment.PaymentName);
                    }
                }
            }
            else
            {
                if (dorvitecGeneric.ReturnID < -100)
                {
                    XtraMessageBox.Show(dorvitecGeneric.ReturnMessage,
                                      "无法连接到服务器",
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Asterisk);
                }
            }

        }

        /// <summary>
        /// The table must already have PaymentId, PaymentName, Amount, IsReturnChange and
        /// SetDefault columns, must not yet have NumNO, and must not belong to another DataSet. It
        /// returns null only when ReturnID is below -100.
        /// </summary>
        public DataTable GetDictPaywayDt(DataTable dt, string slblAmount)
        {
            WsDorvitecGeneric.RetailPayment[] dict;
            dict = dorvitecGeneric.GetRetailPaymentList();
            if (dorvitecGeneric.ReturnID > 0)
            {
                if (dict.Length > 0)
                {
                    foreach (WsDorvitecGeneric.RetailPayment retailPayment in dict)
                    {
                        DataRow dataRow = dt.NewRow() ;
                        dataRow["PaymentId"] = retailPayment.PaymentId;
                        dataRow["PaymentName"] = retailPayment.PaymentName;
                        // Only the first row receives the amount passed in, or 500 when it is
                        // empty. For example, "" gives amounts 500, 0, 0 over three payment types,
                        // and "120.5" gives 120.5, 0, 0.
                        if (slblAmount == "")
                        {
                            slblAmount = "500";
                        }
                        dataRow["Amount"] = Convert.ToDecimal(slblAmount);
                        dataRow["IsReturnChange"] = retailPayment.IsReturnChange;
                        dataRow["SetDefault"] = retailPayment.IsDefault;
                        // Resetting to "0" after the first row means every later payment type
                        // starts with a zero amount.
                        slblAmount = "0";
                        dt.Rows.Add(dataRow);
                    }
                }
            }
            else
            {
                if (dorvitecGeneric.ReturnID < -100)
                {
                    XtraMessageBox.Show(dorvitecGeneric.ReturnMessage,
                                      "无法连接到服务器",
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Asterisk);
                    // ReturnID values from -100 to 0 do not return here; execution continues with
                    // whatever rows were added before this call.
                    return null;
                }
            }


            // The column is added after the rows, so every row holds DBNull in NumNO except the
            // first, which is set below.
            dt.Columns.Add("NumNO", typeof(string));
            if (dt.Rows.Count > 0)
            {
                DataSet ds = new DataSet();
                // The folder is created on demand so that the file write below has a target.
                string xmlDoc = @"C:\dorvitec\";//存放xml的路径,这是C盘.

                if (!System.IO.Directory.Exists(xmlDoc))
                    System.IO.Directory.CreateDirectory(xmlDoc);
                xmlDoc = @"C:\dorvitec\" + "PaymentXmlDoc.xml";
                // Only row 0 gets "0"; the remaining rows keep DBNull in NumNO.
                dt.Rows[0]["NumNO"] = "0";
                // Both branches end in WriteXml, which replaces any existing file with the current
                // table.
                if (!System.IO.File.Exists(xmlDoc))
                {
                    // After this line the table belongs to the new DataSet.
                    ds.Tables.Add(dt);
                    System.IO.StreamWriter sw = System.IO.File.CreateText(xmlDoc);
                    sw.Close();
                    ds.WriteXml(xmlDoc);
                }
                else
                {
                    ds.Tables.Add(dt);
                    ds.WriteXml(xmlDoc);
                }
            }

            return dt;
        }

        /// <summary>
        /// This does the same job as GetDictPaywayDt, but it reads DataTable sources, shows no
        /// message box and also copies IsAddValue and IsTokenCoil. The target table needs those two
        /// columns as well.
        /// </summary>
        public DataTable GetDictPaywayDt2(DataTable dt, string slblAmount)
        {
            DataTable dtRetailPayment;

            // The offline flag chooses between the remote list and the local business layer. A
            // null result from either adds no rows, but the NumNO and file steps still run.
            if(!GenericObject.IsOffline)
                dtRetailPayment = Torvoza.Vip.Agent.RetailPayment.SelectAll();
            else
                dtRetailPayment = new Dorvitec.LocalBusiness.RetailPaymentBusiness().GetRetailPaymentList();

            if (dtRetailPayment != null)
            {
                foreach (DataRow dr in dtRetailPayment.Rows)
                {
                    DataRow dataRow = dt.NewRow();
                    dataRow["PaymentId"] = dr["PaymentId"];
                    dataRow["PaymentName"] = dr["PaymentName"];
                    if (slblAmount == "")
                    {
                        slblAmount = "500";
                    }
                    dataRow["Amount"] = Convert.ToDecimal(slblAmount);
                    // The source column is named ReturnChange, while the target column is
                    // IsReturnChange.
                    dataRow["IsReturnChange"] = dr["ReturnChange"];
                    dataRow["SetDefault"] = dr["SetDefault"];
                    dataRow["IsAddValue"] = dr["IsAddValue"];
                    dataRow["IsTokenCoil"] = dr["IsTokenCoil"];
                    slblAmount = "0";
                    dt.Rows.Add(dataRow);
                }
            }

            // The NumNO handling and file write here are the same as in GetDictPaywayDt.
            dt.Columns.Add("NumNO", typeof(string));
            if (dt.Rows.Count > 0)
            {
                DataSet ds = new DataSet();
                string xmlDoc = @"C:\dorvitec\";//存放xml的路径,这是C盘.

                if (!System.IO.Directory.Exists(xmlDoc))
                    System.IO.Directory.CreateDirectory(xmlDoc);
                xmlDoc = @"C:\dorvitec\" + "PaymentXmlDoc.xml";
                dt.Rows[0]["NumNO"] = "0";
                if (!System.IO.File.Exists(xmlDoc))
                {
                    ds.Tables.Add(dt);
                    System.IO.StreamWriter sw = System.IO.File.CreateText(xmlDoc);
                    sw.Close();
                    ds.WriteXml(xmlDoc);
                }
                else
                {
                    ds.Tables.Add(dt);
                    ds.WriteXml(xmlDoc);
                }
            }

            return dt;
        }

        /// <summary>
        /// On success it returns "SalesManId：SalesManName". It returns "" when ReturnID is below
        /// -100, after showing the message, and null for other failures. Callers can tell these
        /// cases apart by checking for empty versus null.
        /// </summary>
        public string GetSalesManByCustomer(string sSalesManID,string sCostomerID)
        {
            WsDorvitecGeneric.SalesMan dict;

            dict = dorvitecGeneric.GetSalesManByCustomerGroup(sSalesManID, sCostomerID);
            if (dorvitecGeneric.ReturnID > 0)
            {
                return dict.SalesManId  + "：" + dict.SalesManName;
            }
            else
            {
                if (dorvitecGeneric.ReturnID < -100)
                {
                    XtraMessageBox.Show(dorvitecGeneric.ReturnMessage,
                                        "无法连接到服务器",
                                         MessageBoxButtons.OK,
                                         MessageBoxIcon.Asterisk);

                    return "";
                }
                else
                {
                    return null;
                }
            }
        }

        public WsDorvitecModule.SalesMan[] GetSalesManListByCustomer(string sCostomerID)
        {
            WsDorvitecModule.SalesManFilter filter = new WsDorvitecModule.SalesManFilter();
            // The filter is limited to the customer only when the NotInputOtherShopBusi option,
            // trimmed, is exactly "1"; otherwise CustomerId stays unset.
            if (dorvitecGeneric.GetOptions("NotInputOtherShopBusi").Trim() == "1")
            {
                filter.CustomerId = sCostomerID;
            }
            // Every query carries this fixed MarriageState value, whatever the option above is set
            // to.
            filter.MarriageState = WsDorvitecModule.MarriageState.已婚;
            WsDorvitecModule.SalesMan[] dict = dorvitecModule.GetSalesManListByFilter(filter);
            if (dorvitecModule.ReturnID > 0)
            {
                return dict;
            }
            else
            {
                // Both failure branches return null, so a caller cannot tell a connection error
                // from other failures except by the message box shown here.
                if (dorvitecModule.ReturnID < -100)
                {
                    XtraMessageBox.Show(dorvitecModule.ReturnMessage,
                                        "无法连接到服务器",
                                         MessageBoxButtons.OK,
                                         MessageBoxIcon.Asterisk);

                    return null;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Department and group names are appended as returned, with no ReturnID check.
        /// </summary>
        public void GetDepartmentList(DevExpress.XtraEditors.ComboBoxEdit comDepartment)
        {
            string[] comDept;
            comDept = dorvitecGeneric.GetDepartmentList();
            foreach (string s in comDept)
            {
                comDepartment.Properties.Items.Add(s);
            }
        }

        public void GetGroupList(DevExpress.XtraEditors.ComboBoxEdit Combox)
        {
            string[] groupList;
            groupList = dorvitecGeneric.GetGroupList();
            foreach (string s in groupList)
            {
                Combox.Properties.Items.Add(s);
            }
        }

        /// <summary>
        /// Only VipGradeName is added, not an ID, and the items are appended without clearing.
        /// </summary>
        public void GetVipGradeList(ComboBoxEdit Combox)
        {
            WsDorvitecModule.VipGrade[] vipGradeList;
            vipGradeList = dorvitecModule.GetVipGradeList();
            if (dorvitecModule.ReturnID > 0)
            {
                foreach (WsDorvitecModule.VipGrade vipGrade in vipGradeList)
                {
                    Combox.Properties.Items.Add(vipGrade.VipGradeName);
                }
            }
            else
            {
                if (dorvitecModule.ReturnID < -100)
                {
                    XtraMessageBox.Show(dorvitecModule.ReturnMessage,
                                      "无法连接到服务器",
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Asterisk);
                }
            }
        }
    }

}
