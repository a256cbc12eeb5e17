using System;
using System.Windows.Forms;

namespace CmTray
{
    static class Program
    {
        /// <summary>
        /// One copy only: a second start ends at once. The control gets the main form's handle,
        /// to which it posts its messages.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (GlobalManager.IsRunning())
            {
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            GlobalManager.Init();
            LanguagesManager.SetLanguage(PreferencesRegistry.strCurrentLanguage);

            MainForm xMainForm = new MainForm();
            GlobalManager.InitCmc(xMainForm.Handle);
            Application.Run(xMainForm);
            GlobalManager.UnInitCmc();
        }
    }
}
