// ImageButton's PropertyChanged event in the Add/Remove form ButtonTextBox and TabStrip subscribe
// with (ImageButton exposes it as a C# event).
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
