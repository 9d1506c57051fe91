namespace QuareDor.Console
{
    public sealed partial class MainWindow : global::Microsoft.UI.Xaml.Window, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {

        /// <summary>
        /// MainWindow_obj1_Bindings
        /// </summary>
        private partial class MainWindow_obj1_Bindings: global::Microsoft.UI.Xaml.Markup.IComponentConnector, IMainWindow_Bindings
        {
            private void Update_Vm(global::QuareDor.Console.ViewModels.MainViewModel obj, int phase)
            {
                bindingsTracking.UpdateChildListeners_Vm(obj);
                if (obj != null)
                {
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_Status(obj.Status, phase);
                        Update_Vm_SessionAgent(obj.SessionAgent, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_UpdateClientNowCommand(obj.UpdateClientNowCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_AllowWindowsUpdate(obj.AllowWindowsUpdate, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_WindowsUpdateCommand(obj.WindowsUpdateCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_Output(obj.Output, phase);
                        Update_Vm_SessionNotes(obj.SessionNotes, phase);
                        Update_Vm_PackageId(obj.PackageId, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_SoftwareCommand(obj.SoftwareCommand, phase);
                        Update_Vm_SoftwareAdminCommand(obj.SoftwareAdminCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_ElevatedReady(obj.ElevatedReady, phase);
                        Update_Vm_ElevatedText(obj.ElevatedText, phase);
                        Update_Vm_CommandsUnlocked(obj.CommandsUnlocked, phase);
                        Update_Vm_FilePath(obj.FilePath, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_FileEntries(obj.FileEntries, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_SelectedFile(obj.SelectedFile, phase);
                        Update_Vm_FileStatus(obj.FileStatus, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_FilesRootsCommand(obj.FilesRootsCommand, phase);
                        Update_Vm_FilesUpCommand(obj.FilesUpCommand, phase);
                        Update_Vm_FilesRefreshCommand(obj.FilesRefreshCommand, phase);
                        Update_Vm_DownloadSelectedCommand(obj.DownloadSelectedCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_UnlockPassword(obj.UnlockPassword, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_UnlockCommand(obj.UnlockCommand, phase);
                        Update_Vm_Scripts(obj.Scripts, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_SelectedScript(obj.SelectedScript, phase);
                        Update_Vm_Command(obj.Command, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_History(obj.History, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_CommandEntryEnabled(obj.CommandEntryEnabled, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_ExecuteCommand(obj.ExecuteCommand, phase);
                        Update_Vm_CancelCommandCommand(obj.CancelCommandCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_UnlockMessage(obj.UnlockMessage, phase);
                        Update_Vm_UsePowerShell(obj.UsePowerShell, phase);
                        Update_Vm_ElevatedMode(obj.ElevatedMode, phase);
                        Update_Vm_ChatInput(obj.ChatInput, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_SendChatCommand(obj.SendChatCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_ChatLog(obj.ChatLog, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_EndCommand(obj.EndCommand, phase);
                        Update_Vm_TogglePrivacyCommand(obj.TogglePrivacyCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_PrivacyOn(obj.PrivacyOn, phase);
                        Update_Vm_PrivacyAvailable(obj.PrivacyAvailable, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_ToggleSoundCommand(obj.ToggleSoundCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_SoundOn(obj.SoundOn, phase);
                        Update_Vm_SoundAvailable(obj.SoundAvailable, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_StartRdpCommand(obj.StartRdpCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_QualityName(obj.QualityName, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_SetQualityCommand(obj.SetQualityCommand, phase);
                        Update_Vm_CopyFromRemoteCommand(obj.CopyFromRemoteCommand, phase);
                        Update_Vm_QuickCommand(obj.QuickCommand, phase);
                        Update_Vm_SendKeysCommand(obj.SendKeysCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_SessionMachine(obj.SessionMachine, phase);
                        Update_Vm_FeaturesText(obj.FeaturesText, phase);
                        Update_Vm_ConnectionText(obj.ConnectionText, phase);
                        Update_Vm_LicenseWarning(obj.LicenseWarning, phase);
                        Update_Vm_UpdateAvailable(obj.UpdateAvailable, phase);
                        Update_Vm_UpdateText(obj.UpdateText, phase);
                        Update_Vm_HasRecentSessions(obj.HasRecentSessions, phase);
                        Update_Vm_PendingUnattended(obj.PendingUnattended, phase);
                        Update_Vm_Code(obj.Code, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_SubmitCodeCommand(obj.SubmitCodeCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_UnattendedPassword(obj.UnattendedPassword, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_SubmitPasswordCommand(obj.SubmitPasswordCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_MachineId(obj.MachineId, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_RecentSessions(obj.RecentSessions, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_Reason(obj.Reason, phase);
                        Update_Vm_Unattended(obj.Unattended, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_RequestCommand(obj.RequestCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_ReqControl(obj.ReqControl, phase);
                        Update_Vm_ReqCommands(obj.ReqCommands, phase);
                        Update_Vm_ReqSoftware(obj.ReqSoftware, phase);
                        Update_Vm_ReqRdp(obj.ReqRdp, phase);
                        Update_Vm_ReqWindowsUpdate(obj.ReqWindowsUpdate, phase);
                        Update_Vm_ReqChat(obj.ReqChat, phase);
                        Update_Vm_ReqFiles(obj.ReqFiles, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_InstallUpdateCommand(obj.InstallUpdateCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_TechName(obj.TechName, phase);
                        Update_Vm_LicenseText(obj.LicenseText, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_VisibleAgents(obj.VisibleAgents, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_VisibleCount(obj.VisibleCount, phase);
                        Update_Vm_HasHelpRequest(obj.HasHelpRequest, phase);
                        Update_Vm_HelpRequestText(obj.HelpRequestText, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_TakeHelpCommand(obj.TakeHelpCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_Filter(obj.Filter, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_RefreshCommand(obj.RefreshCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_ClientsSummary(obj.ClientsSummary, phase);
                        Update_Vm_ServerUrl(obj.ServerUrl, phase);
                        Update_Vm_Token(obj.Token, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_SignInCommand(obj.SignInCommand, phase);
                        Update_Vm_SignInPasskeyCommand(obj.SignInPasskeyCommand, phase);
                        Update_Vm_PasskeyAvailable(obj.PasskeyAvailable, phase);
                        Update_Vm_SignInBrowserCommand(obj.SignInBrowserCommand, phase);
                        Update_Vm_StopReconnectCommand(obj.StopReconnectCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_Busy(obj.Busy, phase);
                        Update_Vm_LinkServerToConfirm(obj.LinkServerToConfirm, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_AcceptLinkServerCommand(obj.AcceptLinkServerCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_UntrustedFingerprint(obj.UntrustedFingerprint, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Vm_TrustCertificateCommand(obj.TrustCertificateCommand, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_TrustedCerts(obj.TrustedCerts, phase);
                        Update_Vm_PartnerName(obj.PartnerName, phase);
                    }
                }
                else
                {
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        UpdateFallback_Vm_SessionAgent(phase);
                    }
                }
            }
            private void Update_Vm_Status(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                            XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj6, obj, null);
                }
            }
            private void Update_Vm_SessionAgent(global::QuareDor.Console.Protocol.AgentInfo obj, int phase)
            {
                if (obj != null)
                {
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Vm_SessionAgent_LocalNote(obj.LocalNote, phase);
                        Update_Vm_SessionAgent_BatteryText(obj.BatteryText, phase);
                        Update_Vm_SessionAgent_LastUpdateText(obj.LastUpdateText, phase);
                        Update_Vm_SessionAgent_BitLockerText(obj.BitLockerText, phase);
                        Update_Vm_SessionAgent_BitLockerSeverity(obj.BitLockerSeverity, phase);
                        Update_Vm_SessionAgent_FirewallText(obj.FirewallText, phase);
                        Update_Vm_SessionAgent_FirewallSeverity(obj.FirewallSeverity, phase);
                        Update_Vm_SessionAgent_DefenderText(obj.DefenderText, phase);
                        Update_Vm_SessionAgent_DefenderSeverity(obj.DefenderSeverity, phase);
                        Update_Vm_SessionAgent_RebootText(obj.RebootText, phase);
                        Update_Vm_SessionAgent_RebootSeverity(obj.RebootSeverity, phase);
                        Update_Vm_SessionAgent_SerialText(obj.SerialText, phase);
                        Update_Vm_SessionAgent_ModelText(obj.ModelText, phase);
                        Update_Vm_SessionAgent_UserText(obj.UserText, phase);
                        Update_Vm_SessionAgent_IpsText(obj.IpsText, phase);
                        Update_Vm_SessionAgent_UptimeText(obj.UptimeText, phase);
                        Update_Vm_SessionAgent_OsText(obj.OsText, phase);
                        Update_Vm_SessionAgent_CpuText(obj.CpuText, phase);
                        Update_Vm_SessionAgent_RamText(obj.RamText, phase);
                        Update_Vm_SessionAgent_DiskList(obj.DiskList, phase);
                        Update_Vm_SessionAgent_NoteText(obj.NoteText, phase);
                        Update_Vm_SessionAgent_UpdateText(obj.UpdateText, phase);
                    }
                }
                else
                {
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        UpdateFallback_Vm_SessionAgent_LocalNote(phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        UpdateFallback_Vm_SessionAgent_NoteText(phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        UpdateFallback_Vm_SessionAgent_UpdateText(phase);
                    }
                }
                if (obj != null)
                {
                    Update_QuareDor_Console_UiHelpers_M_ShowNoInventory_1310270406(phase);
                    Update_QuareDor_Console_UiHelpers_M_ShowInventory_1310270406(phase);
                }
                else
                {
                    UpdateFallback_QuareDor_Console_UiHelpers_M_ShowNoInventory_1310270406(phase);
                    UpdateFallback_QuareDor_Console_UiHelpers_M_ShowInventory_1310270406(phase);
                }
            }
            private void Update_Vm_SessionAgent_LocalNote(global::System.String obj, int phase)
            {
                if (obj != null)
                {
                    Update_QuareDor_Console_UiHelpers_M_ShowText_2146272604(phase);
                }
                else
                {
                    UpdateFallback_QuareDor_Console_UiHelpers_M_ShowText_2146272604(phase);
                }
            }
            private void Update_QuareDor_Console_UiHelpers_M_ShowText_2146272604(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_ShowText_2146272604"] = Invoke_QuareDor_Console_UiHelpers_M_ShowText_2146272604;
                }
            }
            private void Update_QuareDor_Console_UiHelpers_M_ShowNoInventory_1310270406(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_ShowNoInventory_1310270406"] = Invoke_QuareDor_Console_UiHelpers_M_ShowNoInventory_1310270406;
                }
            }
            private void Update_QuareDor_Console_UiHelpers_M_ShowInventory_1310270406(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_ShowInventory_1310270406"] = Invoke_QuareDor_Console_UiHelpers_M_ShowInventory_1310270406;
                }
            }
            private void Update_Vm_SessionAgent_BatteryText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj26, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_LastUpdateText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj27, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_BitLockerText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj28, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_BitLockerSeverity(global::System.Int32 obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_SeverityBrush_1957736358(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_SeverityBrush_1957736358(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_SeverityBrush_1957736358"] = Invoke_QuareDor_Console_UiHelpers_M_SeverityBrush_1957736358;
                }
            }
            private void Update_Vm_SessionAgent_FirewallText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj29, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_FirewallSeverity(global::System.Int32 obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_SeverityBrush_4096556190(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_SeverityBrush_4096556190(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_SeverityBrush_4096556190"] = Invoke_QuareDor_Console_UiHelpers_M_SeverityBrush_4096556190;
                }
            }
            private void Update_Vm_SessionAgent_DefenderText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj30, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_DefenderSeverity(global::System.Int32 obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_SeverityBrush_1387909468(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_SeverityBrush_1387909468(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_SeverityBrush_1387909468"] = Invoke_QuareDor_Console_UiHelpers_M_SeverityBrush_1387909468;
                }
            }
            private void Update_Vm_SessionAgent_RebootText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj31, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_RebootSeverity(global::System.Int32 obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_SeverityBrush_3898961524(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_SeverityBrush_3898961524(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_SeverityBrush_3898961524"] = Invoke_QuareDor_Console_UiHelpers_M_SeverityBrush_3898961524;
                }
            }
            private void Update_Vm_SessionAgent_SerialText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj32, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_ModelText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj33, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_UserText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj34, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_IpsText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj35, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_UptimeText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj36, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_OsText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj37, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_CpuText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj38, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_RamText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj39, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_DiskList(global::System.Collections.Generic.List<global::QuareDor.Console.Protocol.DiskInfo> obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                            XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(this.obj40, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_NoteText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj46, obj, null);
                }
            }
            private void Update_Vm_SessionAgent_UpdateText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj47, obj, null);
                }
            }
            private void Update_Vm_UpdateClientNowCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj48, obj, null);
                }
            }
            private void Update_Vm_AllowWindowsUpdate(global::System.Boolean obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_Not_1687170802(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_Not_1687170802(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_Not_1687170802"] = Invoke_QuareDor_Console_UiHelpers_M_Not_1687170802;
                }
            }
            private void Update_Vm_WindowsUpdateCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<global::System.String> obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj50, obj, null);

 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj51, obj, null);

 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj52, obj, null);
                }
            }
            private void Update_Vm_Output(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj53, obj, null);

 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj55, obj, null);

 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj83, obj, null);
                }
            }
            private void Update_Vm_SessionNotes(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBox_Text(this.obj54, obj, null);
                }
            }
            private void Update_Vm_PackageId(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBox_Text(this.obj56, obj, null);
                }
            }
            private void Update_Vm_SoftwareCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<global::System.String> obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj57, obj, null);

 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj58, obj, null);

 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj62, obj, null);

 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj63, obj, null);

 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj64, obj, null);
                }
            }
            private void Update_Vm_SoftwareAdminCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<global::System.String> obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj59, obj, null);

 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj60, obj, null);
                }
            }
            private void Update_Vm_ElevatedReady(global::System.Boolean obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(this.obj59, obj);

 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(this.obj60, obj);

 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(this.obj101, obj);
                }
            }
            private void Update_Vm_ElevatedText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj61, obj, null);

 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj102, obj, null);
                }
            }
            private void Update_Vm_CommandsUnlocked(global::System.Boolean obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_ShowNot_2299441179(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_ShowNot_2299441179(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_ShowNot_2299441179"] = Invoke_QuareDor_Console_UiHelpers_M_ShowNot_2299441179;
                }
            }
            private void Update_Vm_FilePath(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBox_Text(this.obj66, obj, null);
                }
            }
            private void Update_Vm_FileEntries(global::System.Collections.ObjectModel.ObservableCollection<global::QuareDor.Console.Protocol.FileEntry> obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(this.obj67, obj, null);
                }
            }
            private void Update_Vm_SelectedFile(global::QuareDor.Console.Protocol.FileEntry obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                            XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_Selector_SelectedItem(this.obj67, obj, null);
                }
            }
            private void Update_Vm_FileStatus(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj68, obj, null);
                }
            }
            private void Update_Vm_FilesRootsCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj75, obj, null);
                }
            }
            private void Update_Vm_FilesUpCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
 
                                XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj76, obj, null);
                }
            }
        }
    }
}
