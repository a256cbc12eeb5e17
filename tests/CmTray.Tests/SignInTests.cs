/*
 * Tests sign-in and sign-out against the control. Each test starts from an emptied registry, a
 * freshly laid server folder and a plugged device, and binds the control to a hidden MessageWindow
 * so that its posted notifications can be awaited. The tests call LoginForm.Login directly, pump
 * until the matching WM_CMNOTIFY message arrives, and then check GlobalManager's login state, the
 * stored preferences or a MainForm's tray menu captions.
 */
using System;
using System.Windows.Forms;
using CmTray;
using Xunit;

namespace CmTray.Tests
{
    /// <summary>
    /// Signing in through LoginForm's path, and out through the tray menu, on the stand-in.
    /// </summary>
    public class SignInTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own window, and InitCmc
        /// gives its Handle to the control as the target for posted messages.
        /// </summary>
        readonly MessageWindow m_oWindow = new MessageWindow();

        public SignInTests()
        {
            // Registry and folders are cleared before the device is copied in, and InitCmc runs
            // last so the control starts on the fresh folders; Reset also empties the in-memory
            // device and backup lists.
            TestRegistry.Reset();
            TestRegistry.ResetFolders();
            TestRegistry.PlugDevice();
            GlobalManager.InitCmc(m_oWindow.Handle);
        }

        public void Dispose()
        {
            // The control is released before the window it posts to is disposed, the reverse of
            // the constructor's order.
            GlobalManager.UnInitCmc();
            m_oWindow.Dispose();
        }

        [Fact]
        public void SigningInStoresTheTokenRegistersTheDeviceAndRemembersTheAccount()
        {
            // A wrong password returns something other than ERR_NOERROR, and the control still
            // posts CM_LOGINMSG with lParam 0, so this wait both drains that message and checks
            // the failure.
            Assert.NotEqual(CMErrorCode.ERR_NOERROR, LoginForm.Login("user@example.com", "wrong", true));
            Assert.Equal(0, m_oWindow.WaitFor(GlobalConstants.WM_CMNOTIFY, GlobalConstants.CM_LOGINMSG));
            Assert.False(GlobalManager.IsLogined());

            Assert.Equal(CMErrorCode.ERR_NOERROR, LoginForm.Login(" user@example.com ", "secret", true));
            // WaitFor drops every message up to the one it finds, so the register message must
            // arrive after the login message for the second wait to succeed.
            Assert.Equal(1, m_oWindow.WaitFor(GlobalConstants.WM_CMNOTIFY, GlobalConstants.CM_LOGINMSG));
            Assert.Equal(1, m_oWindow.WaitFor(GlobalConstants.WM_CMNOTIFY, GlobalConstants.CM_REGISTERMSG));
            Assert.True(GlobalManager.IsLogined());

            // The in-memory id is blanked first, so the check below proves that Load reread it
            // from the registry rather than keeping what Login set.
            PreferencesRegistry.strUserId = "";
            PreferencesRegistry.Load(PreferencesRegistry.PreferenceItem.PiAll);
            Assert.True(PreferencesRegistry.bRememberAccount);
            // The spaces given around the name are gone once it is stored.
            Assert.Equal("user@example.com", PreferencesRegistry.strUserId);
            // Load yields the password as plain text, while the raw registry value below holds
            // bytes that do not contain it.
            Assert.Equal("secret", PreferencesRegistry.strPassword);
            // The remembered password is kept protected, not as its plain text.
            using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\Preferences"))
                Assert.DoesNotContain("secret", System.Text.Encoding.UTF8.GetString(Assert.IsType<byte[]>(rk.GetValue("Password"))));
        }

        [Fact]
        public void ADeviceOfAnotherAccountIsNotRegisteredAndAForgottenAccountIsCleared()
        {
            // The device description is rewritten with another serial; login still succeeds, but
            // the control posts CM_ERRORMSG, whose lParam is expected to be 7207.
            System.IO.File.WriteAllText(System.IO.Path.Combine(TestRegistry.strDevice, "device.txt"), "serial=SN-0002\nmodel=Road 500\nfirmware=1.0\n");
            Assert.Equal(CMErrorCode.ERR_NOERROR, LoginForm.Login("user@example.com", "secret", false));
            Assert.Equal(7207, m_oWindow.WaitFor(GlobalConstants.WM_CMNOTIFY, GlobalConstants.CM_ERRORMSG));
            // Signing in with remember set to false leaves no remembered account, so the flag
            // loads as false and the user id as empty.
            PreferencesRegistry.Load(PreferencesRegistry.PreferenceItem.PiAll);
            Assert.False(PreferencesRegistry.bRememberAccount);
            Assert.Equal("", PreferencesRegistry.strUserId);
        }

        [Fact]
        public void AnEmptyFieldSendsNothing()
        {
            Assert.Equal(LoginForm.nEmptyField, LoginForm.Login("user@example.com", "", true));
            // A name made only of spaces counts as empty, so blanks are judged after trimming.
            Assert.Equal(LoginForm.nEmptyField, LoginForm.Login("  ", "secret", true));
            // A one-second wait that times out shows that neither call reached the control.
            Assert.Throws<TimeoutException>(() => m_oWindow.WaitFor(GlobalConstants.WM_CMNOTIFY, GlobalConstants.CM_LOGINMSG, 1));
            Assert.False(GlobalManager.IsLogined());
        }

        [Fact]
        public void LogoutTurnsTheMenuBackToLogin()
        {
            LoginForm.Login("user@example.com", "secret", false);
            MainForm oMain = new MainForm();
            try
            {
                // The menu items are private fields, read by reflection under their field names.
                ToolStripMenuItem tsmiLoginout = TestRegistry.Field<ToolStripMenuItem>(oMain, "tsmiLoginout");
                ToolStripMenuItem tsmiVisit = TestRegistry.Field<ToolStripMenuItem>(oMain, "tsmiVisitValnotix");
                oMain.UpdateTrayMenuName();
                Assert.Equal("Logout", tsmiLoginout.Text);
                Assert.Equal("My account", tsmiVisit.Text);

                // PerformClick runs the Click handler synchronously, so the signed-out state can
                // be checked right after it.
                tsmiLoginout.PerformClick();
                Assert.False(GlobalManager.IsLogined());
                oMain.UpdateTrayMenuName();
                Assert.Equal("Login", tsmiLoginout.Text);
                Assert.Equal("Visit Valnotix", tsmiVisit.Text);
            }
            finally
            {
                // Called in finally so that a failed assertion still hides the tray icon and
                // disposes the form.
                TestRegistry.CloseMainForm(oMain);
            }
        }
    }
}
