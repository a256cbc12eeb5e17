/*
 * Drives PreferencesForm.Save, the static step behind the preferences window's OK, and checks what
 * PreferencesRegistry reads back from the registry afterwards. The constructor resets the
 * registry, loads every preference into PreferencesRegistry's static fields and sets
 * MainForm.ThisForm to null. Tests that change the UI culture put en-US back in a finally block,
 * because the culture stays on the thread after the test.
 */
using System.Globalization;
using System.Threading;
using CmTray;
using Xunit;

namespace CmTray.Tests
{
    /// <summary>
    /// The preferences window's OK, on the stand-in (which keeps the language and the proxy).
    /// </summary>
    public class PreferencesTests
    {
        /// <summary>
        /// Proxy settings used as input to Save and compared field by field against what Load reads
        /// back.
        /// </summary>
        static readonly PreferencesRegistry.ProxyConnectionParam oProxy = new PreferencesRegistry.ProxyConnectionParam
        {
            Server = "proxy.local", Port = "8080", Username = "me", Password = "pw"
        };

        public PreferencesTests()
        {
            TestRegistry.Reset();
            PreferencesRegistry.Load(PreferencesRegistry.PreferenceItem.PiAll);
            MainForm.ThisForm = null;
        }

        [Fact]
        public void OkSavesEveryPreference()
        {
            PreferencesRegistry.strUserId = "user@example.com";
            // A user id is stored first, so that the save below can be seen to clear it.
            PreferencesRegistry.Save(PreferencesRegistry.PreferenceItem.PiUserId);
            try
            {
                Assert.True(PreferencesForm.Save(false, false, "fr-CA", PreferencesRegistry.ConnectionWay.Proxy, oProxy));
                // Save applies the language to the thread's UI culture at once, besides storing
                // it.
                Assert.Equal("fr-CA", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            }

            // The statics are set to other values, so Load must overwrite each one from the
            // registry for the asserts to pass.
            PreferencesRegistry.bAskMeBackup = true;
            PreferencesRegistry.strCurrentLanguage = "en-US";
            PreferencesRegistry.oProxyParam = new PreferencesRegistry.ProxyConnectionParam();
            PreferencesRegistry.Load(PreferencesRegistry.PreferenceItem.PiAll);
            Assert.False(PreferencesRegistry.bRememberAccount);
            // With both flags false, the stored user id comes back as an empty string.
            Assert.Equal("", PreferencesRegistry.strUserId);
            Assert.False(PreferencesRegistry.bAskMeBackup);
            Assert.Equal("fr-CA", PreferencesRegistry.strCurrentLanguage);
            Assert.Equal(PreferencesRegistry.ConnectionWay.Proxy, PreferencesRegistry.nConnWay);
            Assert.Equal(oProxy, PreferencesRegistry.oProxyParam);
        }

        [Fact]
        public void AProxyWithoutServerOrNumericPortIsRefused()
        {
            // These are two copies of the good proxy: one with a server of a single space, and one
            // with a letter in the port.
            PreferencesRegistry.ProxyConnectionParam oNoServer = oProxy, oBadPort = oProxy;
            oNoServer.Server = " ";
            oBadPort.Port = "80a";
            Assert.False(PreferencesForm.Save(false, false, "en-US", PreferencesRegistry.ConnectionWay.Proxy, oNoServer));
            Assert.False(PreferencesForm.Save(false, false, "en-US", PreferencesRegistry.ConnectionWay.Proxy, oBadPort));
            // Refused saves write nothing, so Load still finds the defaults: backups asked for and
            // a direct connection.
            PreferencesRegistry.Load(PreferencesRegistry.PreferenceItem.PiAll);
            Assert.True(PreferencesRegistry.bAskMeBackup);
            Assert.Equal(PreferencesRegistry.ConnectionWay.Direct, PreferencesRegistry.nConnWay);

            // The port is checked only for a proxy.
            Assert.True(PreferencesForm.Save(true, false, "en-US", PreferencesRegistry.ConnectionWay.Direct, oBadPort));
        }
    
        [Fact]
        public void TheChosenLanguageIsTheOneTheResourcesSpeak()
        {
            try
            {
                // SetLanguage switches the culture the resources are read in, so resource strings
                // come back in Mexican Spanish.
                LanguagesManager.SetLanguage("es-MX");
                Assert.Equal("Dispositivo conectado", Properties.Resources.Device_connected);
                using (DevicesForm oForm = new DevicesForm())
                {
                    // A window opens in the chosen language, and an open one follows a switch.
                    Assert.Equal("Dispositivos", oForm.Text);
                    LanguagesManager.SetLanguage("fr-CA");
                    Assert.Equal("Appareil branché", Properties.Resources.Device_connected);
                    // RefreshResources reloads the open window's texts in the newly chosen
                    // language.
                    oForm.RefreshResources();
                    Assert.Equal("Appareils", oForm.Text);
                    PreferencesRegistry.Load(PreferencesRegistry.PreferenceItem.PiCurrentLanguage);
                    // SetLanguage also stores the choice as the CurrentLanguage preference.
                    Assert.Equal("fr-CA", PreferencesRegistry.strCurrentLanguage);
                    // A null language goes back to the English resources.
                    LanguagesManager.SetLanguage(null);
                    Assert.Equal("Device connected", Properties.Resources.Device_connected);
                    oForm.RefreshResources();
                    Assert.Equal("Devices", oForm.Text);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            }
        }
    }
}
