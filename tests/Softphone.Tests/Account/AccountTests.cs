using System;
using System.Text;
using AddressBookUi;
using SkinnedControls;
using Xunit;

namespace Softphone.Tests.Account
{
	public class AccountTests
	{
		/// <summary>
		/// The constructor runs the first-start dialogs. Once it returns, the queued handlers must
		/// all have met their forms.
		/// </summary>
		private static CallHistoryFactory Start(Dialogs dialogs)
		{
			CallHistoryFactory form = new CallHistoryFactory();
			Assert.True(dialogs.Done, "the dialogs did not come as expected");
			return form;
		}

		private static string MyNumber(CallHistoryFactory form)
		{
			return form.Controls["lblMyNumber"].Text;
		}

		[Fact]
		public void FirstStartAsksAndCancelLeavesTheSettingsAsTheyWere()
		{
			using (new AccountScope())
			using (Dialogs dialogs = new Dialogs().Then<AccountChoiceForm>(choice => Dialogs.Click(choice, "btnCancelC")))
			using (CallHistoryFactory form = Start(dialogs))
			{
				Assert.Equal("", SoftphoneSettings.AuthorizationUsername);
				Assert.Null(AccountScope.StoredPasswordBytes());
			}
		}

		[Fact]
		public void YesThenLogInStoresTheAccountAndTheMainWindowShowsIt()
		{
			using (new AccountScope())
			using (Dialogs dialogs = new Dialogs()
				.Then<AccountChoiceForm>(choice => Dialogs.Click(choice, "btnYESC"))
				.Then<LoginForm>(login =>
				{
					// The spaces around the name check that it is trimmed before it is stored.
					login.Controls["tbAuthorizationUserName"].Text = " carol ";
					login.Controls["tbPassword"].Text = "s3cret";
					Dialogs.Click(login, "btnOK");
				}))
			using (CallHistoryFactory form = Start(dialogs))
			{
				Assert.Equal("carol", SoftphoneSettings.AuthorizationUsername);
				Assert.Equal("s3cret", SoftphoneSettings.Password);
				// Code page 28591 maps every byte to one character, so the stored bytes can be
				// searched as text for the plain password.
				Assert.DoesNotContain("s3cret", Encoding.GetEncoding(28591).GetString(AccountScope.StoredPasswordBytes()));
				Assert.EndsWith(" carol", MyNumber(form));
			}
		}

		[Fact]
		public void BlankUserNameStoresNoAccountSoTheNextStartAsksAgain()
		{
			using (new AccountScope())
			{
				using (Dialogs dialogs = new Dialogs()
					.Then<AccountChoiceForm>(choice => Dialogs.Click(choice, "btnYESC"))
					.Then<LoginForm>(login =>
					{
						// A name of only spaces counts as blank.
						login.Controls["tbAuthorizationUserName"].Text = "   ";
						login.Controls["tbPassword"].Text = "pw";
						Dialogs.Click(login, "btnOK");
					}))
				using (Start(dialogs))
					Assert.Equal("", SoftphoneSettings.AuthorizationUsername);
				// The second start must show the account choice again; Start asserts that it came.
				using (Dialogs dialogs = new Dialogs().Then<AccountChoiceForm>(choice => Dialogs.Click(choice, "btnCancelC")))
				using (Start(dialogs))
				{
				}
			}
		}
	}
}
