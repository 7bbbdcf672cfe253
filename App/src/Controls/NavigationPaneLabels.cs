using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Drawing.Drawing2D;

namespace App.Controls
{
    /// <summary>
    /// Holds the texts of the navigation pane menu items.
    /// </summary>
    public class NavigationPaneLabels
    {
        // Fields
        private const string MORE = "Show &More Buttons";
        /// <summary>
        /// The character after &amp; is the menu access key.
        /// </summary>
        private const string FEWER = "Show &Fewer Buttons";
        private const string OPTIONS = "Na&vigation Pane Options...";
        private const string ADD_REMOVE = "&Add or Remove Buttons";
        private const string CONFIGURE_BUTTONS = "Configure Buttons";

        /// <summary>
        /// Every caption starts at its default, so a new instance serializes nothing.
        /// </summary>
        private bool							showAllButtonsVisiable	= true;
		private string _shortDescription = MORE;
		private string _fewerDescription = FEWER;
		private string _optionsDescription = OPTIONS;
		private string _addRemoveDescription = ADD_REMOVE;
		private string _configureDescription = CONFIGURE_BUTTONS;

		/// <summary>
		/// Gets and sets whether the default labels are used.
		/// </summary>
		public bool UseDefaultLabels
		{
			get{return this.showAllButtonsVisiable;}
			set{this.showAllButtonsVisiable = value;}
		}
		/// <summary>
		/// The text for the menu item that shows more buttons.
		/// </summary>
		public string ShowMoreLabel
		{
			get{return this._shortDescription;}
			set{this._shortDescription = value;}
		}
		private bool ShouldSerializeShowMoreLabel()
		{
			bool retval = false;
			// Any value other than the default is serialized, including null.
			if( this._shortDescription != MORE )
			{
				retval = true;
			}

			return retval;

		}
		private void ResetShowMoreLabel()
		{
			this.ShowMoreLabel = MORE;
		}

		/// <summary>
		/// The text for the menu item that shows fewer buttons.
		/// </summary>
		public string ShowFewerLabel
		{
			get{return this._fewerDescription;}
			set{this._fewerDescription = value;}
		}
		private bool ShouldSerializeShowFewerLabel()
		{
			bool retval = false;
			if( this._fewerDescription != FEWER )
			{
				retval = true;
			}

			return retval;

		}
		private void ResetShowFewerLabel()
		{
			this.ShowFewerLabel = FEWER;
		}

		/// <summary>
		/// The text for the navigation pane options menu item.
		/// </summary>
		public string NavPaneOptionsLabel
		{
			get{return this._optionsDescription;}
			set{this._optionsDescription = value;}
		}
		private bool ShouldSerializeNavPaneOptionsLabel()
		{
			bool retval = false;
			if( this._optionsDescription != OPTIONS )
			{
				retval = true;
			}

			return retval;

		}
		private void ResetNavPaneOptionsLabel()
		{
			this.NavPaneOptionsLabel = OPTIONS;
		}
		/// <summary>
		/// The text for the add or remove buttons menu item.
		/// </summary>
		public string AddRemoveLabel
		{
			get{return this._addRemoveDescription;}
			set{this._addRemoveDescription = value;}
		}
		private bool ShouldSerializeAddRemoveLabel()
		{
			bool retval = false;
			if( this._addRemoveDescription != ADD_REMOVE )
			{
				retval = true;
			}

			return retval;

		}
		private void ResetAddRemoveLabel()
		{
			this.AddRemoveLabel = ADD_REMOVE;
		}
		/// <summary>
		/// The text for the configure buttons menu item.
		/// </summary>
		public string ConfigureLabel
		{
			get{return this._configureDescription;}
			set{this._configureDescription = value;}
		}
		private bool ShouldSerializeConfigureLabel()
		{
			bool retval = false;
			if( this._configureDescription != CONFIGURE_BUTTONS )
			{
				retval = true;
			}

			return retval;

		}

		private void ResetConfigureLabel()
		{
			this.ConfigureLabel = CONFIGURE_BUTTONS;
		}
		public bool HasCustomLabels()
		{
			bool retval = false;
			// True when UseDefaultLabels is false or when the more, fewer, options,
			// add-or-remove or configure caption differs from its default.
			if(this._shortDescription != MORE || this._fewerDescription != FEWER || this._optionsDescription != OPTIONS || this._addRemoveDescription != ADD_REMOVE || this._configureDescription != CONFIGURE_BUTTONS || this.showAllButtonsVisiable != true)
			{
				retval = true;

			}

			return retval;


		}
    }
}
