// NavigationControlCollection: the child controls of a NavigationStack. It takes controls of the
// two types it is given (the stack's panes) and refuses others; a type that is null (not found)
// sets no limit.
using System;
using System.Windows.Forms;

namespace App.Controls
{
    public class NavigationControlCollection : Control.ControlCollection
    {
        private readonly Type paneType;
        private readonly Type stackType;

        public NavigationControlCollection(Control owner, Type paneType, Type stackType) : base(owner)
        {
            this.paneType = paneType;
            this.stackType = stackType;
        }

        public override void Add(Control value)
        {
            if (value != null && (paneType != null || stackType != null)
                && !(paneType != null && paneType.IsInstanceOfType(value))
                && !(stackType != null && stackType.IsInstanceOfType(value)))
                throw new ArgumentException("A navigation stack holds only navigation panes.", "value");
            base.Add(value);
        }
    }
}
