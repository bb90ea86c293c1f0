/*
 * Enumerates three authentication kinds, each with an explicit integer value.
 */
using System.Windows.Forms;

namespace EvviLin
{
    public enum AuthenticationType
    { 
        /// <summary>
        /// Zero is also the default of an unassigned AuthenticationType.
        /// </summary>
        Supply = 0,
        Customer=1,
        Warehouse=2
    }
}
