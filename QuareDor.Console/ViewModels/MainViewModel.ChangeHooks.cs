/*
 * The change hooks of the view model's observable properties: a manage-mode switch is passed on to
 * the window, and a new filter text, filter mode or sort mode re-runs ApplyFilter.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace QuareDor.Console.ViewModels;

public partial class MainViewModel : ObservableObject
{
    /// <summary>
    /// Passes the new value to ManageModeChanged subscribers by way of Ui.
    /// </summary>
    partial void OnManageModeChanged(bool value) =>
        Ui(() => ManageModeChanged?.Invoke(value));

    /// <summary>
    /// Changes to the filter text, the filter mode or the sort mode all re-run ApplyFilter.
    /// </summary>
    partial void OnFilterChanged(string value) => ApplyFilter();
    partial void OnFilterModeChanged(string value) => ApplyFilter();
    partial void OnSortModeChanged(string value) => ApplyFilter();
}
