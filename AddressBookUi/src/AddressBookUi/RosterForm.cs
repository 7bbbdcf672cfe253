using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace AddressBookUi
{
	/// <summary>
	/// The team: the names the program's classes carry in their Author attributes, one each,
	/// in order. The About tab opens it when OK is dragged onto the law text.
	/// </summary>
	public class RosterForm : Form
	{
		private ListBox namesList;
		private Button closeButton;

		public RosterForm()
		{
			this.namesList = new ListBox();
			this.closeButton = new Button();
			this.namesList.Location = new Point(8, 8);
			this.namesList.Size = new Size(216, 160);
			// Sorting overrides the order in which names were collected, so the list shows them
			// alphabetically.
			this.namesList.Sorted = true;
			foreach (string name in Authors())
				this.namesList.Items.Add(name);
			this.closeButton.Location = new Point(80, 176);
			this.closeButton.Text = Localizer.Translate("BOK");
			this.closeButton.DialogResult = DialogResult.OK;
			this.AcceptButton = this.closeButton;
			this.CancelButton = this.closeButton;
			this.ClientSize = new Size(232, 208);
			this.Controls.Add(this.namesList);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = Localizer.Translate("aboutsoftphone");
		}

		/// <summary>
		/// Gathers each distinct string from a single-argument attribute whose type is named
		/// AuthorAttribute, in type order. Matching by type name means no reference to the
		/// attribute class is needed.
		/// </summary>
		private static ArrayList Authors()
		{
			ArrayList names = new ArrayList();
			Type[] types;
			try
			{
				types = typeof(RosterForm).Assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				// Types that did load are still scanned; the ones that failed are null here and
				// skipped below.
				types = ex.Types;
			}
			foreach (Type type in types)
			{
				if (type == null)
					continue;
				foreach (CustomAttributeData attribute in CustomAttributeData.GetCustomAttributes(type))
				{
					if (attribute.Constructor.DeclaringType.Name != "AuthorAttribute" || attribute.ConstructorArguments.Count != 1)
						continue;
					string name = attribute.ConstructorArguments[0].Value as string;
					if (name != null && !names.Contains(name))
						names.Add(name);
				}
			}
			return names;
		}
	}
}
