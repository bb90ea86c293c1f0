/*
 * A fixed-size, centred dialog with a message, a title and an error text that stays hidden until
 * asked for. The three string properties pass straight through to the label, the window title and
 * the text box, so they can be set before or after the form is shown. The details button grows the
 * window downward once to uncover the text box.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EvviLin
{
    /// <summary>Shows a message with a caption; the details button opens
    /// a read-only text-box holding the error text. </summary>
    public class ExceptionForm : Form
    {
        private Label lblMessage = new Label();
        private Button btnOK = new Button();
        private Button btnDetails = new Button();
        private TextBox txtError = new TextBox();

        public ExceptionForm()
        {
            // A height of 130 ends exactly where the text box begins, so the text box lies outside
            // the window until it is expanded.
            ClientSize = new Size(420, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            lblMessage.SetBounds(12, 12, 396, 60);
            btnOK.SetBounds(252, 90, 75, 25);
            btnOK.Text = "确定";
            // Under ShowDialog, this closes the dialog and returns OK.
            btnOK.DialogResult = DialogResult.OK;
            btnDetails.SetBounds(333, 90, 75, 25);
            btnDetails.Text = "详细信息";
            btnDetails.Click += (sender, e) => ShowDetails();
            txtError.SetBounds(12, 130, 396, 150);
            txtError.Multiline = true;
            txtError.ReadOnly = true;
            txtError.ScrollBars = ScrollBars.Both;
            txtError.Visible = false;

            Controls.AddRange(new Control[] { lblMessage, btnOK, btnDetails, txtError });
            // Pressing Enter acts as a click on OK.
            AcceptButton = btnOK;
        }

        public string MessageText
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        public string MessageCaption
        {
            get { return Text; }
            set { Text = value; }
        }

        public string ErrorText
        {
            get { return txtError.Text; }
            set { txtError.Text = value; }
        }

        //打开错误文本框
        private void ShowDetails()
        {
            // Disabling the button keeps the expansion to a single time.
            btnDetails.Enabled = false;
            // 292 = 130 (text box top) + 150 (its height) + 12 margin.
            ClientSize = new Size(420, 292);
            txtError.Visible = true;
        }
    }
}
