// Window message numbers the App.Controls files send or handle by name (WM_*).
namespace d
{
    public enum WindowMessages
    {
        SetRedraw = 0x000B, WM_SETREDRAW = 0x000B,
        SetFont = 0x0030,
        WM_PRINTCLIENT = 0x0318,
        LeftButtonDown = 0x0201,
        RightButtonDown = 0x0204,
        O1 = 0x0201,
    }
}
