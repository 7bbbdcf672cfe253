// uxtheme BUTTON class parts (BP_*). FlatComboBox.ButtonThemeParts names the same enum.
namespace App.Controls
{
    public enum ButtonThemeParts
    {
        PushButton = 1,
        RadioButton = 2,
        CheckBox = 3,
        GroupBox = 4,
        UserButton = 5,
    }
}
