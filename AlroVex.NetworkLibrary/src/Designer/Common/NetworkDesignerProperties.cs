/*
 * Keeps per-user designer options: how ping testers are auto-created for new network items, plus
 * two display switches. The ping choice is one enum, and the three bool properties each expose one
 * of its values. SaveProperties stores those bools, and LoadProperties rebuilds the enum from them
 * in a fixed order. NeedToCreatePingTester then decides, per component kind, whether a tester is
 * created.
 */
using System;
using Microsoft.Win32;
using AlroVex.NetworkLibrary.Designer.Common;

namespace AlroVex.NetworkLibrary.Designer.Common
{
    public class NetworkDesignerProperties
    {
        public enum AutoCreatePing
        {
            Always = 0,
            Custom = 1,
            None = 2
        }

        public NetworkDesignerProperties()
        {
            AutoCreatePingTester = AutoCreatePing.Always;
        }

        public AutoCreatePing AutoCreatePingTester
        {
            get;
            set;
        }

        public bool AutoCreatePingAlways
        {
            get
            {
                return AutoCreatePingTester == AutoCreatePing.Always;
            }
            // Setting false is ignored, so clearing one option never leaves the enum without a
            // choice; only setting another option to true changes it.
            set
            {
                if (value)
                    AutoCreatePingTester = AutoCreatePing.Always;
            }
        }

        public bool AutoCreatePingCustom
        {
            get
            {
                return AutoCreatePingTester == AutoCreatePing.Custom;
            }
            set
            {
                if (value)
                    AutoCreatePingTester = AutoCreatePing.Custom;
            }
        }

        public bool AutoCreatePingNone
        {
            get
            {
                return AutoCreatePingTester == AutoCreatePing.None;
            }
            set
            {
                if (value)
                    AutoCreatePingTester = AutoCreatePing.None;
            }
        }

        public bool ShowNetworkMessages
        {
            get;
            set;
        }

        public bool ShowNotificationIcon
        {
            get;
            set;
        }

        public void SaveProperties()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("Software")
                                                    .CreateSubKey("SelsaVia Software Labs")
                                                    .CreateSubKey("NetUtils")
                                                    .CreateSubKey("Options");
            RegistryKey designerKey = key.CreateSubKey("Designer");
            // Each bool is stored as its string form, such as "True", which LoadProperties reads
            // back with Convert.ToBoolean.
            designerKey.SetValue("AutoCreateAll", AutoCreatePingAlways.ToString());
            designerKey.SetValue("AutoCreateCustom", AutoCreatePingCustom.ToString());
            designerKey.SetValue("AutoCreateNone", AutoCreatePingNone.ToString());
            // A bool passed to SetValue is written as a string value, so it loads back through
            // Convert.ToBoolean as well.
            designerKey.SetValue("ShowNetworkMessages", ShowNetworkMessages);
            designerKey.SetValue("ShowNotificationIcon", ShowNotificationIcon);
        }

        public void LoadProperties()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("Software")
                                                    .CreateSubKey("SelsaVia Software Labs")
                                                    .CreateSubKey("NetUtils")
                                                    .CreateSubKey("Options");
            RegistryKey designerKey = key.CreateSubKey("Designer");
            // Order decides the result, because the false setters are no-ops and the last true
            // among All, Custom and None wins. With nothing stored, the defaults are false, true,
            // false, so the option becomes Custom and replaces the constructor's Always.
            AutoCreatePingAlways = Convert.ToBoolean(designerKey.GetValue("AutoCreateAll", false).ToString());
            AutoCreatePingCustom = Convert.ToBoolean(designerKey.GetValue("AutoCreateCustom", true).ToString());
            AutoCreatePingNone = Convert.ToBoolean(designerKey.GetValue("AutoCreateNone", false).ToString());
            // A conversion failure is swallowed, leaving the failing property and any after it at
            // their previous values.
            try
            {
                ShowNetworkMessages = Convert.ToBoolean(designerKey.GetValue("ShowNetworkMessages", "true"));
                ShowNotificationIcon = Convert.ToBoolean(designerKey.GetValue("ShowNotificationIcon", true));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Always gives true for every kind. Custom gives true only for Computer, Notebook, Server
        /// and WebServer, so a Server gets a tester. None, or Custom with any other kind, gives
        /// false.
        /// </summary>
        public bool NeedToCreatePingTester(ComponentKind componentKind)
        {
            if (AutoCreatePingAlways)
                return true;
            if (AutoCreatePingCustom)
                if (componentKind == ComponentKind.Computer || componentKind == ComponentKind.Notebook 
                    || componentKind == ComponentKind.Server || componentKind == ComponentKind.WebServer)
                    return true;
            return false;
        }
    }
}
