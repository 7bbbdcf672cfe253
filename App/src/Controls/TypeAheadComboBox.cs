/*
 * A combo box that completes typed text against its items: each printable key builds a search
 * string, an exact match is preferred over a prefix match, and the untyped remainder of the match
 * is selected so further typing replaces it.
 */
namespace App.Controls 
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using i;

    /// <summary>
    /// An extended ComboBox with keypress search support: typed text selects the first
    /// matching item and the completed remainder of the text is selected.
    /// </summary>
    public class TypeAheadComboBox : ButtonComboBox
    {
        private bool enableKeyPress = true;

        public TypeAheadComboBox() {}

        /// <summary>
        /// Control characters such as backspace are left to the base control, so deleting text
        /// never triggers a completion.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if(!this.enableKeyPress)
                return;
            if(Char.IsControl(e.KeyChar))
                return;
            
            // Example: text "ap" with the caret at 2 and the key 'r' builds "apr". With items
            // "apple" and "apricot", "apricot" is selected and its last 4 characters are
            // highlighted. When OsCapabilities.A() and C() both return true, the typed character
            // is left out of the search string.
            string buildString = this.Text.Substring(0,base.SelectionStart) + e.KeyChar;
            if(OsCapabilities.A() && OsCapabilities.C())
                buildString = this.Text.Substring(0,base.SelectionStart);

            int index = base.FindStringExact(buildString);
            if(index == -1)
                index = base.FindString(buildString);
            if(index == -1)
                return;
            base.SelectedIndex       = index;
            base.SelectionStart		 = buildString.Length;
            base.SelectionLength	 = this.Text.Length - base.SelectionStart; // select the remainder
            // Marking the key handled stops the control from inserting the character a second time
            // over the completed text.
            e.Handled				 = true;
        }

        #region Properties
        [Category("Behavior"),
		Description("Enables Autocomplete support, (the default) is true")]
		public bool AutoComplete 
        {
			get { 
                return this.enableKeyPress; 
            }
			set { 
                this.enableKeyPress = value;
            }
		}
        /// <summary>
        /// Only false reaches the base setter, so through this property the frame effect stays off
        /// for this class and HistoryComboBox.
        /// </summary>
        public override bool ShowFrame {
            get { return base.ShowFrame; }
            set {
                if(value == false)
                    base.ShowFrame = value;
                // you cannot set this to true
            }
        }
        #endregion
    }
}
