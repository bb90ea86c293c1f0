/*
 * Finds a text in an XML language pack by language, module and id. The whole pack file is parsed
 * again on each call, so every lookup costs a full read, and edits to the pack apply at once.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;

namespace Torvoza.Eip
{
    public class LanguageManager
    {
        //已安装语言包（DataSet XML，路径取自 appSettings["LanguagePack"]）中该语言该模块该编号的文字，没有则返回编号本身
        public static string GetLanguage(string moduleID, string id, string languageID)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["LanguagePack"]));
            if (ds.Tables.Contains("Language"))
            {
                foreach (DataRow dr in ds.Tables["Language"].Rows)
                {
                    // All three keys are compared as exact, case-sensitive strings, and the first
                    // matching row wins.
                    if (dr["LanguageID"].ToString() == languageID && dr["ModuleID"].ToString() == moduleID && dr["ID"].ToString() == id)
                        return dr["Text"].ToString();
                }
            }
            return id;
        }
    }
}
