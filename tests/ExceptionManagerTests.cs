/*
 * Checks that ExceptionManager.ShowMessage shows a modal dialog with the caption, the message and
 * an error text that stays hidden until the details button is clicked. It also checks that the
 * error text is written to the day's log file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static EvviLin.Tests.TestData;

namespace EvviLin.Tests
{
    public class ExceptionManagerTests
    {
        [Fact]
        public void ShowMessageShowsTheDialogAndLogsTheErrorText()
        {
            // A new GUID makes the text unique, so the log check cannot pass on a line left by an
            // earlier run.
            string errorText = "System.Exception: 出错了 " + Guid.NewGuid();
            string caption = null, message = null, shownError = null;
            bool errorHidden = false;
            // The handler is armed before ShowMessage because the modal dialog blocks that call
            // until 确定 closes it.
            OnDialog(form =>
            {
                caption = form.Text;
                message = form.Controls.OfType<Label>().Single().Text;
                TextBox txtError = form.Controls.OfType<TextBox>().Single();
                errorHidden = !txtError.Visible;
                form.Controls.OfType<Button>().Single(b => b.Text == "详细信息").PerformClick();
                shownError = txtError.Visible ? txtError.Text : null;
                form.Controls.OfType<Button>().Single(b => b.Text == "确定").PerformClick();
            });

            ExceptionManager.ShowMessage("保存失败", "销售", errorText);

            Assert.Equal(new[] { "销售", "保存失败", errorText }, new[] { caption, message, shownError });
            Assert.True(errorHidden);
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", DateTime.Now.ToString("yyyyMMdd") + ".txt");
            Assert.Contains(errorText, File.ReadAllText(log));
        }
    }
}
