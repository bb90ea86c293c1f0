/*
 * Loads the store's payment methods from a local XML DataSet file whose path is resolved against
 * the program directory.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;

namespace Dorvitec.LocalBusiness
{
    public class RetailPaymentBusiness
    {
        //门店本地数据（DataSet XML，路径取自 appSettings["LocalDatabase"]）中的付款方式
        public DataTable GetRetailPaymentList()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["LocalDatabase"]));
            // The file is read again on every call, and a file without that table gives null.
            return ds.Tables["RetailPayment"];
        }
    }
}
