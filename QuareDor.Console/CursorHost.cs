/*
 * A Grid that shows the remote PC's pointer shape while the local pointer is over its content.
 * The session screen (ScreenCursor in MainWindow.xaml) and each MonitorWindow wrap their picture
 * in one; SetShape follows the agent's CursorShape messages. ProtectedCursor is only settable
 * from a subclass, which is why this class exists.
 */
using QuareDor.Console.Protocol;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml.Controls;

namespace QuareDor.Console;

public partial class CursorHost : Grid
{
    /// <summary>Maps the agent's cursor name to the matching system cursor.</summary>
    public void SetShape(CursorKind kind) => ProtectedCursor = InputSystemCursor.Create(kind switch
    {
        CursorKind.IBeam => InputSystemCursorShape.IBeam,
        CursorKind.Hand => InputSystemCursorShape.Hand,
        CursorKind.Wait => InputSystemCursorShape.Wait,
        CursorKind.AppStarting => InputSystemCursorShape.AppStarting,
        CursorKind.Cross => InputSystemCursorShape.Cross,
        CursorKind.Help => InputSystemCursorShape.Help,
        CursorKind.SizeAll => InputSystemCursorShape.SizeAll,
        CursorKind.SizeNS => InputSystemCursorShape.SizeNorthSouth,
        CursorKind.SizeWE => InputSystemCursorShape.SizeWestEast,
        CursorKind.SizeNWSE => InputSystemCursorShape.SizeNorthwestSoutheast,
        CursorKind.SizeNESW => InputSystemCursorShape.SizeNortheastSouthwest,
        CursorKind.No => InputSystemCursorShape.UniversalNo,
        CursorKind.UpArrow => InputSystemCursorShape.UpArrow,
        _ => InputSystemCursorShape.Arrow,
    });
}
