using System.Drawing;
using System.Windows.Forms;
using AddressBookUi;
using Appearance;
using Bindings;
using Rendering;
using SkinnedControls;
using Xunit;

namespace Softphone.Tests.Skins
{
	public class SkinTests
	{
		[Fact]
		public void MainWindowTakesTheSkinByName()
		{
			// An account is stored before the main window is built.
			TestProgram.StoreAccount();
			using (CallHistoryFactory form = new CallHistoryFactory())
			{
				form.Show();
				// Pumps pending messages so the skin has been applied before it is checked.
				Application.DoEvents();
				Assert.NotNull(form.BackgroundImage);
				Assert.Equal(form.BackgroundImage.Size, form.ClientSize);

				B.SkinnedButton btn1 = (B.SkinnedButton)form.Controls["btn1"];
				Assert.Equal(new Point(33, 258), btn1.Location);
				Assert.NotNull(btn1.PictureNormal);
				// The button takes the size of its normal picture.
				Assert.Equal(btn1.PictureNormal.Size, btn1.Size);
				Assert.NotNull(btn1.PicturePressed);

				B.SkinnedCheckBox chkLine1 = (B.SkinnedCheckBox)form.Controls["chkLine1"];
				Assert.Equal(new Point(32, 426), chkLine1.Location);
				Assert.NotNull(chkLine1.PictureNormalChecked);
				form.Close();
			}
		}

		[Fact]
		public void SkinHandsOutItsStringsAndPictures()
		{
			TestProgram.StoreAccount();
			using (CallHistoryFactory form = new CallHistoryFactory())
			{
				// The window is shown and closed before the default skin is queried.
				form.Show();
				Application.DoEvents();
				form.Close();
			}
			SkinRenderer skin = SkinRenderer.GetDefault();
			Assert.Equal("www.provider.example/softphone/sendMessage.jsp", skin.GetString(Rank.Rank4));
			// GetImage returns a Bitmap for some entries and raw bytes for others.
			Assert.IsType<Bitmap>(skin.GetImage(Sequence.Step9b));
			Assert.IsType<byte[]>(skin.GetImage(Sequence.Step0));
			// An unknown resource name gives null rather than an exception.
			Assert.Null(skin.GetResourceBytes("NoSuch.wav"));
		}
	}
}
