/*
 * Carries one settable flag, initialized by the constructor, that tells whether a tab should be
 * closed.
 */
namespace App.Controls
{
	public class TabCloseOptions
	{
        private bool shouldClose = true;

        public TabCloseOptions(bool closeTab)
        {
            shouldClose = closeTab;
        }

        public bool CloseTab
        {
            get
            {
                return shouldClose;
            }
            set
            {
                shouldClose = value;
            }
        }
	}
}
