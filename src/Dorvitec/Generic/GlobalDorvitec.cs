/*
 * Holds one process-wide switch, off by default and read through static access.
 */
namespace Dorvitec.Generic
{
    public class GlobalDorvitec
    {
        //是否使用会员系统：由调用程序设置
        public static bool VipMode = false;
    }
}
