// 替身：总部服务（不可获得）的共同部分。总部数据库是一个 DataSet XML 文件，
// 其路径取自调用程序 .config 的 appSettings["HeadOffice"]，代替服务地址；
// 如同真服务每次请求都读数据库，每次调用都重新读取这个文件。
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace EvviLin.Stubs
{
    public abstract class HeadOfficeService
    {
        public int ReturnID { get; protected set; }

        public string ReturnMessage { get; protected set; }

        private static string DatabasePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["HeadOffice"] ?? ""); }
        }

        //读总部数据库，读不到即连不上总部
        internal static DataSet Read()
        {
            try
            {
                DataSet ds = new DataSet();
                ds.ReadXml(DatabasePath);
                return ds;
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected static void Write(DataSet ds)
        {
            ds.WriteXml(DatabasePath);
        }

        protected DataSet Open()
        {
            DataSet ds = Read();
            if (ds == null)
                Answer(-101, "无法连接到总部服务器：" + DatabasePath);
            else
                Answer(1, "");
            return ds;
        }

        protected void Answer(int returnID, string returnMessage)
        {
            ReturnID = returnID;
            ReturnMessage = returnMessage;
        }

        protected static IEnumerable<DataRow> Rows(DataSet ds, string table, string column = null, string value = null)
        {
            if (ds == null || !ds.Tables.Contains(table))
                return new DataRow[0];
            return ds.Tables[table].Rows.Cast<DataRow>().Where(r => column == null || r[column].ToString() == value);
        }

        protected string[] List(string table, string column, string keyColumn = null, string key = null)
        {
            return Rows(Open(), table, keyColumn, key).Select(r => r[column].ToString()).ToArray();
        }

        //按对象的简单属性存一行，表名即类型名
        protected static DataRow AddRow(DataSet ds, string billId, object item)
        {
            if (item == null)
                return null;
            DataTable table = AddTable(ds, item.GetType().Name);
            DataRow row = table.NewRow();
            row["BillId"] = billId;
            foreach (var p in item.GetType().GetProperties().Where(p => !p.PropertyType.IsArray && p.PropertyType != typeof(DataTable)))
            {
                if (!table.Columns.Contains(p.Name))
                    table.Columns.Add(p.Name);
                object value = p.GetValue(item);
                row[p.Name] = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            table.Rows.Add(row);
            return row;
        }

        //附表按总部表已有的列存入，缺列即出错，如同往总部数据库插入
        protected static void AddRows(DataSet ds, string billId, string name, DataTable rows)
        {
            if (rows == null)
                return;
            DataTable table = AddTable(ds, name);
            if (table.Columns.Count == 1)
                foreach (DataColumn c in rows.Columns)
                    table.Columns.Add(c.ColumnName);
            foreach (DataRow r in rows.Rows)
            {
                DataRow row = table.NewRow();
                foreach (DataColumn c in table.Columns)
                    row[c] = c.ColumnName == "BillId" ? billId : r[c.ColumnName];
                table.Rows.Add(row);
            }
        }

        private static DataTable AddTable(DataSet ds, string name)
        {
            DataTable table = ds.Tables[name] ?? ds.Tables.Add(name);
            if (!table.Columns.Contains("BillId"))
                table.Columns.Add("BillId");
            return table;
        }
    }
}
