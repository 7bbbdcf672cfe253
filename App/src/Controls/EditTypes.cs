// Edit-control selection messages (EM_*) and the uxtheme SPIN parts (SPNP_*) the text and spin
// boxes use.
namespace App.Controls
{
    public enum SelectionMessages { GetSelection = 0x00B0, SetSelection = 0x00B1 }

    public enum ThemeImages { SpinUp = 1, SpinDown = 2 }
}
