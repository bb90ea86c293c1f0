/*
 * Shared static helpers: a process-wide offline flag, a lenient decimal conversion and a daily
 * text log kept under the program directory.
 */
using System;
using System.IO;

namespace Dorvitec.Generic
{
    public class GenericObject
    {
        //脱机：由调用程序设置，付款方式改取门店本地数据
        public static bool IsOffline = false;

        //null、DBNull 或不是数字的文字都为 0
        public static decimal ConvertToDecimal(object value)
        {
            decimal result;
            // Parsing follows the current culture, so under en-US "1,234.5" gives 1234.5, while
            // "abc" gives 0.
            if (decimal.TryParse(Convert.ToString(value), out result))
                return result;
            return 0;
        }

        //把文字连同日期时间追加到程序所在目录 Log 文件夹下的当日日志
        public static void WriteTextLog(string text)
        {
            string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            if (!Directory.Exists(logPath))
                Directory.CreateDirectory(logPath);
            // One file per local calendar day, and each call appends one timestamped line to it.
            File.AppendAllText(Path.Combine(logPath, DateTime.Now.ToString("yyyyMMdd") + ".txt"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
        }
    }
}
