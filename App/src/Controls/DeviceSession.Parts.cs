// The names ShellTreeView uses for a node's session: its display options, whether its children
// were read, and the handle of its tree item.
namespace App.Controls
{
    public partial class DeviceSession
    {
        internal FileDisplayOptions Flags { get { return DisplayOptions; } set { DisplayOptions = value; } }
        internal bool IsPopulated { get { return IsOwned; } set { IsOwned = value; } }
        internal System.IntPtr Handle { get { return OwnerHandle; } set { OwnerHandle = value; } }
    }
}
