// Part of FlatComboBox that other files reach: the BUTTON theme parts nested in it.
using System.Windows.Forms;

namespace App.Controls
{
    public partial class FlatComboBox : ComboBox
    {
        /// <summary>uxtheme BUTTON parts, as FlatComboBox.ButtonThemeParts.</summary>
        public enum ButtonThemeParts
        {
            PushButton = App.Controls.ButtonThemeParts.PushButton,
            RadioButton = App.Controls.ButtonThemeParts.RadioButton,
            CheckBox = App.Controls.ButtonThemeParts.CheckBox,
            GroupBox = App.Controls.ButtonThemeParts.GroupBox,
            UserButton = App.Controls.ButtonThemeParts.UserButton,
        }
    }
}
