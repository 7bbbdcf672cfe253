// Windows hook ids (WH_*) under the name FlatComboBox passes to GdiNative.A (SetWindowsHookEx).
namespace App.Bands
{
	public enum b
	{
		E = 7,  // WH_MOUSE
	}
}
