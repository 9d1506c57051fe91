#pragma warning disable CS0105
using QuareDor.Console.Protocol;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Interop;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.Web.WebView2.Core;
using System;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI;
using Windows.UI.Text;

#pragma warning disable 0169 // The field is never used

namespace QuareDor.Console
{
    /// <summary>
    /// MainWindow.
    /// </summary>
    [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.Markup.IComponentConnector")]
    [global::WinRT.WinRTExposedType(typeof(global::WinRT.QuareDor_ConsoleVtableClasses.QuareDor_Console_MainWindow_MainWindow_obj1_BindingsWinRTTypeDetails))]
    public sealed partial class MainWindow : Microsoft.UI.Xaml.Window, Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        /// <summary>
        /// MainWindow
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2501")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.Markup.IComponentConnector")]
        [global::WinRT.WinRTExposedType(typeof(global::WinRT.QuareDor_ConsoleVtableClasses.QuareDor_Console_MainWindow_MainWindow_obj1_BindingsWinRTTypeDetails))]
        private partial class MainWindow_obj1_Bindings : 
            Microsoft.UI.Xaml.Markup.IComponentConnector,
            IMainWindow_Bindings
        {
            private MainWindow dataRoot;
            private bool initialized = false;
            private const int NOT_PHASED = (1 << 31);
            private const int DATA_CHANGED = (1 << 30);
            
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj6;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj23;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj24;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj25;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj26;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj27;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj28;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj29;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj30;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj31;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj32;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj33;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj34;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj35;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj36;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj37;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj38;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj39;
            private global::Microsoft.UI.Xaml.Controls.ItemsControl obj40;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj46;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj47;
            private global::Microsoft.UI.Xaml.Controls.Button obj48;
            private global::Microsoft.UI.Xaml.Controls.InfoBar obj49;
            private global::Microsoft.UI.Xaml.Controls.Button obj50;
            private global::Microsoft.UI.Xaml.Controls.Button obj51;
            private global::Microsoft.UI.Xaml.Controls.Button obj52;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj53;
            private global::Microsoft.UI.Xaml.Controls.TextBox obj54;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj55;
            private global::Microsoft.UI.Xaml.Controls.TextBox obj56;
            private global::Microsoft.UI.Xaml.Controls.Button obj57;
            private global::Microsoft.UI.Xaml.Controls.Button obj58;
            private global::Microsoft.UI.Xaml.Controls.Button obj59;
            private global::Microsoft.UI.Xaml.Controls.Button obj60;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj61;
            private global::Microsoft.UI.Xaml.Controls.Button obj62;
            private global::Microsoft.UI.Xaml.Controls.Button obj63;
            private global::Microsoft.UI.Xaml.Controls.Button obj64;
            private global::Microsoft.UI.Xaml.Controls.Grid obj65;
            private global::Microsoft.UI.Xaml.Controls.TextBox obj66;
            private global::Microsoft.UI.Xaml.Controls.ListView obj67;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj68;
            private global::Microsoft.UI.Xaml.Controls.Button obj75;
            private global::Microsoft.UI.Xaml.Controls.Button obj76;
            private global::Microsoft.UI.Xaml.Controls.Button obj77;
            private global::Microsoft.UI.Xaml.Controls.Button obj78;
            private global::Microsoft.UI.Xaml.Controls.PasswordBox obj80;
            private global::Microsoft.UI.Xaml.Controls.Button obj81;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj83;
            private global::Microsoft.UI.Xaml.Controls.ComboBox obj84;
            private global::Microsoft.UI.Xaml.Controls.AutoSuggestBox obj95;
            private global::Microsoft.UI.Xaml.Controls.Button obj96;
            private global::Microsoft.UI.Xaml.Controls.Button obj97;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj98;
            private global::Microsoft.UI.Xaml.Controls.ToggleSwitch obj100;
            private global::Microsoft.UI.Xaml.Controls.ToggleSwitch obj101;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj102;
            private global::Microsoft.UI.Xaml.Controls.PasswordBox obj103;
            private global::Microsoft.UI.Xaml.Controls.Button obj104;
            private global::Microsoft.UI.Xaml.Controls.TextBox obj106;
            private global::Microsoft.UI.Xaml.Controls.Button obj107;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj108;
            private global::Microsoft.UI.Xaml.Controls.Button obj116;
            private global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton obj119;
            private global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton obj120;
            private global::Microsoft.UI.Xaml.Controls.Button obj123;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj124;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj125;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj126;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj127;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj128;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj131;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj132;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj133;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj134;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj135;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj136;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj137;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj138;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj139;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj140;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj141;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj142;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj143;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj144;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj145;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj146;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj147;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj148;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj149;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj150;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj151;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj152;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj153;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj154;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj155;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj156;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj157;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj158;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj159;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj160;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj161;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj162;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj163;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj164;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj165;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj166;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj167;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj168;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj169;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj170;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj171;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj172;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj173;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj174;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj175;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj176;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj177;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj178;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj179;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj182;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj183;
            private global::Microsoft.UI.Xaml.Controls.InfoBar obj191;
            private global::Microsoft.UI.Xaml.Controls.InfoBar obj192;
            private global::Microsoft.UI.Xaml.Controls.Border obj194;
            private global::Microsoft.UI.Xaml.Controls.Button obj197;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj198;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj199;
            private global::Microsoft.UI.Xaml.Controls.TextBox obj200;
            private global::Microsoft.UI.Xaml.Controls.Button obj201;
            private global::Microsoft.UI.Xaml.Controls.PasswordBox obj202;
            private global::Microsoft.UI.Xaml.Controls.Button obj203;
            private global::Microsoft.UI.Xaml.Documents.Run obj207;
            private global::Microsoft.UI.Xaml.Controls.ItemsControl obj208;
            private global::Microsoft.UI.Xaml.Controls.TextBox obj215;
            private global::Microsoft.UI.Xaml.Controls.TextBox obj216;
            private global::Microsoft.UI.Xaml.Controls.ToggleSwitch obj217;
            private global::Microsoft.UI.Xaml.Controls.PasswordBox obj218;
            private global::Microsoft.UI.Xaml.Controls.Button obj219;
            private global::Microsoft.UI.Xaml.Controls.CheckBox obj220;
            private global::Microsoft.UI.Xaml.Controls.CheckBox obj221;
            private global::Microsoft.UI.Xaml.Controls.CheckBox obj222;
            private global::Microsoft.UI.Xaml.Controls.CheckBox obj223;
            private global::Microsoft.UI.Xaml.Controls.CheckBox obj224;
            private global::Microsoft.UI.Xaml.Controls.CheckBox obj225;
            private global::Microsoft.UI.Xaml.Controls.CheckBox obj226;
            private global::Microsoft.UI.Xaml.Controls.Button obj227;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj228;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj229;
            private global::Microsoft.UI.Xaml.Controls.ListView obj230;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj231;
            private global::Microsoft.UI.Xaml.Controls.Border obj232;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj233;
            private global::Microsoft.UI.Xaml.Controls.Button obj234;
            private global::Microsoft.UI.Xaml.Controls.AutoSuggestBox obj263;
            private global::Microsoft.UI.Xaml.Controls.Button obj266;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj268;
            private global::Microsoft.UI.Xaml.Controls.TextBox obj269;
            private global::Microsoft.UI.Xaml.Controls.PasswordBox obj270;
            private global::Microsoft.UI.Xaml.Controls.Button obj271;
            private global::Microsoft.UI.Xaml.Controls.Button obj272;
            private global::Microsoft.UI.Xaml.Controls.HyperlinkButton obj273;
            private global::Microsoft.UI.Xaml.Controls.HyperlinkButton obj274;
            private global::Microsoft.UI.Xaml.Controls.ProgressBar obj275;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj278;
            private global::Microsoft.UI.Xaml.Controls.Button obj279;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj280;
            private global::Microsoft.UI.Xaml.Controls.Button obj281;
            private global::Microsoft.UI.Xaml.Controls.TextBox obj282;
            private global::Microsoft.UI.Xaml.Controls.Border obj287;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj289;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj290;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj291;
            private MainWindow_obj1_BindingsTracking bindingsTracking;
        }
        /// <summary>
        /// MainWindow_obj236_Bindings
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2501")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedType(typeof(global::WinRT.QuareDor_ConsoleVtableClasses.QuareDor_Console_MainWindow_MainWindow_obj70_BindingsWinRTTypeDetails))]
        private partial class MainWindow_obj236_Bindings : 
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            Microsoft.UI.Xaml.Markup.IComponentConnector,
            IMainWindow_Bindings
        {
            private delegate void InvokeFunctionDelegate(int phase);
            private void Update_(global::QuareDor.Console.Protocol.AgentInfo obj, int phase)
            {
                if (obj != default(global::QuareDor.Console.Protocol.AgentInfo) && (phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    Update_MachineId(obj.MachineId, phase);
                    Update_FavouriteMenuText(obj.FavouriteMenuText, phase);
                    Update_Online(obj.Online, phase);
                    Update_HasDisk(obj.HasDisk, phase);
                    Update_DiskTooltip(obj.DiskTooltip, phase);
                    Update_CanWake(obj.CanWake, phase);
                    Update_CanConnect(obj.CanConnect, phase);
                    Update_CanInvite(obj.CanInvite, phase);
                    Update_CanManage(obj.CanManage, phase);
                    Update_DiskText(obj.DiskText, phase);
                    Update_DiskPercent(obj.DiskPercent, phase);
                    Update_Subtitle(obj.Subtitle, phase);
                    Update_Help(obj.Help, phase);
                    Update_NoteText(obj.NoteText, phase);
                    Update_LocalNote(obj.LocalNote, phase);
                    Update_IsFavourite(obj.IsFavourite, phase);
                    Update_NameText(obj.NameText, phase);
                    Update_NameTooltip(obj.NameTooltip, phase);
                    Update_HasSecurityWarning(obj.HasSecurityWarning, phase);
                    Update_SecurityWarningText(obj.SecurityWarningText, phase);
                    Update_InSession(obj.InSession, phase);
                    Update_StatusText(obj.StatusText, phase);
                    Update_KindGlyph(obj.KindGlyph, phase);
                }
                Update_QuareDor_Console_UiHelpers_M_DimUnless_2742052039(phase);
                Update_QuareDor_Console_UiHelpers_M_Show_802593713(phase);
                Update_QuareDor_Console_UiHelpers_M_Show_3774095261(phase);
                Update_QuareDor_Console_UiHelpers_M_DiskBrush_954556744(phase);
                Update_QuareDor_Console_UiHelpers_M_ShowText_3495602182(phase);
                Update_QuareDor_Console_UiHelpers_M_ShowText_2415429448(phase);
                Update_QuareDor_Console_UiHelpers_M_Show_1871643739(phase);
                Update_QuareDor_Console_UiHelpers_M_SeverityBrush_3452614541(phase);
                Update_QuareDor_Console_UiHelpers_M_Show_3454034038(phase);
                Update_QuareDor_Console_UiHelpers_M_StatusBrush_2627916419(phase);
                this.CompleteUpdate(phase);
            }
            private void Update_MachineId(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj237, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj238, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj239, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj243, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj244, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj245, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj246, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj247, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj248, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj249, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj250, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj251, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ToolTipService_ToolTip(obj254, obj, null);
                }
            }
            private void Update_FavouriteMenuText(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Text(obj238, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Text(obj250, obj, null);
                }
            }
            private void Update_Online(global::System.Boolean obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_DimUnless_2742052039(phase);
                Update_QuareDor_Console_UiHelpers_M_StatusBrush_2627916419(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_DimUnless_2742052039(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_DimUnless_2742052039"] = Invoke_QuareDor_Console_UiHelpers_M_DimUnless_2742052039;
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_DimUnless_2742052039"] = Invoke_QuareDor_Console_UiHelpers_M_DimUnless_2742052039;
                }
            }
            private void Update_HasDisk(global::System.Boolean obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_Show_802593713(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_Show_802593713(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_Show_802593713"] = Invoke_QuareDor_Console_UiHelpers_M_Show_802593713;
                }
            }
            private void Update_DiskTooltip(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ToolTipService_ToolTip(obj242, obj, null);
                }
            }
            private void Update_CanWake(global::System.Boolean obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_Show_3774095261(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_Show_3774095261(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_Show_3774095261"] = Invoke_QuareDor_Console_UiHelpers_M_Show_3774095261;
                }
            }
            private void Update_CanConnect(global::System.Boolean obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(obj244, obj);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(obj248, obj);
                }
            }
            private void Update_CanInvite(global::System.Boolean obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(obj245, obj);
                }
            }
            private void Update_CanManage(global::System.Boolean obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(obj246, obj);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(obj247, obj);
                }
            }
            private void Update_DiskText(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj252, obj, null);
                }
            }
            private void Update_DiskPercent(global::System.Double obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_DiskBrush_954556744(phase);
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_RangeBase_Value(obj253, obj);
                }
            }
            private void Update_QuareDor_Console_UiHelpers_M_DiskBrush_954556744(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_DiskBrush_954556744"] = Invoke_QuareDor_Console_UiHelpers_M_DiskBrush_954556744;
                }
            }
            private void Update_Subtitle(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj254, obj, null);
                }
            }
            private void Update_Help(global::System.String obj, int phase)
            {
                if (obj != null)
                {
                    Update_QuareDor_Console_UiHelpers_M_ShowText_3495602182(phase);
                    Update_QuareDor_Console_UiHelpers_M_StatusBrush_2627916419(phase);
                }
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj255, obj, null);
                }
            }
            private void Update_QuareDor_Console_UiHelpers_M_ShowText_3495602182(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_ShowText_3495602182"] = Invoke_QuareDor_Console_UiHelpers_M_ShowText_3495602182;
                }
            }
            private void Update_NoteText(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj256, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ToolTipService_ToolTip(obj256, obj, null);
                }
            }
            private void Update_LocalNote(global::System.String obj, int phase)
            {
                if (obj != null)
                {
                    Update_QuareDor_Console_UiHelpers_M_ShowText_2415429448(phase);
                }
            }
            private void Update_QuareDor_Console_UiHelpers_M_ShowText_2415429448(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_ShowText_2415429448"] = Invoke_QuareDor_Console_UiHelpers_M_ShowText_2415429448;
                }
            }
            private void Update_IsFavourite(global::System.Boolean obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_Show_1871643739(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_Show_1871643739(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_Show_1871643739"] = Invoke_QuareDor_Console_UiHelpers_M_Show_1871643739;
                }
            }
            private void Update_NameText(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj258, obj, null);
                }
            }
            private void Update_NameTooltip(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ToolTipService_ToolTip(obj258, obj, null);
                }
            }
            private void Update_QuareDor_Console_UiHelpers_M_SeverityBrush_3452614541(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_SeverityBrush_3452614541"] = Invoke_QuareDor_Console_UiHelpers_M_SeverityBrush_3452614541;
                }
            }
            private void Update_HasSecurityWarning(global::System.Boolean obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_Show_3454034038(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_Show_3454034038(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_Show_3454034038"] = Invoke_QuareDor_Console_UiHelpers_M_Show_3454034038;
                }
            }
            private void Update_SecurityWarningText(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ToolTipService_ToolTip(obj259, obj, null);
                }
            }
            private void Update_InSession(global::System.Boolean obj, int phase)
            {
                Update_QuareDor_Console_UiHelpers_M_StatusBrush_2627916419(phase);
            }
            private void Update_QuareDor_Console_UiHelpers_M_StatusBrush_2627916419(int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_StatusBrush_2627916419"] = Invoke_QuareDor_Console_UiHelpers_M_StatusBrush_2627916419;
                    PendingFunctionBindings["QuareDor_Console_UiHelpers_M_StatusBrush_2627916419"] = Invoke_QuareDor_Console_UiHelpers_M_StatusBrush_2627916419;
                }
            }
            private void Update_StatusText(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ToolTipService_ToolTip(obj260, obj, null);
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj261, obj, null);
                }
            }
            private void Update_KindGlyph(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 0) | (1 << 31))) != 0)
                {
                    global::QuareDor.Console.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_FontIcon_Glyph(obj262, obj, null);
                }
            }
            /// <summary>
            /// MainWindow_obj236_BindingsTracking
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2501")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private class MainWindow_obj236_BindingsTracking
            {
                private global::System.WeakReference<MainWindow_obj236_Bindings> weakRefToBindingObj; 
    
                public MainWindow_obj236_BindingsTracking(MainWindow_obj236_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<MainWindow_obj236_Bindings>(obj);
                }
    
                public MainWindow_obj236_Bindings TryGetBindingObject()
                {
                    MainWindow_obj236_Bindings bindingObject=null;
                    if (weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindingObject);
                        if (bindingObject == null)
                        {
                            weakRefToBindingObj = null;
                            ReleaseAllListeners();
                        }
                    }
                    return bindingObject;
                }
    
                public void ReleaseAllListeners()
                {
                }
            }
        }
    }
}
