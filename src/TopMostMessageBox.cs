using System;
using System.Drawing;
using System.Windows.Forms;

namespace PSTConverterWizard
{
    /// <summary>
    /// A message box owned by a top-most form, so it shows above every window. Called from the
    /// conversion thread, it is shown on the thread of the program's open window.
    /// </summary>
    internal static class TopMostMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            if (Application.OpenForms.Count > 0 && Application.OpenForms[0].InvokeRequired)

                return (DialogResult)Application.OpenForms[0].Invoke(new Func<DialogResult>(() => Show(text, caption, buttons)));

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
