// 替身：会员系统 Torvoza.Vip.Agent（不可获得），从总部数据库读付款方式（见 HeadOfficeService）。
using System.Data;
using EvviLin.Stubs;

namespace Torvoza.Vip.Agent
{
    public class RetailPayment
    {
        //连不上时为 null
        public static DataTable SelectAll()
        {
            DataSet ds = HeadOfficeService.Read();
            if (ds == null)
                return null;
            return ds.Tables.Contains("RetailPayment") ? ds.Tables["RetailPayment"] : new DataTable();
        }
    }
}
