using System.Collections;
using System.Text;
using B;

namespace Sip
{
	/// <summary>
	/// Ends a SIP capture: writes the settings the capture was made with into the program's log
	/// (Softphone.log), beside the engine's trace, for support.
	/// </summary>
	public class SettingsSaver
	{
		private SettingsSaver()
		{
		}

		public static void Save(object settings)
		{
			StringBuilder text = new StringBuilder();
			if (settings is IDictionary)
			{
				foreach (DictionaryEntry entry in (IDictionary)settings)
					text.Append("\r\n").Append(entry.Key).Append(" = ").Append(entry.Value);
			}
			else
			{
				text.Append(settings);
			}
			ErrorLogger.A("SipCapture:Settings", text.ToString(), true);
		}
	}
}
