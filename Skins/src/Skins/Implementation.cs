/*
 * Configures the look of a set of skinned Windows Forms controls from images, sounds and text
 * embedded in this assembly. On the first construction, the main sprite sheets and backgrounds are
 * loaded into a static table that every instance shares. Each Apply method matches a control by
 * its Name and sets its position, size, font and images; it cuts those images out of the shared
 * sheets with GetImage. Buttons and checkboxes are matched through name-to-index tables that are
 * built on first use and stored on Registry. GetResource and GetUrl return sounds, bitmaps and
 * fixed strings by enum key. Most Apply methods show errors in a message box instead of throwing,
 * and ApplyTrackBarLayout lets its exceptions propagate.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Collections;
using AllaVik.LogicControls;
using App;
using B;
using b;
using c;
using SkinnedForm = SkinnedControls.SkinnedForm;


namespace Skins
{
	/// <summary>
	/// Skin implementation: the Apply methods only change controls whose Name matches one of their
	/// cases, and they leave every other control untouched.
	/// </summary>
	[Author("John Doe")]
	public class Implementation : SkinBase
	{
		#region Fields

		/// <summary>
		/// Static cache of the loaded sheets and backgrounds, keyed by string and shared by all
		/// instances. The default Hashtable compares keys case-sensitively, so lookups must use the
		/// exact keys added in InitializeBitmaps, such as "Checkboxes" rather than the resource's
		/// "CheckBoxes".
		/// </summary>
		private static Hashtable bitmaps = new Hashtable();
		/// <summary>
		/// Set after the first load so that later instances reuse the cache instead of adding the
		/// same keys again. Hashtable.Add throws on a duplicate key.
		/// </summary>
		private static bool visualizationInitialized = false;

		#endregion Fields

		#region Initialize Visualization

		/// <summary>
		/// Only the first instance loads the bitmaps. The Apply methods read the static table, so
		/// at least one instance must be constructed before they can find any images.
		/// </summary>
		public Implementation()
		{
			if (!visualizationInitialized)
			{
				// InitializeBitmaps adds into this same static table and returns it, so this
				// assignment keeps the reference it already holds.
				bitmaps = InitializeBitmaps();
				visualizationInitialized = true;
			}
		}

		/// <summary>
		/// Loads each embedded image in a fixed order into the static table and returns that table.
		/// If any step throws, the entries added before it stay and the rest are missing; later
		/// lookups for missing keys return null, and the constructor still sets the flag, so no
		/// second attempt is made.
		/// </summary>
		private Hashtable InitializeBitmaps()
		{
			try
			{
				Bitmap bitmap = null;
				// Resource names are built as the runtime namespace of this type plus "." plus the
				// file name. The background is kept as-is, with no transparency applied.
				bitmap = new Bitmap(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".Background.bmp"));
				bitmaps.Add("Background", bitmap);
		
				// Each masked background is loaded from two embedded resources, the image and its
				// matching Alpha bitmap, which are passed together to
				// BitmapTools.LoadMaskedBitmap.
				bitmap = SkinnedControls.BitmapTools.LoadMaskedBitmap(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".LeftPanelBackground.bmp"), this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".LeftPanelBackgroundAlpha.bmp"));
				bitmaps.Add("LeftPanelBackground", bitmap);
		
				bitmap = SkinnedControls.BitmapTools.LoadMaskedBitmap(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".DetailsBackground.bmp"), this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".DetailsBackgroundAlpha.bmp"));
				bitmaps.Add("DetailsBackground", bitmap);

				// Bitmap.FromStream returns an Image, so it is cast to Bitmap before
				// MakeTransparent and storage.
				bitmap = (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".Buttons.bmp"));
				// Every pure magenta pixel in the sheet becomes transparent, so the sprites cut
				// from it later keep see-through edges.
				bitmap.MakeTransparent(Color.Magenta);
				bitmaps.Add("Buttons", bitmap);
		
				bitmap = (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".CheckBoxes.bmp"));
				bitmap.MakeTransparent(Color.Magenta);
				// The key is "Checkboxes" with a lower-case b, and ApplyCheckBoxLayout uses that
				// exact key.
				bitmaps.Add("Checkboxes", bitmap);

				bitmap = (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".LevelMeter.bmp"));
				bitmap.MakeTransparent(Color.Magenta);
				bitmaps.Add("LevelMeter", bitmap);
		
				bitmap = (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".Slider.bmp"));
				bitmap.MakeTransparent(Color.Magenta);
				bitmaps.Add("Slider", bitmap);

				bitmap = (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".ContextMenuBackground.bmp"));
				// Unlike the sprite sheets, the context menu background uses white as its
				// transparent colour.
				bitmap.MakeTransparent(Color.White);
				bitmaps.Add("ContextMenuBackground", bitmap);
			}
			catch(Exception ex)
			{
				// A load failure is reported to the user with its message and stack trace and is
				// not rethrown, so construction still completes.
				System.Windows.Forms.MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
			}

			// Returns the shared static table, including any entries that loaded before an
			// exception.
			return bitmaps;
		}

		#endregion Initialize Visualization

		#region Override Visualization

		/// <summary>
		/// Sets the background image for each known form Name; an unmatched name leaves the form
		/// unchanged. Three of the forms take cached bitmaps from the static table, so all
		/// instances of such a form share one image object.
		/// </summary>
		public void ApplyFormBackground(SkinnedForm form)
		{ 
			try
			{
				// Matches on the designer Name exactly and case-sensitively; a renamed form
				// silently keeps its default background.
				switch (form.Name)
				{
					#region frmSoftphone
					case "frmSoftphone":
						form.BackgroundImage = (Bitmap) bitmaps["Background"];
						// The icon is built from the underlying stream of the embedded App.ico
						// resource; the StreamReader only serves to reach that stream.
						form.Icon = new Icon(new System.IO.StreamReader(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".App.ico")).BaseStream);
						break;
					#endregion frmSoftphone
					#region frmLeftPanel
					case "frmLeftPanel":
						form.BackgroundImage = (Bitmap) bitmaps["LeftPanelBackground"];
						break;
					#endregion frmLeftPanel
					#region frmCallsInOut
					case "frmCallsInOut":
						// Unlike the cached backgrounds, this form and the addresses form load a
						// new masked bitmap from the two resources on every call.
						form.BackgroundImage = SkinnedControls.BitmapTools.LoadMaskedBitmap(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".CallsInOutBackground.bmp"), this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".CallsInOutBackgroundAlpha.bmp"));
						break;
					#endregion frmCallsInOut
					#region frmDetails
					case "frmDetails":
						form.BackgroundImage = (Bitmap) bitmaps["DetailsBackground"];
						break;
					#endregion frmDetails
					#region frmAddresses
					case "frmAddresses":
						form.BackgroundImage = SkinnedControls.BitmapTools.LoadMaskedBitmap(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".AddressesBackground.bmp"), this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".AddressesBackgroundAlpha.bmp"));
						break;
					#endregion frmAddresses
				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);	
			}
		}
		
		/// <summary>
		/// Lays out a button by translating its Name into an integer through a shared table and
		/// switching on that integer. Each case sets the location, usually a tab index, and normal,
		/// pressed and selected images cut from the "Buttons" sheet. A name that is not in the
		/// table leaves the button untouched.
		/// </summary>
		public void ApplyButtonLayout(SkinnedButton button)
		{
			// The name table is built once, on the first call from any instance, and is then
			// reused through Registry.Providers.
			if(Registry.Providers == null)
			{
				// Initial capacity 54 and load factor 0.5 leave room for the 27 names added below
				// without the table resizing.
				Hashtable buttonNames = new Hashtable(54, (float) 0.5);
				buttonNames.Add("btnDetailDelete", 0);
				buttonNames.Add("btn1", 1);
				buttonNames.Add("btn2", 2);
				buttonNames.Add("btn3", 3);
				buttonNames.Add("btn4", 4);
				buttonNames.Add("btn5", 5);
				buttonNames.Add("btn6", 6);
				buttonNames.Add("btn7", 7);
				buttonNames.Add("btn8", 8);
				buttonNames.Add("btn9", 9);
				buttonNames.Add("btnStar", 10);
				buttonNames.Add("btn0", 11);
				buttonNames.Add("btnPound", 12);
				buttonNames.Add("btnHangUp", 13);
				buttonNames.Add("btnDial", 14);
				buttonNames.Add("btnPhoneBook", 15);
				buttonNames.Add("btnClear", 16);
				buttonNames.Add("btnMenu", 17);
				buttonNames.Add("btnHelp", 18);
				buttonNames.Add("btnMinimize", 19);
				buttonNames.Add("btnClose", 20);
				buttonNames.Add("btnVoiceMailNo", 21);
				buttonNames.Add("btnVoiceMailYes", 22);
				buttonNames.Add("btnNewContact", 23);
				buttonNames.Add("btnDeleteContact", 24);
				buttonNames.Add("btnCall", 25);
				buttonNames.Add("btnUpgrade", 26);
				
				// Stored only after all 27 names are added. Hashtable.Add would throw on a
				// duplicate name before this line, and the table would stay unset.
				Registry.Providers = buttonNames;
			}

			try
			{
				// A null Name or a name that is not in the table gives a null object, because
				// Hashtable returns null for a missing key.
				object buttonIndex = button.Name != null ? Registry.Providers[button.Name] : null;
				// The boxed int value is unboxed; a missing name maps to -1, which matches no
				// case.
				switch (buttonIndex != null ? (int) buttonIndex : -1)
				{
					#region btnDetailDelete
					// Uses the same sheet rectangles, at x 383 and y 54, 72 and 90, as
					// btnDeleteContact, so both buttons look the same.
					case 0: //btnDetailDelete
						button.Location = new Point(182, 260);
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 383, 54, 50, 18);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 383, 72, 50, 18);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 383, 90, 50, 18);
						break;
					#endregion btnDetailDelete
					
					#region btn1					
					// Digit keys form a 3 by 4 grid of 28 px cells. Screen columns are at x 33, 61
					// and 89, and rows at y 258, 286, 314 and 342. The sheet places the normal
					// state at x 89, 117 and 145, pressed at x plus 84 and selected at x plus 168,
					// with rows at y 0, 28, 56 and 84. For example, btn5 sits at (61,286) with
					// normal (117,28), pressed (201,28) and selected (285,28).
					case 1: //btn1
						button.Location = new Point(33, 258);
						button.TabIndex = 1;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 89, 0, 28, 28);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 173, 0, 28, 28);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 257, 0, 28, 28);
						break;
					#endregion btn1					
					#region btn2					
					case 2: //btn2
						button.Location = new Point(61, 258);
						button.TabIndex = 2;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 117, 0, 28, 28);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 201, 0, 28, 28);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 285, 0, 28, 28);
						break;
					#endregion btn2					
					#region btn3
					case 3: //btn3
						button.Location = new Point(89, 258);
						button.TabIndex = 3;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 145, 0, 28, 28);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 229, 0, 28, 28);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 313, 0, 28, 28);
						break;
					#endregion btn3					
					#region btn4
					case 4: //btn4
						button.Location = new Point(33, 286);
						button.TabIndex = 4;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 89, 28, 28, 28);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 173, 28, 28, 28);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 257, 28, 28, 28);
						break;
					#endregion btn4
					#region btn5					
					case 5: //btn5
						button.Location = new Point(61, 286);
						button.TabIndex = 5;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 117, 28, 28, 28);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 201, 28, 28, 28);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 285, 28, 28, 28);
						break;
					#endregion btn5					
					#region btn6					
					case 6: //btn6
						button.Location = new Point(89, 286);
						button.TabIndex = 6;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 145, 28, 28, 28);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 229, 28, 28, 28);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 313, 28, 28, 28);
						break;
					#endregion btn6
					#region btn7
					case 7: //btn7
						button.Location = new Point(33, 314);
						button.TabIndex = 7;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 89, 56, 28, 28);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 173, 56, 28, 28);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 257, 56, 28, 28);
						break;
					#endregion btn7
					#region btn8					
					case 8: //btn8
						button.Location = new Point(61, 314);
						button.TabIndex = 8;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 117, 56, 28, 28);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 201, 56, 28, 28);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 285, 56, 28, 28);
						break;
					#endregion btn8					
					#region btn9					
					case 9: //btn9
						button.Location = new Point(89, 314);
						button.TabIndex = 9;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 145, 56, 28, 28);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 229, 56, 28, 28);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 313, 56, 28, 28);
						break;
					#endregion btn9
					#region btnStar					
					case 10: //btnStar
						button.Location = new Point(33, 342);
						button.TabIndex = 10;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 89, 84, 28, 28);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 173, 84, 28, 28);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 257, 84, 28, 28);
						break;
					#endregion btnStar					
					#region btn0					
					// btn0 gets tab index 0, so it comes first in tab order, ahead of btn1 to
					// btn9; btnPound then takes 11.
					case 11: //btn0
						button.Location = new Point(61, 342);
						button.TabIndex = 0;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 117, 84, 28, 28);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 201, 84, 28, 28);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 285, 84, 28, 28);
						break;
					#endregion btn0					
					#region btnPound					
					case 12: //btnPound
						button.Location = new Point(89, 342);
						button.TabIndex = 11;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 145, 84, 28, 28);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 229, 84, 28, 28);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 313, 84, 28, 28);
						break;
					#endregion btnPound
					#region btnHangUp					
					// The three call-control buttons use a different sheet order: pressed at y 0,
					// selected at y 20 and normal at y 40. The x offsets are 0, 29 and 58.
					case 13: //btnHangUp
						button.Location = new Point(89, 212);
						button.TabIndex = 18;
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 58, 0, 31, 20);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 58, 20, 31, 20);
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 58, 40, 31, 20);
						break;
					#endregion btnHangUp					
					#region btnDial					
					case 14: //btnDial
						button.Location = new Point(60, 212);
						button.TabIndex = 18;
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 29, 0, 30, 20);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 29, 20, 30, 20);
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 29, 40, 30, 20);
						break;
					#endregion btnDial					
					#region btnPhoneBook					
					// This button is laid out like the others but starts disabled.
					case 15: //btnPhoneBook
						button.Location = new Point(31, 212);
						button.TabIndex = 19;
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 0, 0, 29, 20);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 0, 20, 29, 20);
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 0, 40, 29, 20);
						button.Enabled = false;
						break;
					#endregion btnPhoneBook					
					#region btnClear					
					// Clear and Menu share a 42 by 18 column at x 341; Clear uses y 54, 72 and 90
					// and Menu uses y 0, 18 and 36.
					case 16: //btnClear
						button.Location = new Point(32, 382);
						button.TabIndex = 20;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 341, 54, 42, 18);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 341, 72, 42, 18);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 341, 90, 42, 18);
						break;
					#endregion btnClear
					#region btnMenu					
					case 17: //btnMenu
						button.Location = new Point(76, 382);
						button.TabIndex = 21;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 341, 0, 42, 18);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 341, 18, 42, 18);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 341, 36, 42, 18);
						break;
					#endregion btnMenu
					#region btnHelp					
					// The title-bar buttons are 18 px squares on the row at y 114. Minimize takes
					// x 0 to 36, Help x 54 to 90 and Close x 108 to 144, in normal, pressed and
					// selected order.
					case 18: //btnHelp
						button.Location = new Point(85, 18);
						button.TabIndex = 22;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 54, 114, 18, 18);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 72, 114, 18, 18);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 90, 114, 18, 18);
						break;
					#endregion btnHelp
					#region btnMinimize
					case 19: //btnMinimize
						button.Location = new Point(67, 18);
						button.TabIndex = 23;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 0, 114, 18, 18);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 18, 114, 18, 18);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 36, 114, 18, 18);
						break;
					#endregion btnMinimize					
					#region btnClose					
					case 20: //btnClose
						button.Location = new Point(103, 18);
						button.TabIndex = 24;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 108, 114, 18, 18);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 126, 114, 18, 18);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 144, 114, 18, 18);
						break;
					#endregion btnClose						
					#region btnVoiceMailNo					
					// Shares location (30,232) with btnVoiceMailYes, which starts hidden, so only
					// this one shows at first.
					case 21: //btnVoiceMailNo
						button.Location = new Point(30, 232);
						button.TabIndex = 24;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 433, 0, 90, 14);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 433, 14, 90, 14);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 433, 28, 90, 14);
						break;
					#endregion btnVoiceMailNo					
					#region btnVoiceMailYes					
					case 22: //btnVoiceMailYes
						button.Location = new Point(30, 232);
						button.TabIndex = 24;
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 433, 42, 90, 14);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 433, 56, 90, 14);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 433, 70, 90, 14);
						// Hidden on layout; it overlaps btnVoiceMailNo at the same point.
						button.Visible = false;
						break;
					#endregion btnVoiceMailYes						
					#region btnNewContact					
					case 23: //btnNewContact
						button.Location = new Point(176, 264);
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 383, 0, 50, 18);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 383, 18, 50, 18);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 383, 36, 50, 18);
						break;
					#endregion btnNewContact						
					#region btnDeleteContact					
					case 24: //btnDeleteContact
						button.Location = new Point(108, 264);
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 383, 54, 50, 18);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 383, 72, 50, 18);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 383, 90, 50, 18);
						break;
					#endregion btnDeleteContact						

					#region btnCall					
					// Uses a 50 px wide strip at y 112, with the states placed side by side at x
					// 162, 212 and 262.
					case 25: //btnCall
						button.Location = new Point(40, 264);
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 162, 112, 50, 18);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 212, 112, 50, 18);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 262, 112, 50, 18);
						break;
					#endregion btnCall					
					#region btnUpgrade
					case 26: //btnUpgrade
						button.Location = new Point(32, 448);
						button.PictureNormal = GetImage((Bitmap) bitmaps["Buttons"], 0, 132, 86, 18);
						button.PicturePressed = GetImage((Bitmap) bitmaps["Buttons"], 86, 132, 86, 18);
						button.PictureSelected = GetImage((Bitmap) bitmaps["Buttons"], 172, 132, 86, 18);
						// Laid out with its images but hidden on layout.
						button.Visible = false;
						break;
					#endregion btnUpgrade					
				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
			}
		}

		/// <summary>
		/// Matches labels by exact Name and sets location, text and font. The three codec labels
		/// also get a fixed size, a black background and start hidden. Unmatched names are left as
		/// they are.
		/// </summary>
		public void ApplyBiStateLabelLayout(BiStateLabel labelBiState)
		{ 
			try
			{
				switch (labelBiState.Name)
				{
					#region lblDoNotDisturb
					case "lblDoNotDisturb":
						labelBiState.Location = new Point(15, 158);
						// ControlPaint.Dark returns a darker shade of dark gray, which is used as
						// the unclicked back colour.
						labelBiState.UnclickedBackColor = ControlPaint.Dark(Color.DarkGray);
						labelBiState.Text = "Do Not Disturb";
						// The size is 7 points in GraphicsUnit.Point, with character set 0 passed
						// as the final byte argument.
						labelBiState.Font = new Font("Arial", 7f, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
						break;
					#endregion lblDoNotDisturb
					#region lblAutoAnswer
					case "lblAutoAnswer":
						labelBiState.Location = new Point(80, 158);
						labelBiState.UnclickedBackColor = ControlPaint.Dark(Color.DarkGray);
						labelBiState.Text = "Auto Answer";
						labelBiState.Font = new Font("Arial", 7f, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
						break;
					#endregion lblAutoAnswer						
					#region lblAutoConference
					case "lblAutoConference":
						labelBiState.Location = new Point(60, 147);
						labelBiState.Text = "AC";
						labelBiState.Font = new Font("Arial", 6f, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
						labelBiState.Visible = false;
						break;
					#endregion lblAutoConference						
					#region lblG711u
					case "lblG711u":
						labelBiState.Location = new Point(80, 75);
						labelBiState.Text = "G711u";
						labelBiState.Font = new Font("Arial", 6f, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
						// AutoSize is turned off first so that the fixed 30 by 11 size below is
						// kept instead of being recalculated from the text.
						labelBiState.AutoSize = false;
						labelBiState.Size = new Size(30, 11);
						labelBiState.BackColor = Color.Black;
						labelBiState.Visible = false;
						break;
					#endregion lblG711u
					#region lblG711a
					case "lblG711a":
						labelBiState.Location = new Point(160, 145);
						labelBiState.Text = "G711a";
						labelBiState.Font = new Font("Arial", 6f, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
						labelBiState.AutoSize = false;
						labelBiState.Size = new Size(30, 11);
						labelBiState.BackColor = Color.Black;
						labelBiState.Visible = false;
						break;
					#endregion lblG711a
					#region lblG729
					case "lblG729":
						labelBiState.Location = new Point(112, 75);
						labelBiState.Text = "G729";
						labelBiState.Font = new Font("Arial", 6f, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
						labelBiState.AutoSize = false;
						labelBiState.Size = new Size(25, 11);
						labelBiState.BackColor = Color.Black;
						labelBiState.Visible = false;
						break;
					#endregion lblG729
				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
			}
		}
		
		/// <summary>
		/// Places the information labels by exact Name with explicit sizes and fonts. Every case
		/// sets a transparent back colour so that the form background shows through.
		/// </summary>
		public void ApplyInfoLabelLayout(InfoLabel labelEx)
		{
			try
			{
				switch (labelEx.Name)
				{
					#region lblMyNumber
					case "lblMyNumber":
						labelEx.Location = new Point(16, 39);
						labelEx.Size = new Size(77, 24);
						labelEx.BackColor = Color.Transparent;
						labelEx.Font = new Font("Verdana", 6.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
						break;
					#endregion lblMyNumber
					#region lblStatus
					case "lblStatus":
						labelEx.Location = new Point(16, 81);
						labelEx.Size = new Size(122, 35);
						labelEx.BackColor = Color.Transparent;
						labelEx.Font = new Font("Arial", 7f, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
						// Status text is anchored to the bottom left of its 122 by 35 box, so
						// short text sits on the lower edge.
						labelEx.TextAlign = ContentAlignment.BottomLeft;
						break;
					#endregion lblStatus
					#region lblNumber
					case "lblNumber":
						labelEx.Location = new Point(16, 116);
						labelEx.Size = new Size(125, 20);
						labelEx.BackColor = Color.Transparent;
						labelEx.Font = new Font("Arial", 10f, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
						break;
					#endregion lblNumber
					#region lblCallTime
					case "lblCallTime":
						labelEx.Location = new Point(16, 146);
						labelEx.Size = new Size(122, 12);
						labelEx.BackColor = Color.Transparent;
						labelEx.Font = new Font("Verdana", 6.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
						break;
					#endregion lblCallTime
					#region lblCallerId
					case "lblCallerId":
						labelEx.Location = new Point(16, 132);
						labelEx.Size = new Size(122, 12);
						labelEx.BackColor = Color.Transparent;
						labelEx.Font = new Font("Verdana", 6.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
						break;
					#endregion lblCallerId
				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
			}
		}
		
		/// <summary>
		/// Lays out a checkbox by mapping its Name to an index through a lazily built table, like
		/// ApplyButtonLayout. Each case cuts unchecked and checked images for several states from
		/// the "Checkboxes" sheet. Names that are not in the table are ignored.
		/// </summary>
		public void ApplyCheckBoxLayout(SkinnedCheckBox checkbox)
		{
			// Built once, with 10 names, and kept on Registry.Names for every later call and
			// instance.
			if(Registry.Names == null)
			{
				Hashtable checkBoxNames = new Hashtable(20, (float) 0.5);
				checkBoxNames.Add("chkMuteSpeaker", 0);
				checkBoxNames.Add("chkMuteMic",1);
				checkBoxNames.Add("chkConference",2);
				checkBoxNames.Add("chkDetails",3);
				checkBoxNames.Add("chkCallsHistory",4);
				checkBoxNames.Add("chkAddresses",5);
				checkBoxNames.Add("chkPreferences",6);
				checkBoxNames.Add("chkExpandLeft",7);
				checkBoxNames.Add("chkLine1", 8);
				checkBoxNames.Add("chkLine2", 9);

				Registry.Names = checkBoxNames;
			}
			
			try
			{
				// A null or unknown name gives null and therefore -1, so no case runs.
				object checkBoxIndex = checkbox.Name != null ? Registry.Names[checkbox.Name] : null;
				switch (checkBoxIndex != null ? (int) checkBoxIndex : -1)
				{
					#region chkMuteSpeaker
					// Both mute checkboxes use the same 14 by 13 images at x 84, with states
					// stacked 13 px apart from y 81 to 146. The speaker one starts disabled.
					case 0: //chkMuteSpeaker
						checkbox.Location = new Point(30, 473);
						checkbox.PictureNormalUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 81, 14, 13);
						checkbox.PictureNormalChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 120, 14, 13);
						checkbox.PictureExtensionUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 94, 14, 13);
						checkbox.PictureExtensionChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 133, 14, 13);
						checkbox.PictureSelectedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 107, 14, 13);
						checkbox.PictureSelectedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 146, 14, 13);
						checkbox.Enabled = false;
						break;
					#endregion chkMuteSpeaker
					#region chkMuteMic
					case 1: //chkMuteMic
						checkbox.Location = new Point(30, 497);
						checkbox.PictureNormalUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 81, 14, 13);
						checkbox.PictureNormalChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 120, 14, 13);
						checkbox.PictureExtensionUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 94, 14, 13);
						checkbox.PictureExtensionChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 133, 14, 13);
						checkbox.PictureSelectedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 107, 14, 13);
						checkbox.PictureSelectedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 146, 14, 13);
						break;
					#endregion chkMuteMic
					#region chkConference
					// The images are 86 by 18; unchecked is at x 0 and checked at x 86, for the
					// rows at y 168, 186 and 204.
					case 2: //chkConference
						checkbox.Location = new Point(32, 404);
						checkbox.PictureNormalUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  0, 168, 86, 18);
						checkbox.PictureNormalChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  86, 168, 86, 18);
						checkbox.PictureExtensionUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  0, 186, 86, 18);
						checkbox.PictureExtensionChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  86, 186, 86, 18);
						checkbox.PictureSelectedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  0, 204, 86, 18);
						checkbox.PictureSelectedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  86, 204, 86, 18);
						checkbox.Enabled = false;
						break;
					#endregion chkConference
					#region chkDetails
					case 3: //chkDetails
						checkbox.Location = new Point(49, 284);
						checkbox.PictureNormalUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  179, 0, 55, 14);
						checkbox.PictureNormalChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  179, 42, 55, 14);
						checkbox.PictureExtensionUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  179, 14, 55, 14);
						checkbox.PictureExtensionChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  179, 56, 55, 14);
						checkbox.PictureSelectedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  179, 28, 55, 14);
						checkbox.PictureSelectedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  179, 70, 55, 14);
						break;
					#endregion chkDetails
					#region chkCallsHistory
					case 4: //chkCallsHistory
						checkbox.Location = new Point(44, 18);
						checkbox.PictureNormalUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  102, 0, 77, 14);
						checkbox.PictureNormalChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  102, 42, 77, 14);
						checkbox.PictureExtensionUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  102, 14, 77, 14);
						checkbox.PictureExtensionChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  102, 56, 77, 14);
						checkbox.PictureSelectedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  102, 28, 77, 14);
						checkbox.PictureSelectedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  102, 70, 77, 14);
						break;
					#endregion chkCallsHistory
					#region chkAddresses
					case 5: //chkAddresses
						checkbox.Location = new Point(164, 18);
						checkbox.PictureNormalUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  98, 84, 77, 14);
						checkbox.PictureNormalChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  98, 126, 77, 14);
						checkbox.PictureExtensionUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  98, 98, 77, 14);
						checkbox.PictureExtensionChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  98, 140, 77, 14);
						checkbox.PictureSelectedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  98, 112, 77, 14);
						checkbox.PictureSelectedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  98, 154, 77, 14);
						break;
					#endregion chkAddresses
					#region chkPreferences
					// The checked and unchecked images use the same rectangles, so this checkbox
					// looks the same in both states; pressed images are also set, at y 42.
					case 6: //chkPreferences
						checkbox.Location = new Point(198, 18);
						checkbox.PictureNormalUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  96, 0, 68, 14);
						checkbox.PictureNormalChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  96, 0, 68, 14);
						checkbox.PictureExtensionUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  96, 14, 68, 14);
						checkbox.PictureExtensionChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  96, 14, 68, 14);
						checkbox.PictureSelectedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  96, 28, 68, 14);
						checkbox.PictureSelectedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  96, 28, 68, 14);
						checkbox.PicturePressedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  96, 42, 68, 14);
						checkbox.PicturePressedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  96, 42, 68, 14);
						break;
					#endregion chkPreferences
					#region chkExpandLeft
					// A 9 by 27 tab: unchecked images come from x 93 and checked ones from x 84.
					// It starts hidden.
					case 7: //chkExpandLeft
						checkbox.Location = new Point(2, 68);
						checkbox.PictureNormalUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  93, 0, 9, 27);
						checkbox.PictureNormalChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 0, 9, 27);
						checkbox.PictureExtensionUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  93, 27, 9, 27);
						checkbox.PictureExtensionChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 27, 9, 27);
						checkbox.PictureSelectedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  93, 54, 9, 27);
						checkbox.PictureSelectedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  84, 54, 9, 27);
						checkbox.Visible = false;
						break;
					#endregion chkExpandLeft
					#region chkLine1
					// A 42 px column at x 0 with nine 18 px rows in order: normal unchecked 0,
					// normal checked 18, pressed 36 and 54, extension 72 and 90, selected 108 and
					// 126, and disabled 144. chkLine2 uses the same rows at x 42.
					case 8: //chkLine1
						checkbox.Location = new Point(32, 426);
						checkbox.PictureNormalUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  0, 0, 42, 18);
						checkbox.PictureNormalChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  0, 18, 42, 18);
						checkbox.PicturePressedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  0, 36, 42, 18);
						checkbox.PicturePressedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  0, 54, 42, 18);
						checkbox.PictureExtensionUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  0, 72, 42, 18);
						checkbox.PictureExtensionChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  0, 90, 42, 18);
						checkbox.PictureSelectedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  0, 108, 42, 18);
						checkbox.PictureSelectedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  0, 126, 42, 18);
						checkbox.PictureDisabled = GetImage((Bitmap) bitmaps["Checkboxes"],  0, 144, 42, 18);
						break;
					#endregion chkLine1
					#region chkLine2
					case 9: //chkLine2
						checkbox.Location = new Point(76, 426);
						checkbox.PictureNormalUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  42, 0, 42, 18);
						checkbox.PictureNormalChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  42, 18, 42, 18);
						checkbox.PicturePressedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  42, 36, 42, 18);
						checkbox.PicturePressedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  42, 54, 42, 18);
						checkbox.PictureExtensionUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  42, 72, 42, 18);
						checkbox.PictureExtensionChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  42, 90, 42, 18);
						checkbox.PictureSelectedUnChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  42, 108, 42, 18);
						checkbox.PictureSelectedChecked = GetImage((Bitmap) bitmaps["Checkboxes"],  42, 126, 42, 18);
						checkbox.PictureDisabled = GetImage((Bitmap) bitmaps["Checkboxes"],  42, 144, 42, 18);
						break;
					#endregion chkLine2				
				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
			}
		}
		
		/// <summary>
		/// Sets up the two level meters with the same horizontal 26 by 5 geometry; only their
		/// locations differ. Unknown names are ignored.
		/// </summary>
		public void ApplyLevelMeterLayout(SkinnedLevelMeter levelMeter)
		{ 
			try
			{
				switch (levelMeter.Name)
				{
					#region lmSpeaker
					case "lmSpeaker": 
						levelMeter.Location = new Point(111, 45);
						levelMeter.Size = new Size(26, 5);
						levelMeter.Orientation = Orientation.Horizontal;
						// The low-level and high-level images are stacked 5 px apart in the
						// "LevelMeter" sheet.
						levelMeter.PictureLowLevel = GetImage((Bitmap) bitmaps["LevelMeter"], 0, 0, 26, 5);
						levelMeter.PictureHighLevel = GetImage((Bitmap) bitmaps["LevelMeter"], 0, 5, 26, 5);
						break;
					#endregion lmSpeaker						
					#region lmMicrophone
					case "lmMicrophone":
						levelMeter.Location = new Point(111, 54);
						levelMeter.Size = new Size(26, 5);
						levelMeter.Orientation = Orientation.Horizontal;
						levelMeter.PictureLowLevel = GetImage((Bitmap) bitmaps["LevelMeter"], 0, 0, 26, 5);
						levelMeter.PictureHighLevel = GetImage((Bitmap) bitmaps["LevelMeter"], 0, 5, 26, 5);
						break;
					#endregion lmMicrophone
				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
			}
		}

		/// <summary>
		/// Unlike the other Apply methods this has no try/catch, so an exception from GetImage or
		/// from a property setter reaches the caller. Unknown names are ignored.
		/// </summary>
		public void ApplyTrackBarLayout(SkinnedTrackBar trackBar)
		{
			switch (trackBar.Name)
			{
				#region tbSpeaker
				case "tbSpeaker":
					trackBar.Location = new Point(44, 473);
					trackBar.Size = new Size(79, 14);
					trackBar.Orientation = Orientation.Horizontal;
					// Each slider has its own column in the "Slider" sheet: x 27 for the speaker,
					// 0 for the microphone and 54 for the silence level. Track and selected-track
					// use the same rectangle.
					trackBar.PictureTrack = GetImage((Bitmap) bitmaps["Slider"], 27, 0, 27, 14);
					trackBar.PictureTick = GetImage((Bitmap) bitmaps["Slider"], 27, 14, 26, 13);
					trackBar.PictureSelectedTrack = GetImage((Bitmap) bitmaps["Slider"], 27, 0, 27, 14);
					break;
				#endregion tbSpeaker						
				#region tbMicrophone
				case "tbMicrophone":
					trackBar.Location = new Point(44, 497);
					trackBar.Size = new Size(79, 14);
					trackBar.Orientation = Orientation.Horizontal;
					trackBar.PictureTrack = GetImage((Bitmap) bitmaps["Slider"], 0, 0, 27, 14);
					trackBar.PictureTick = GetImage((Bitmap) bitmaps["Slider"], 0, 14, 26, 13);
					trackBar.PictureSelectedTrack = GetImage((Bitmap) bitmaps["Slider"], 0, 0, 27, 14);
					break;
				#endregion tbMicrophone					
				#region tbSilenceDetectLevel
				case "tbSilenceDetectLevel":
					trackBar.Location = new Point(44, 511);
					trackBar.Size = new Size(79, 9);
					trackBar.Orientation = Orientation.Horizontal;
					trackBar.PictureTrack = GetImage((Bitmap) bitmaps["Slider"], 54, 0, 27, 9);
					// The silence-level tick is 7 by 9, narrower than the 26 by 13 ticks of the
					// other two sliders.
					trackBar.PictureTick = GetImage((Bitmap) bitmaps["Slider"], 54, 14, 7, 9);
					trackBar.PictureSelectedTrack = GetImage((Bitmap) bitmaps["Slider"], 54, 0, 27, 9);
					break;
				#endregion tbSilenceDetectLevel					
			}
		}

		#endregion Override Visualization

		#region Utility

		/// <summary>
		/// Reads a whole embedded resource into a new byte array. The name is appended to this
		/// type's namespace plus a dot. Any exception, including a resource that does not exist,
		/// gives null instead.
		/// </summary>
		public byte[] ReadResourceBytes(string resourceName)
		{
			try
			{
				StreamReader sr = new StreamReader(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + "." + resourceName));

				// The array is sized to the full stream length, so the whole resource is read with
				// one Read call from offset 0.
				byte[] resourceData = new byte[sr.BaseStream.Length];
				sr.BaseStream.Read(resourceData, 0,(int) sr.BaseStream.Length);
				sr.Close();
	
				return resourceData;
			}
			catch(Exception)
			{
				// Every failure is reduced to null, and callers such as GetResource pass that null
				// on.
				return null;
			}
		}

		/// <summary>
		/// Returns a resource for a SkinResource key as an object: a byte array for the sound keys
		/// and a Bitmap for the image keys. Unlisted keys give null.
		/// </summary>
		public object GetResource(SkinResource resource)
		{
			Bitmap bitmap = null;
			switch (resource)
			{
				case SkinResource.SoundAbout:
					// Each sound key maps to a fixed embedded .wav file and is returned as raw
					// bytes read by ReadResourceBytes.
					return ReadResourceBytes("About.wav");
				case SkinResource.SoundBye:
					return ReadResourceBytes("PRM357c.wav");
				case SkinResource.SoundConnected:
					return ReadResourceBytes("PRM423c.wav");
				case SkinResource.SoundControl:
					return ReadResourceBytes("PRM870c.wav");
				case SkinResource.SoundDialing:
					return ReadResourceBytes("PRM871c.wav");
				case SkinResource.SoundFailed:
					return ReadResourceBytes("PRM872c.wav");
				case SkinResource.SoundInCall:
					return ReadResourceBytes("PRM873c.wav");
				case SkinResource.SoundRemote:
					return ReadResourceBytes("PRM874c.wav");
				case SkinResource.SoundRing:
					return ReadResourceBytes("PRM875c.wav");
				case SkinResource.SoundStatusOn:
					return ReadResourceBytes("PRM876c.wav");
				case SkinResource.SoundStatusOff:
					return ReadResourceBytes("PRM877c.wav");
				case SkinResource.SoundTest:
					return ReadResourceBytes("Beep.wav");
				case SkinResource.SplashScreen:
					// These cases decode a new Bitmap from the embedded resource on every call, so
					// each caller gets its own instance.
					return (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".SplashScreen.bmp"));
				case SkinResource.AboutBitmap:
					return (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".AboutBitmap.bmp"));
				case SkinResource.AboutBitmap1:
					return (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".AboutBitmap1.bmp"));
				case SkinResource.AboutBitmap2:
					return (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".AboutBitmap2.bmp"));
				case SkinResource.BitmapSystrayMenu:
					// Returns the cached context-menu bitmap from the static table, so every
					// caller gets the same object. It is null if it did not load.
					return (Bitmap) bitmaps["ContextMenuBackground"];
				case SkinResource.BitmapTrayIcons:
					return (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".TrayIcons.bmp"));
				case SkinResource.BitmapSpeaker:
					// Like the sprite sheets, these icons have their magenta pixels made
					// transparent before they are returned.
					bitmap = (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".Speaker.bmp"));
					bitmap.MakeTransparent(Color.Magenta);
					return bitmap;
				case SkinResource.BitmapMicrophone:
					bitmap = (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".Microphone.bmp"));
					bitmap.MakeTransparent(Color.Magenta);
					return bitmap;
				case SkinResource.BitmapTelephoneAndHandset:
					bitmap = (Bitmap) Bitmap.FromStream(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".Telephone.bmp"));
					bitmap.MakeTransparent(Color.Magenta);
					return bitmap;
				case SkinResource.BitmapBackground:
					// Also returns the shared cached instance, without a cast, because the method
					// already returns object.
					return bitmaps["Background"];
				default:
					// Keys without a case, including any that are added to SkinResource later,
					// give null.
					return null;
			}
		}

		/// <summary>
		/// Maps each UrlKey to a fixed address string; no network access happens here.
		/// </summary>
		public string GetUrl(UrlKey key)
		{
			switch (key)
			{
				case UrlKey.GetWebsite:
					return "www.vendor.example/index.asp";
				case UrlKey.GetSoftPhone:
					return "www.provider.example/softphone/index.jsp";
				case UrlKey.GetSoftPhonePromotion:
					return "www.provider.example/marketing/softphone.jsp";
				case UrlKey.PostNewMessage:
					return "www.provider.example/softphone/sendMessage.jsp";
				case UrlKey.GetNewMessageCount:
					return "www.provider.example/softphone/getMessageCount.jsp";
				default:
					// Unmatched keys give an empty string rather than null.
					return "";
			}
		}

		#endregion Utility

		/// <summary>
		/// Copies one rectangle of a sprite sheet into a new bitmap of that size. For example,
		/// (89,0,28,28) on "Buttons" returns a 28 by 28 bitmap whose pixel (0,0) is the sheet's
		/// pixel (89,0). Every call allocates a new bitmap.
		/// </summary>
		private static Bitmap GetImage(Bitmap source, int x, int y, int width, int height)
		{
			Bitmap bitmap = null;
			// The new bitmap has exactly the requested width and height, so a rectangle that runs
			// past the edge of the sheet leaves that part of the result blank.
			bitmap = new Bitmap(width, height);
			Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
			// Draws the source rectangle at (0,0) in pixel units without scaling. A null source,
			// such as a sheet that failed to load, makes this call throw.
			graphics.DrawImage(source, 0, 0, new Rectangle(x, y, width, height), System.Drawing.GraphicsUnit.Pixel);
			return bitmap;
		}
	}
}
