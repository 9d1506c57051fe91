#pragma warning disable 1591

namespace QuareDor.Console
{
    public sealed partial class MainWindow : global::Microsoft.UI.Xaml.Window, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private partial class MainWindow_obj1_Bindings : global::Microsoft.UI.Xaml.Markup.IComponentConnector, IMainWindow_Bindings
        {
            /// <summary>
            /// GetBindingConnector(Int32, System.Object)
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2501")]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
                return returnValue;
            }

            /// <summary>
            /// Initialize()
            /// </summary>
            public void Initialize()
            {
                if (!this.initialized)
                {
                    Update();
                }
            }
            
            /// <summary>
            /// Update()
            /// </summary>
            public void Update()
            {
                this.Update_((global::QuareDor.Console.MainWindow) this.dataRoot, NOT_PHASED);
                initialized = true;
            }

            /// <summary>
            /// StopTracking()
            /// </summary>
            public void StopTracking()
            {
                bindingsTracking.ReleaseAllListeners();
                initialized = false;
            }

            /// <summary>
            /// DisconnectUnloadedObject(Int32)
            /// </summary>
            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }

            /// <summary>
            /// SetDataRoot(System.Object)
            /// </summary>
            public bool SetDataRoot(object newDataRoot)
            {
                bindingsTracking.ReleaseAllListeners();
                if (newDataRoot != null)
                {
                    this.dataRoot = global::WinRT.CastExtensions.As<global::QuareDor.Console.MainWindow>(newDataRoot);
                    return true;
                }
                return false;
            }
            
            // Activated (Microsoft.UI.Xaml.WindowActivatedEventArgs)
            public void Activated(object obj, global::Microsoft.UI.Xaml.WindowActivatedEventArgs data)
            {
                Initialize();
            }
            
            // Loading (Microsoft.UI.Xaml.FrameworkElement, System.Object)
            public void Loading(global::Microsoft.UI.Xaml.FrameworkElement src, object data)
            {
                Initialize();
            }

            private bool TryGet_Vm_SessionAgent_LocalNote(out global::System.String val)
            {
                global::QuareDor.Console.Protocol.AgentInfo _sessionAgent;
                if (TryGet_Vm_SessionAgent(out _sessionAgent) && _sessionAgent != null)
                {
                    val = _sessionAgent.LocalNote;
                    return true;
                }
                val = default(global::System.String);
                return false;
            }
        
            private bool TryGet_Vm_SessionAgent(out global::QuareDor.Console.Protocol.AgentInfo val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.SessionAgent;
                    return true;
                }
                val = default(global::QuareDor.Console.Protocol.AgentInfo);
                return false;
            }
        
            private bool TryGet_Vm(out global::QuareDor.Console.ViewModels.MainViewModel val)
            {
                global::QuareDor.Console.MainWindow _;
                if (TryGet_(out _) && _ != null)
                {
                    val = _.Vm;
                    return true;
                }
                val = default(global::QuareDor.Console.ViewModels.MainViewModel);
                return false;
            }
        
            private bool TryGet_(out global::QuareDor.Console.MainWindow val)
            {
                val = this.dataRoot;
                return true;
            }
        
            private bool TryGet_Vm_SessionAgent_BitLockerSeverity(out global::System.Int32 val)
            {
                global::QuareDor.Console.Protocol.AgentInfo _sessionAgent;
                if (TryGet_Vm_SessionAgent(out _sessionAgent) && _sessionAgent != null)
                {
                    val = _sessionAgent.BitLockerSeverity;
                    return true;
                }
                val = default(global::System.Int32);
                return false;
            }
        
            private bool TryGet_Vm_SessionAgent_FirewallSeverity(out global::System.Int32 val)
            {
                global::QuareDor.Console.Protocol.AgentInfo _sessionAgent;
                if (TryGet_Vm_SessionAgent(out _sessionAgent) && _sessionAgent != null)
                {
                    val = _sessionAgent.FirewallSeverity;
                    return true;
                }
                val = default(global::System.Int32);
                return false;
            }
        
            private bool TryGet_Vm_SessionAgent_DefenderSeverity(out global::System.Int32 val)
            {
                global::QuareDor.Console.Protocol.AgentInfo _sessionAgent;
                if (TryGet_Vm_SessionAgent(out _sessionAgent) && _sessionAgent != null)
                {
                    val = _sessionAgent.DefenderSeverity;
                    return true;
                }
                val = default(global::System.Int32);
                return false;
            }
        
            private bool TryGet_Vm_SessionAgent_RebootSeverity(out global::System.Int32 val)
            {
                global::QuareDor.Console.Protocol.AgentInfo _sessionAgent;
                if (TryGet_Vm_SessionAgent(out _sessionAgent) && _sessionAgent != null)
                {
                    val = _sessionAgent.RebootSeverity;
                    return true;
                }
                val = default(global::System.Int32);
                return false;
            }
        
            private bool TryGet_Vm_AllowWindowsUpdate(out global::System.Boolean val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.AllowWindowsUpdate;
                    return true;
                }
                val = default(global::System.Boolean);
                return false;
            }
        
            private bool TryGet_Vm_CommandsUnlocked(out global::System.Boolean val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.CommandsUnlocked;
                    return true;
                }
                val = default(global::System.Boolean);
                return false;
            }
        
            private bool TryGet_Vm_PrivacyAvailable(out global::System.Boolean val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.PrivacyAvailable;
                    return true;
                }
                val = default(global::System.Boolean);
                return false;
            }
        
            private bool TryGet_Vm_SoundAvailable(out global::System.Boolean val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.SoundAvailable;
                    return true;
                }
                val = default(global::System.Boolean);
                return false;
            }
        
            private bool TryGet_Vm_HasRecentSessions(out global::System.Boolean val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.HasRecentSessions;
                    return true;
                }
                val = default(global::System.Boolean);
                return false;
            }
        
            private bool TryGet_Vm_PendingUnattended(out global::System.Boolean val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.PendingUnattended;
                    return true;
                }
                val = default(global::System.Boolean);
                return false;
            }
        
            private bool TryGet_Vm_Unattended(out global::System.Boolean val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.Unattended;
                    return true;
                }
                val = default(global::System.Boolean);
                return false;
            }
        
            private bool TryGet_Vm_VisibleCount(out global::System.Int32 val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.VisibleCount;
                    return true;
                }
                val = default(global::System.Int32);
                return false;
            }
        
            private bool TryGet_Vm_HasHelpRequest(out global::System.Boolean val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.HasHelpRequest;
                    return true;
                }
                val = default(global::System.Boolean);
                return false;
            }
        
            private bool TryGet_Vm_PasskeyAvailable(out global::System.Boolean val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.PasskeyAvailable;
                    return true;
                }
                val = default(global::System.Boolean);
                return false;
            }
        
            private bool TryGet_Vm_Busy(out global::System.Boolean val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.Busy;
                    return true;
                }
                val = default(global::System.Boolean);
                return false;
            }
        
            private bool TryGet_Vm_PartnerName(out global::System.String val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.PartnerName;
                    return true;
                }
                val = default(global::System.String);
                return false;
            }
        
            private bool TryGet_Vm_TechName(out global::System.String val)
            {
                global::QuareDor.Console.ViewModels.MainViewModel _vm;
                if (TryGet_Vm(out _vm) && _vm != null)
                {
                    val = _vm.TechName;
                    return true;
                }
                val = default(global::System.String);
                return false;
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_ShowText_2146272604(int phase)
            {
                if (!TryGet_Vm_SessionAgent_LocalNote(out global::System.String vmSessionAgentLocalNote))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_ShowText = global::QuareDor.Console.UiHelpers.ShowText( vmSessionAgentLocalNote );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj23, UiHelpers_ShowText);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_ShowNoInventory_1310270406(int phase)
            {
                if (!TryGet_Vm_SessionAgent(out global::QuareDor.Console.Protocol.AgentInfo vmSessionAgentQuareDorConsoleProtocolAgentInfo))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_ShowNoInventory = global::QuareDor.Console.UiHelpers.ShowNoInventory( vmSessionAgentQuareDorConsoleProtocolAgentInfo );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj24, UiHelpers_ShowNoInventory);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_ShowInventory_1310270406(int phase)
            {
                if (!TryGet_Vm_SessionAgent(out global::QuareDor.Console.Protocol.AgentInfo vmSessionAgentQuareDorConsoleProtocolAgentInfo))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_ShowInventory = global::QuareDor.Console.UiHelpers.ShowInventory( vmSessionAgentQuareDorConsoleProtocolAgentInfo );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj25, UiHelpers_ShowInventory);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_SeverityBrush_1957736358(int phase)
            {
                if (!TryGet_Vm_SessionAgent_BitLockerSeverity(out global::System.Int32 vmSessionAgentBitLockerSeverity))
                {
                    return;
                }
                Microsoft.UI.Xaml.Media.Brush UiHelpers_SeverityBrush = global::QuareDor.Console.UiHelpers.SeverityBrush( vmSessionAgentBitLockerSeverity );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(obj28, UiHelpers_SeverityBrush, null);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_SeverityBrush_4096556190(int phase)
            {
                if (!TryGet_Vm_SessionAgent_FirewallSeverity(out global::System.Int32 vmSessionAgentFirewallSeverity))
                {
                    return;
                }
                Microsoft.UI.Xaml.Media.Brush UiHelpers_SeverityBrush = global::QuareDor.Console.UiHelpers.SeverityBrush( vmSessionAgentFirewallSeverity );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(obj29, UiHelpers_SeverityBrush, null);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_SeverityBrush_1387909468(int phase)
            {
                if (!TryGet_Vm_SessionAgent_DefenderSeverity(out global::System.Int32 vmSessionAgentDefenderSeverity))
                {
                    return;
                }
                Microsoft.UI.Xaml.Media.Brush UiHelpers_SeverityBrush = global::QuareDor.Console.UiHelpers.SeverityBrush( vmSessionAgentDefenderSeverity );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(obj30, UiHelpers_SeverityBrush, null);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_SeverityBrush_3898961524(int phase)
            {
                if (!TryGet_Vm_SessionAgent_RebootSeverity(out global::System.Int32 vmSessionAgentRebootSeverity))
                {
                    return;
                }
                Microsoft.UI.Xaml.Media.Brush UiHelpers_SeverityBrush = global::QuareDor.Console.UiHelpers.SeverityBrush( vmSessionAgentRebootSeverity );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(obj31, UiHelpers_SeverityBrush, null);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_Not_1687170802(int phase)
            {
                if (!TryGet_Vm_AllowWindowsUpdate(out global::System.Boolean vmAllowWindowsUpdate))
                {
                    return;
                }
                System.Boolean UiHelpers_Not = global::QuareDor.Console.UiHelpers.Not( vmAllowWindowsUpdate );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_InfoBar_IsOpen(obj49, UiHelpers_Not);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_ShowNot_2299441179(int phase)
            {
                if (!TryGet_Vm_CommandsUnlocked(out global::System.Boolean vmCommandsUnlocked))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_ShowNot = global::QuareDor.Console.UiHelpers.ShowNot( vmCommandsUnlocked );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj65, UiHelpers_ShowNot);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_Show_675485976(int phase)
            {
                if (!TryGet_Vm_PrivacyAvailable(out global::System.Boolean vmPrivacyAvailable))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_Show = global::QuareDor.Console.UiHelpers.Show( vmPrivacyAvailable );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj119, UiHelpers_Show);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_Show_2097120224(int phase)
            {
                if (!TryGet_Vm_SoundAvailable(out global::System.Boolean vmSoundAvailable))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_Show = global::QuareDor.Console.UiHelpers.Show( vmSoundAvailable );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj120, UiHelpers_Show);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_Show_3479450706(int phase)
            {
                if (!TryGet_Vm_HasRecentSessions(out global::System.Boolean vmHasRecentSessions))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_Show = global::QuareDor.Console.UiHelpers.Show( vmHasRecentSessions );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj194, UiHelpers_Show);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_Show_946344394(int phase)
            {
                if (!TryGet_Vm_PendingUnattended(out global::System.Boolean vmPendingUnattended))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_Show = global::QuareDor.Console.UiHelpers.Show( vmPendingUnattended );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj198, UiHelpers_Show);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_ShowNot_946344394(int phase)
            {
                if (!TryGet_Vm_PendingUnattended(out global::System.Boolean vmPendingUnattended))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_ShowNot = global::QuareDor.Console.UiHelpers.ShowNot( vmPendingUnattended );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj199, UiHelpers_ShowNot);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_Show_1401568885(int phase)
            {
                if (!TryGet_Vm_Unattended(out global::System.Boolean vmUnattended))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_Show = global::QuareDor.Console.UiHelpers.Show( vmUnattended );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj218, UiHelpers_Show);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_ShowIfZero_112394780(int phase)
            {
                if (!TryGet_Vm_VisibleCount(out global::System.Int32 vmVisibleCount))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_ShowIfZero = global::QuareDor.Console.UiHelpers.ShowIfZero( vmVisibleCount );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj231, UiHelpers_ShowIfZero);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_Show_3113424956(int phase)
            {
                if (!TryGet_Vm_HasHelpRequest(out global::System.Boolean vmHasHelpRequest))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_Show = global::QuareDor.Console.UiHelpers.Show( vmHasHelpRequest );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj232, UiHelpers_Show);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_Show_3821136454(int phase)
            {
                if (!TryGet_Vm_PasskeyAvailable(out global::System.Boolean vmPasskeyAvailable))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_Show = global::QuareDor.Console.UiHelpers.Show( vmPasskeyAvailable );
                if ((phase & (NOT_PHASED | (1 << 0) | (1 << 31))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj272, UiHelpers_Show);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_Show_2302832901(int phase)
            {
                if (!TryGet_Vm_Busy(out global::System.Boolean vmBusy))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_Show = global::QuareDor.Console.UiHelpers.Show( vmBusy );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj275, UiHelpers_Show);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_ShowText_2935313098(int phase)
            {
                if (!TryGet_Vm_PartnerName(out global::System.String vmPartnerName))
                {
                    return;
                }
                Microsoft.UI.Xaml.Visibility UiHelpers_ShowText = global::QuareDor.Console.UiHelpers.ShowText( vmPartnerName );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj287, UiHelpers_ShowText);
                }
            }
        
            private void Invoke_QuareDor_Console_UiHelpers_M_Initials_1078372387(int phase)
            {
                if (!TryGet_Vm_TechName(out global::System.String vmTechName))
                {
                    return;
                }
                System.String UiHelpers_Initials = global::QuareDor.Console.UiHelpers.Initials( vmTechName );
                if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj290, UiHelpers_Initials, null);
                }
            }

            private void CompleteUpdate(int phase)
            {
                var __pendingFunctionBindings = PendingFunctionBindings;
                PendingFunctionBindings = new System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate>();
                foreach (var __invoker in __pendingFunctionBindings.Values)
                {
                    __invoker((int)phase);
                }
            }

            private void Update_(global::QuareDor.Console.MainWindow obj, int phase)
            {
                if (obj != null)
                {
                    if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                    {
                        Update_Vm(obj.Vm, phase);
                    }
                }
                else
                {
                    if ((phase & (NOT_PHASED | (1 << 30) | (1 << 0))) != 0)
                    {
                        UpdateFallback_Vm(phase);
                    }
                }
    
                Update_QuareDor_Console_UiHelpers_M_ShowText_2146272604(phase);
                Update_QuareDor_Console_UiHelpers_M_ShowNoInventory_1310270406(phase);
                Update_QuareDor_Console_UiHelpers_M_ShowInventory_1310270406(phase);
                Update_QuareDor_Console_UiHelpers_M_SeverityBrush_1957736358(phase);
                Update_QuareDor_Console_UiHelpers_M_SeverityBrush_4096556190(phase);
                Update_QuareDor_Console_UiHelpers_M_SeverityBrush_1387909468(phase);
                Update_QuareDor_Console_UiHelpers_M_SeverityBrush_3898961524(phase);
                Update_QuareDor_Console_UiHelpers_M_Not_1687170802(phase);
                Update_QuareDor_Console_UiHelpers_M_ShowNot_2299441179(phase);
                Update_QuareDor_Console_UiHelpers_M_Show_675485976(phase);
                Update_QuareDor_Console_UiHelpers_M_Show_2097120224(phase);
                Update_QuareDor_Console_UiHelpers_M_Show_3479450706(phase);
                Update_QuareDor_Console_UiHelpers_M_Show_946344394(phase);
                Update_QuareDor_Console_UiHelpers_M_ShowNot_946344394(phase);
                Update_QuareDor_Console_UiHelpers_M_Show_1401568885(phase);
                Update_QuareDor_Console_UiHelpers_M_ShowIfZero_112394780(phase);
                Update_QuareDor_Console_UiHelpers_M_Show_3113424956(phase);
                Update_QuareDor_Console_UiHelpers_M_Show_3821136454(phase);
                Update_QuareDor_Console_UiHelpers_M_Show_2302832901(phase);
                Update_QuareDor_Console_UiHelpers_M_ShowText_2935313098(phase);
                Update_QuareDor_Console_UiHelpers_M_Initials_1078372387(phase);

                CompleteUpdate(phase);
            }
        }
    }
}

#pragma warning restore 1591
