#pragma warning disable 1591

namespace QuareDor.Console
{
    partial class MainWindow : global::Microsoft.UI.Xaml.Window
    {
        private partial class MainWindow_obj1_Bindings : global::Microsoft.UI.Xaml.Markup.IComponentConnector, IMainWindow_Bindings
        {
            private void Update_Vm_FilesRefreshCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj77, obj, null);
                }
            }
            private void Update_Vm_DownloadSelectedCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj78, obj, null);
                }
            }
            private void Update_Vm_UnlockPassword(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_PasswordBox_Password(obj80, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_PasswordBox_Password(obj103, obj, null);
                }
            }
            private void Update_Vm_UnlockCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj81, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj104, obj, null);
                }
            }
            private void Update_Vm_Scripts(global::System.Collections.ObjectModel.ObservableCollection<global::QuareDor.Console.Services.ScriptItem> obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(obj84, obj, null);
                }
            }
            private void Update_Vm_SelectedScript(global::QuareDor.Console.Services.ScriptItem obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_Selector_SelectedItem(obj84, obj, null);
                }
            }
            private void Update_Vm_Command(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_AutoSuggestBox_Text(obj95, obj, null);
                }
            }
            private void Update_Vm_History(global::System.Collections.ObjectModel.ObservableCollection<string> obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(obj95, obj, null);
                }
            }
            private void Update_Vm_CommandEntryEnabled(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(obj95, obj);
                }
            }
            private void Update_Vm_ExecuteCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj96, obj, null);
                }
            }
            private void Update_Vm_CancelCommandCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj97, obj, null);
                }
            }
            private void Update_Vm_UnlockMessage(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj98, obj, null);
                }
            }
            private void Update_Vm_UsePowerShell(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ToggleSwitch_IsOn(obj100, obj);
                }
            }
            private void Update_Vm_ElevatedMode(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ToggleSwitch_IsOn(obj101, obj);
                }
            }
            private void Update_Vm_ChatInput(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBox_Text(obj106, obj, null);
                }
            }
            private void Update_Vm_SendChatCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj107, obj, null);
                }
            }
            private void Update_Vm_ChatLog(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj108, obj, null);
                }
            }
            private void Update_Vm_EndCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj116, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj197, obj, null);
                }
            }
            private void Update_Vm_TogglePrivacyCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj119, obj, null);
                }
            }
            private void Update_Vm_PrivacyOn(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(obj119, obj, null);
                }
            }
            private void Update_Vm_PrivacyAvailable(bool obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_Show_675485976(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_Show_675485976(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_Show_675485976"] = new InvokeFunctionDelegate(Invoke_QuareDor_Console_UiHelpers_M_Show_675485976);
                }
            }
            private void Update_Vm_ToggleSoundCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj120, obj, null);
                }
            }
            private void Update_Vm_SoundOn(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(obj120, obj, null);
                }
            }
            private void Update_Vm_SoundAvailable(bool obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_Show_2097120224(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_Show_2097120224(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_Show_2097120224"] = new InvokeFunctionDelegate(Invoke_QuareDor_Console_UiHelpers_M_Show_2097120224);
                }
            }
            private void Update_Vm_StartRdpCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj123, obj, null);
                }
            }
            private void Update_Vm_QualityName(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj124, obj, null);
                }
            }
            private void Update_Vm_SetQualityCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<string> obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj125, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj126, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj127, obj, null);
                }
            }
            private void Update_Vm_CopyFromRemoteCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj128, obj, null);
                }
            }
            private void Update_Vm_QuickCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<string> obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj131, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj132, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj133, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj134, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj135, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj136, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj137, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj138, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj139, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj140, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj141, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj142, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj143, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj144, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj145, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj146, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj147, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj148, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj149, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj150, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj151, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj152, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj153, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj154, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj155, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj156, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj157, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj158, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj159, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj160, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj161, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj162, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj163, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj164, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj171, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj172, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj173, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj174, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj175, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj176, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj177, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj178, obj, null);
                }
            }
            private void Update_Vm_SendKeysCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<string> obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj165, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj166, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj167, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj168, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj169, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(obj170, obj, null);
                }
            }
            private void Update_Vm_SessionMachine(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj179, obj, null);
                }
            }
            private void Update_Vm_FeaturesText(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj182, obj, null);
                }
            }
            private void Update_Vm_ConnectionText(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj183, obj, null);
                }
            }
            private void Update_Vm_LicenseWarning(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_InfoBar_Message(obj191, obj, null);
                }
            }
            private void Update_Vm_UpdateAvailable(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_InfoBar_IsOpen(obj192, obj);
                }
            }
            private void Update_Vm_UpdateText(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_InfoBar_Message(obj192, obj, null);
                }
            }
            private void Update_Vm_HasRecentSessions(bool obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_Show_3479450706(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_Show_3479450706(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_Show_3479450706"] = new InvokeFunctionDelegate(Invoke_QuareDor_Console_UiHelpers_M_Show_3479450706);
                }
            }
            private void Update_Vm_PendingUnattended(bool obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_Show_946344394(phase);
                Update_QuareDor_Console_UiHelpers_M_ShowNot_946344394(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_Show_946344394(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_Show_946344394"] = new InvokeFunctionDelegate(Invoke_QuareDor_Console_UiHelpers_M_Show_946344394);
                }
            }
            private void Update_QuareDor_Console_UiHelpers_M_ShowNot_946344394(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_ShowNot_946344394"] = new InvokeFunctionDelegate(Invoke_QuareDor_Console_UiHelpers_M_ShowNot_946344394);
                }
            }
            private void Update_Vm_Code(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBox_Text(obj200, obj, null);
                }
            }
            private void Update_Vm_SubmitCodeCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj201, obj, null);
                }
            }
            private void Update_Vm_UnattendedPassword(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_PasswordBox_Password(obj202, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_PasswordBox_Password(obj218, obj, null);
                }
            }
            private void Update_Vm_SubmitPasswordCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj203, obj, null);
                }
            }
            private void Update_Vm_MachineId(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Documents_Run_Text(obj207, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBox_Text(obj215, obj, null);
                }
            }
            private void Update_Vm_RecentSessions(global::System.Collections.ObjectModel.ObservableCollection<global::QuareDor.Console.Services.RecentSession> obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(obj208, obj, null);
                }
            }
            private void Update_Vm_Reason(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBox_Text(obj216, obj, null);
                }
            }
            private void Update_Vm_Unattended(bool obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_Show_1401568885(phase);
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ToggleSwitch_IsOn(obj217, obj);
                }
            }
            private void Update_QuareDor_Console_UiHelpers_M_Show_1401568885(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_Show_1401568885"] = new InvokeFunctionDelegate(Invoke_QuareDor_Console_UiHelpers_M_Show_1401568885);
                }
            }
            private void Update_Vm_RequestCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj219, obj, null);
                }
            }
            private void Update_Vm_ReqControl(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(obj220, obj, null);
                }
            }
            private void Update_Vm_ReqCommands(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(obj221, obj, null);
                }
            }
            private void Update_Vm_ReqSoftware(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(obj222, obj, null);
                }
            }
            private void Update_Vm_ReqRdp(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(obj223, obj, null);
                }
            }
            private void Update_Vm_ReqWindowsUpdate(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(obj224, obj, null);
                }
            }
            private void Update_Vm_ReqChat(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(obj225, obj, null);
                }
            }
            private void Update_Vm_ReqFiles(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(obj226, obj, null);
                }
            }
            private void Update_Vm_InstallUpdateCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj227, obj, null);
                }
            }
            private void Update_Vm_TechName(string obj, int phase)
            {
                if(obj != null)
                {
                    Update_QuareDor_Console_UiHelpers_M_Initials_1078372387(phase);
                }
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj228, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj289, obj, null);
                }
            }
            private void Update_Vm_LicenseText(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj229, obj, null);
                }
            }
            private void Update_Vm_VisibleAgents(global::System.Collections.ObjectModel.ObservableCollection<global::QuareDor.Console.Protocol.AgentInfo> obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(obj230, obj, null);
                }
            }
            private void Update_Vm_VisibleCount(int obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_ShowIfZero_112394780(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_ShowIfZero_112394780(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_ShowIfZero_112394780"] = new InvokeFunctionDelegate(Invoke_QuareDor_Console_UiHelpers_M_ShowIfZero_112394780);
                }
            }
            private void Update_Vm_HasHelpRequest(bool obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_Show_3113424956(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_Show_3113424956(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_Show_3113424956"] = new InvokeFunctionDelegate(Invoke_QuareDor_Console_UiHelpers_M_Show_3113424956);
                }
            }
            private void Update_Vm_HelpRequestText(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj233, obj, null);
                }
            }
            private void Update_Vm_TakeHelpCommand(global::CommunityToolkit.Mvvm.Input.IRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj234, obj, null);
                }
            }
            private void Update_Vm_Filter(string obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31) | (1 << 30))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_AutoSuggestBox_Text(obj263, obj, null);
                }
            }
        }
    }
}

#pragma warning restore 1591
