using System.Windows.Forms;
using Torvoza.Eip.LanguageManager;
using Torvoza.Common.GenericCommon;
using Torvoza.Common;

namespace EvviLin
{
    public enum AuthenticationType
    { 
        Supply = 0,
        Customer=1,
        Warehouse=2
    }
}
