// OwnerDrawMenuItem as FloatingToolbar.MenuHost builds it: with a tag given as text (the entry
// the item stands for), and its sub items under the name Items.
using System.Drawing;
using System.Windows.Forms;

namespace App.Theming
{
   public partial class OwnerDrawMenuItem
   {
      /// <summary>An item with a caption, an image index, a shortcut and a tag.</summary>
      public OwnerDrawMenuItem(string text, int imageIndex, Shortcut shortcut, string tag) {
         Initialize(text, imageIndex, shortcut, null, null, tag);
      }

      /// <summary>An item with a caption, an image, a shortcut and a tag.</summary>
      public OwnerDrawMenuItem(string text, Bitmap image, Shortcut shortcut, string tag) {
         Initialize(text, -1, shortcut, null, image, tag);
      }

      /// <summary>The sub items (MenuItems).</summary>
      public MenuItemCollection Items {
         get { return MenuItems; }
      }
   }
}
