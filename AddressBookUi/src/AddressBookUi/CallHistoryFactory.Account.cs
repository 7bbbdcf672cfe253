using System.Drawing;
using System.Windows.Forms;
using B;
using SkinnedControls;

namespace AddressBookUi
{
	/// <summary>
	/// The account: on a first start (no account stored) the main window asks for one before it
	/// logs in.
	/// </summary>
	public partial class CallHistoryFactory
	{
		partial void InitializeAccount()
		{
			// The constructor runs before OnLoad, whose LogIn() reads the stored account.
			if (DpiHelper.H().Length == 0)
				AskForAccount();
		}

		/// <summary>
		/// "Do you already have an account?": Yes sets up the account the user has (LoginForm
		/// stores it), No signs up on the provider's page (AccountChoiceForm runs the sign-up and
		/// hands back the account it made), Cancel leaves the account to be set up later.
		/// </summary>
		private void AskForAccount()
		{
			using (AccountChoiceForm choice = new AccountChoiceForm())
			{
				DialogResult answer = choice.ShowDialog();
				if (answer == DialogResult.Yes)
				{
					using (LoginForm login = new LoginForm())
					{
						// LoginForm starts at a manual position: its caller places it.
						Rectangle screen = Screen.PrimaryScreen.WorkingArea;
						login.Location = new Point(screen.X + (screen.Width - login.Width) / 2, screen.Y + (screen.Height - login.Height) / 2);
						login.ShowDialog();
					}
				}
				else if (answer == DialogResult.OK)
				{
					DpiHelper.g(choice.AccountName);
					DpiHelper.F(choice.AccountSecret);
				}
			}
			lblMyNumber.Text = Localizer.Translate("YourNumber") + " " + SoftphoneSettings.AuthorizationUsername;
		}
	}
}
