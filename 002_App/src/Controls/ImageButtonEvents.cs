// ImageButton's PropertyChanged event in the Add/Remove form ButtonTextBox and TabStrip subscribe
// with (gaps/002_App-group-B.md: ImageButton exposes it only as a C# event).
namespace App.Controls
{
    public static class ImageButtonEvents
    {
        public static void AddPropertyChanged(this ImageButton button, ButtonChangedHandler value)
        {
            button.PropertyChanged += value;
        }

        public static void RemovePropertyChanged(this ImageButton button, ButtonChangedHandler value)
        {
            button.PropertyChanged -= value;
        }
    }
}
