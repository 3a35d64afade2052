/*
 * Appends each message as one line to a file in the installation folder, creating the file on
 * first use.
 */
using System;
using System.Windows.Forms;

using System.IO;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {

        private void WriteAdIntegrationLog(String message)
        {
            // Any failure is swallowed, so the caller never sees an error from logging.
            try
            {
                // For Advertising Integration   
                StreamWriter log;
                FileStream fs = null;
                FileInfo logFileInfo;
                // No separator is inserted, so strInstallationPath must already end with one.
                string logFilePath = strInstallationPath + "PSTConv_AdInt.dat";

                logFileInfo = new FileInfo(logFilePath);
                // An existing file is opened for appending, so earlier lines are kept.
                if (!logFileInfo.Exists)
                {
                    fs = logFileInfo.Create();
                }
                else
                {
                    fs = new FileStream(logFilePath, FileMode.Append);
                }
                log = new StreamWriter(fs);
                log.WriteLine(message);
                log.Close();
            }
            catch (Exception ex)
            {

            }
        }

    }

}
