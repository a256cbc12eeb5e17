/*
 * Keeps the list of selectable UI languages and switches the app's language. SetLanguage passes
 * the culture id to GlobalManager.cmc and then sets the current thread's UI culture, after which
 * ApplyFormResources can reload an open form's resources in that culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace CmTray
{
    public static class LanguagesManager
    {
        public struct LanguageInfo
        {
            public string strId;            // RFC 3066:[language]-[region]
            public string strDescription;
        }
        /// <summary>
        /// Filled by Load, and each call appends three more entries.
        /// </summary>
        public static List<LanguageInfo> LangInfos = new List<LanguageInfo>();
        public static void Load()
        {
            // LanguageInfo is a struct, so each Add stores a copy and reusing oInfo leaves earlier
            // entries unchanged.
            LanguageInfo oInfo = new LanguageInfo();

            oInfo.strId = "en-US";
            oInfo.strDescription = "English (United States)";
            LangInfos.Add(oInfo);

            oInfo.strId = "es-MX";
            oInfo.strDescription = "Español (México)";
            LangInfos.Add(oInfo);

            oInfo.strId = "fr-CA";
            oInfo.strDescription = "Français (Canada)";
            LangInfos.Add(oInfo);
        }
        public static void SetLanguage(string strLanguage)
        {
            if (strLanguage == null)
                strLanguage = "en-US";
            // A failure in SetLang is only logged, and the thread culture below is still switched.
            try
            {
                GlobalManager.cmc.SetLang(strLanguage);
            }
            catch (System.Runtime.InteropServices.COMException oError)
            {
                MxLog.Error(oError.Message);
            }
            catch (System.Exception oError)
            {
                MxLog.Error(oError.Message);
            }
            // This runs outside the try, so an id that CultureInfo does not recognise throws to
            // the caller.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(strLanguage);
        }

        /// <summary>
        /// Re-applies a window's .resx in the current UI culture: each control by its name, then the
        /// window itself, which is not in its own Controls.
        /// </summary>
        public static void ApplyFormResources(Form oForm)
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(oForm.GetType());
            // Only the form's direct children are visited, not controls nested inside them.
            foreach (Control control in oForm.Controls)
            {
                resources.ApplyResources(control, control.Name);
            }
            resources.ApplyResources(oForm, "$this");
        }
    }

}// namespace CmTray
