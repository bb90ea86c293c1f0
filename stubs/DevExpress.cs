// 替身：DevExpress 控件（没有可用的软件包）。只有本库调用的成员，
// 由 WinForms 的 ComboBox 与 MessageBox 完成实际工作。
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Unlike the real ComboBoxEdit, this stub derives from the WinForms ComboBox.
    /// </summary>
    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties = new Repository.RepositoryItemComboBox(this);
        }

        public Repository.RepositoryItemComboBox Properties { get; private set; }
    }

    public class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemComboBox
    {
        public RepositoryItemComboBox() : this(new ComboBox())
        {
        }

        internal RepositoryItemComboBox(ComboBox owner)
        {
            Items = owner.Items;
        }

        public ComboBox.ObjectCollection Items { get; private set; }
    }
}
