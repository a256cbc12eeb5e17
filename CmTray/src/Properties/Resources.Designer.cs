namespace CmTray.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx, looked up in the current UI culture.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("CmTray.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>The tray icon.</summary>
        internal static global::System.Drawing.Icon CmTray
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("CmTray", resourceCulture); }
        }

        /// <summary>Activating purchased maps: </summary>
        internal static string Activation_Activating_purchased
        {
            get { return ResourceManager.GetString("Activation_Activating_purchased", resourceCulture); }
        }
        /// <summary>No purchased maps were found for this account.</summary>
        internal static string Activation_No_purchased
        {
            get { return ResourceManager.GetString("Activation_No_purchased", resourceCulture); }
        }
        /// <summary>{0}: activation failed</summary>
        internal static string Activation_failed
        {
            get { return ResourceManager.GetString("Activation_failed", resourceCulture); }
        }
        /// <summary>{0}: activated</summary>
        internal static string Activation_successful
        {
            get { return ResourceManager.GetString("Activation_successful", resourceCulture); }
        }
        /// <summary>Alert</summary>
        internal static string Alert
        {
            get { return ResourceManager.GetString("Alert", resourceCulture); }
        }
        /// <summary>The map could not be authorized.</summary>
        internal static string Authorize_map_failure
        {
            get { return ResourceManager.GetString("Authorize_map_failure", resourceCulture); }
        }
        /// <summary>The backup failed. Please check that the device is connected.</summary>
        internal static string Backup_failed
        {
            get { return ResourceManager.GetString("Backup_failed", resourceCulture); }
        }
        /// <summary>Remove the selected backup?</summary>
        internal static string Backup_remove_tip
        {
            get { return ResourceManager.GetString("Backup_remove_tip", resourceCulture); }
        }
        /// <summary>Do you want to back up the connected device now?</summary>
        internal static string Backup_tip
        {
            get { return ResourceManager.GetString("Backup_tip", resourceCulture); }
        }
        /// <summary>Error communicating with the device.</summary>
        internal static string BelnotiaPND_Error_communicating_with_receiver
        {
            get { return ResourceManager.GetString("BelnotiaPND_Error_communicating_with_receiver", resourceCulture); }
        }
        /// <summary>Error removing the device.</summary>
        internal static string BelnotiaPND_Error_removing_receiver
        {
            get { return ResourceManager.GetString("BelnotiaPND_Error_removing_receiver", resourceCulture); }
        }
        /// <summary>Error unzipping the files.</summary>
        internal static string BelnotiaPND_Error_unzipping_files
        {
            get { return ResourceManager.GetString("BelnotiaPND_Error_unzipping_files", resourceCulture); }
        }
        /// <summary>This update is for another device.</summary>
        internal static string BelnotiaPND_Incorrect_receiver
        {
            get { return ResourceManager.GetString("BelnotiaPND_Incorrect_receiver", resourceCulture); }
        }
        /// <summary>Insufficient hard drive space.</summary>
        internal static string BelnotiaPND_Insufficient_hard_drive_space
        {
            get { return ResourceManager.GetString("BelnotiaPND_Insufficient_hard_drive_space", resourceCulture); }
        }
        /// <summary>The device's battery is too low to update.</summary>
        internal static string BelnotiaPND_Low_power
        {
            get { return ResourceManager.GetString("BelnotiaPND_Low_power", resourceCulture); }
        }
        /// <summary>Not connected to the Internet.</summary>
        internal static string BelnotiaPND_Not_connected_to_internet
        {
            get { return ResourceManager.GetString("BelnotiaPND_Not_connected_to_internet", resourceCulture); }
        }
        /// <summary>The device was not detected.</summary>
        internal static string BelnotiaPND_Receiver_not_detected
        {
            get { return ResourceManager.GetString("BelnotiaPND_Receiver_not_detected", resourceCulture); }
        }
        /// <summary>The update failed.</summary>
        internal static string BelnotiaPND_Update_fail
        {
            get { return ResourceManager.GetString("BelnotiaPND_Update_fail", resourceCulture); }
        }
        /// <summary>The device component failed to start.</summary>
        internal static string BelnotiaPND_dll_failed_to_init
        {
            get { return ResourceManager.GetString("BelnotiaPND_dll_failed_to_init", resourceCulture); }
        }
        /// <summary>Date</summary>
        internal static string Date
        {
            get { return ResourceManager.GetString("Date", resourceCulture); }
        }
        /// <summary>Device</summary>
        internal static string Device
        {
            get { return ResourceManager.GetString("Device", resourceCulture); }
        }
        /// <summary>Device Profile</summary>
        internal static string Device_Profile
        {
            get { return ResourceManager.GetString("Device_Profile", resourceCulture); }
        }
        /// <summary>Device connected</summary>
        internal static string Device_connected
        {
            get { return ResourceManager.GetString("Device_connected", resourceCulture); }
        }
        /// <summary>Device disconnected</summary>
        internal static string Device_disconnected
        {
            get { return ResourceManager.GetString("Device_disconnected", resourceCulture); }
        }
        /// <summary>There is not enough disk space to download the update.</summary>
        internal static string Disk_low
        {
            get { return ResourceManager.GetString("Disk_low", resourceCulture); }
        }
        /// <summary>Downloading updates...</summary>
        internal static string Downloading_Updates
        {
            get { return ResourceManager.GetString("Downloading_Updates", resourceCulture); }
        }
        /// <summary>A login error was encountered.</summary>
        internal static string Error_A_login_error_encounter
        {
            get { return ResourceManager.GetString("Error_A_login_error_encounter", resourceCulture); }
        }
        /// <summary>A server error was encountered.</summary>
        internal static string Error_A_server_error_encounter
        {
            get { return ResourceManager.GetString("Error_A_server_error_encounter", resourceCulture); }
        }
        /// <summary>An unexpected error occurred during authentication.</summary>
        internal static string Error_An_unexpected_error_during_auth
        {
            get { return ResourceManager.GetString("Error_An_unexpected_error_during_auth", resourceCulture); }
        }
        /// <summary>An unexpected error was encountered.</summary>
        internal static string Error_An_unexpected_error_encounter
        {
            get { return ResourceManager.GetString("Error_An_unexpected_error_encounter", resourceCulture); }
        }
        /// <summary>Authentication failed.</summary>
        internal static string Error_Authentication_Failed
        {
            get { return ResourceManager.GetString("Error_Authentication_Failed", resourceCulture); }
        }
        /// <summary>The server answered in an incorrect format.</summary>
        internal static string Error_Incorrect_XML_format
        {
            get { return ResourceManager.GetString("Error_Incorrect_XML_format", resourceCulture); }
        }
        /// <summary>Invalid partner key.</summary>
        internal static string Error_Invalid_partner_key
        {
            get { return ResourceManager.GetString("Error_Invalid_partner_key", resourceCulture); }
        }
        /// <summary>This device's serial number is already registered to another account.</summary>
        internal static string Error_Serial_number_already_register
        {
            get { return ResourceManager.GetString("Error_Serial_number_already_register", resourceCulture); }
        }
        /// <summary>Folder</summary>
        internal static string Folder
        {
            get { return ResourceManager.GetString("Folder", resourceCulture); }
        }
        /// <summary>Installing updates...</summary>
        internal static string Installing_Updates
        {
            get { return ResourceManager.GetString("Installing_Updates", resourceCulture); }
        }
        /// <summary>Login</summary>
        internal static string Login
        {
            get { return ResourceManager.GetString("Login", resourceCulture); }
        }
        /// <summary>Login failed</summary>
        internal static string Login_failed
        {
            get { return ResourceManager.GetString("Login_failed", resourceCulture); }
        }
        /// <summary>Login successful</summary>
        internal static string Login_successful
        {
            get { return ResourceManager.GetString("Login_successful", resourceCulture); }
        }
        /// <summary>Logout</summary>
        internal static string Logout
        {
            get { return ResourceManager.GetString("Logout", resourceCulture); }
        }
        /// <summary>The map update has completed.</summary>
        internal static string Map_update_has_completed
        {
            get { return ResourceManager.GetString("Map_update_has_completed", resourceCulture); }
        }
        /// <summary>My account</summary>
        internal static string MyAccount
        {
            get { return ResourceManager.GetString("MyAccount", resourceCulture); }
        }
        /// <summary>New updates available, click to detail</summary>
        internal static string New_updates_available_click_to_detail
        {
            get { return ResourceManager.GetString("New_updates_available_click_to_detail", resourceCulture); }
        }
        /// <summary>No updates available</summary>
        internal static string No_updates_available
        {
            get { return ResourceManager.GetString("No_updates_available", resourceCulture); }
        }
        /// <summary>Please plug in the device</summary>
        internal static string Please_Plug_In_Device
        {
            get { return ResourceManager.GetString("Please_Plug_In_Device", resourceCulture); }
        }
        /// <summary>Profile name</summary>
        internal static string Profile_name
        {
            get { return ResourceManager.GetString("Profile_name", resourceCulture); }
        }
        /// <summary>Remove the selected device profiles?</summary>
        internal static string Profile_remove_tip
        {
            get { return ResourceManager.GetString("Profile_remove_tip", resourceCulture); }
        }
        /// <summary>The device could not be registered.</summary>
        internal static string Registration_fail
        {
            get { return ResourceManager.GetString("Registration_fail", resourceCulture); }
        }
        /// <summary>The device has been registered to your account.</summary>
        internal static string Registration_successful
        {
            get { return ResourceManager.GetString("Registration_successful", resourceCulture); }
        }
        /// <summary>The restore failed.</summary>
        internal static string Restore_Failed
        {
            get { return ResourceManager.GetString("Restore_Failed", resourceCulture); }
        }
        /// <summary>Restore the selected backup onto the connected device? Its current content will be replaced.</summary>
        internal static string Restore_tip
        {
            get { return ResourceManager.GetString("Restore_tip", resourceCulture); }
        }
        /// <summary>Restored successfully.</summary>
        internal static string Restored_successfully
        {
            get { return ResourceManager.GetString("Restored_successfully", resourceCulture); }
        }
        /// <summary>Please insert the SD card into the device.</summary>
        internal static string SD_card_needs_to_be_inserted
        {
            get { return ResourceManager.GetString("SD_card_needs_to_be_inserted", resourceCulture); }
        }
        /// <summary>Serial number</summary>
        internal static string Serial_number
        {
            get { return ResourceManager.GetString("Serial_number", resourceCulture); }
        }
        /// <summary>Unzipping updates...</summary>
        internal static string Unzipping_Updates
        {
            get { return ResourceManager.GetString("Unzipping_Updates", resourceCulture); }
        }
        /// <summary>Checking for updates...</summary>
        internal static string Update_check_now
        {
            get { return ResourceManager.GetString("Update_check_now", resourceCulture); }
        }
        /// <summary>Update completed</summary>
        internal static string Update_completed_success
        {
            get { return ResourceManager.GetString("Update_completed_success", resourceCulture); }
        }
        /// <summary>The device's software must be updated before these maps can be installed. Update it now?</summary>
        internal static string Update_is_required_when_update_maps
        {
            get { return ResourceManager.GetString("Update_is_required_when_update_maps", resourceCulture); }
        }
        /// <summary>The update was successful. Please unplug and restart the device.</summary>
        internal static string Update_successful_and_restart_device
        {
            get { return ResourceManager.GetString("Update_successful_and_restart_device", resourceCulture); }
        }
        /// <summary>Do not unplug the device while it is being updated. Continue?</summary>
        internal static string Update_warning
        {
            get { return ResourceManager.GetString("Update_warning", resourceCulture); }
        }
        /// <summary>Valnotix Content Manager</summary>
        internal static string Valnotix_Content_Manager
        {
            get { return ResourceManager.GetString("Valnotix_Content_Manager", resourceCulture); }
        }
        /// <summary>Valnotix Content Manager Updates</summary>
        internal static string Valnotix_Content_Manager_Updates
        {
            get { return ResourceManager.GetString("Valnotix_Content_Manager_Updates", resourceCulture); }
        }
        /// <summary>Visit Valnotix</summary>
        internal static string Visit_Valnotix
        {
            get { return ResourceManager.GetString("Visit_Valnotix", resourceCulture); }
        }
        /// <summary>Please enter your e-mail address and password.</summary>
        internal static string Login_empty_field
        {
            get { return ResourceManager.GetString("Login_empty_field", resourceCulture); }
        }
        /// <summary>The profile name is empty or already used by another device.</summary>
        internal static string Profile_name_invalid
        {
            get { return ResourceManager.GetString("Profile_name_invalid", resourceCulture); }
        }
        /// <summary>Please enter the proxy server and a numeric port.</summary>
        internal static string Proxy_invalid
        {
            get { return ResourceManager.GetString("Proxy_invalid", resourceCulture); }
        }
        /// <summary>{0} seconds left</summary>
        internal static string Seconds_left
        {
            get { return ResourceManager.GetString("Seconds_left", resourceCulture); }
        }
        /// <summary>Version {0}</summary>
        internal static string Version
        {
            get { return ResourceManager.GetString("Version", resourceCulture); }
        }
        /// <summary>Item</summary>
        internal static string Item
        {
            get { return ResourceManager.GetString("Item", resourceCulture); }
        }
        /// <summary>Installed</summary>
        internal static string Installed_version
        {
            get { return ResourceManager.GetString("Installed_version", resourceCulture); }
        }
        /// <summary>New</summary>
        internal static string New_version
        {
            get { return ResourceManager.GetString("New_version", resourceCulture); }
        }
        /// <summary>Size</summary>
        internal static string Size
        {
            get { return ResourceManager.GetString("Size", resourceCulture); }
        }
    }
}
