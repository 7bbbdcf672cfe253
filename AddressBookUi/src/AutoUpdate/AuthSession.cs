using System.Windows.Forms;

namespace AutoUpdate
{
	/// <summary>
	/// The pop-up window an account dialog keeps beside itself (PreferencesForm's authSession,
	/// LoginForm's frmSignupDialog); the dialogs hide it when they move.
	/// </summary>
	public class AuthSession : Form
	{
		public bool IsVisible()
		{
			return this.Visible;
		}

		public void SetVisible(bool value)
		{
			this.Visible = value;
		}
	}

	/// <summary>
	/// AuthSession under the name LoginForm uses.
	/// </summary>
	public class v6 : AuthSession
	{
		public bool b()
		{
			return IsVisible();
		}

		public void a(bool value)
		{
			SetVisible(value);
		}
	}
}
