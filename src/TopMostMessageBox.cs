using System.Drawing;
using System.Windows.Forms;

namespace PSTConverterWizard
{
    /// <summary>
    /// A message box owned by a top-most form, so it shows above every window even when it is
    /// raised from the conversion thread.
    /// </summary>
    internal static class TopMostMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            using (Form topMostForm = new Form())
            {
                topMostForm.Size = new Size(1, 1);

                topMostForm.StartPosition = FormStartPosition.Manual;

                topMostForm.ShowInTaskbar = false;

                topMostForm.TopMost = true;

                topMostForm.Show();

                return MessageBox.Show(topMostForm, text, caption, buttons);
            }
        }
    }
}
