// The buttons a drop-down or combo box hosts at its sides (DropDownBox, ButtonComboBox,
// ButtonBarComboBox; ButtonStrip and ButtonTextBox keep buttons the same way). Insert, remove and
// clear are reported to the owner, which lays the buttons out. The events go by several names in
// the callers' files: ItemInserted/InsertComplete/b(...)/AddItemInserted are one event.
using System;
using System.Collections;

namespace App.Controls
{
    public delegate void ButtonEventHandler(int index, object value);
    public delegate void ResetHandler();

    public class ButtonCollection : CollectionBase
    {
        public event ButtonEventHandler ItemInserted;
        public event ButtonEventHandler ItemRemoved;
        public event ResetHandler ItemsReset;

        public event ButtonEventHandler InsertComplete { add { ItemInserted += value; } remove { ItemInserted -= value; } }
        public event ButtonEventHandler RemoveComplete { add { ItemRemoved += value; } remove { ItemRemoved -= value; } }
        public event ResetHandler ClearComplete { add { ItemsReset += value; } remove { ItemsReset -= value; } }

        public void AddItemInserted(ButtonEventHandler h) { ItemInserted += h; }
        public void RemoveItemInserted(ButtonEventHandler h) { ItemInserted -= h; }
        public void AddItemRemoved(ButtonEventHandler h) { ItemRemoved += h; }
        public void RemoveItemRemoved(ButtonEventHandler h) { ItemRemoved -= h; }
        public void AddCleared(ResetHandler h) { ItemsReset += h; }
        public void RemoveCleared(ResetHandler h) { ItemsReset -= h; }

        /// <summary>AddItemInserted.</summary>
        public void b(ButtonEventHandler h) { AddItemInserted(h); }
        /// <summary>AddCleared.</summary>
        public void b(ResetHandler h) { AddCleared(h); }
        /// <summary>AddItemRemoved.</summary>
        public void d(ButtonEventHandler h) { AddItemRemoved(h); }
        /// <summary>RemoveItemInserted.</summary>
        public void C(ButtonEventHandler h) { RemoveItemInserted(h); }
        /// <summary>RemoveCleared.</summary>
        public void C(ResetHandler h) { RemoveCleared(h); }
        /// <summary>RemoveItemRemoved.</summary>
        public void E(ButtonEventHandler h) { RemoveItemRemoved(h); }

        /// <summary>The buttons the last Clear took out: ItemsReset is raised once the list is
        /// empty.</summary>
        public SizeGrip[] Cleared { get { return cleared; } }
        private SizeGrip[] cleared = new SizeGrip[0];

        protected override void OnClear()
        {
            base.OnClear();
            cleared = new SizeGrip[Count];
            InnerList.CopyTo(cleared);
        }

        public SizeGrip this[int index] { get { return (SizeGrip)List[index]; } }
        public SizeGrip A(int index) { return this[index]; }

        public int Add(SizeGrip button) { return List.Add(button); }
        public int A(SizeGrip button) { return Add(button); }
        public void Remove(SizeGrip button) { List.Remove(button); }
        public bool Contains(SizeGrip button) { return List.Contains(button); }
        public int IndexOf(SizeGrip button) { return List.IndexOf(button); }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            if (ItemInserted != null) ItemInserted(index, value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            if (ItemRemoved != null) ItemRemoved(index, value);
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            if (ItemsReset != null) ItemsReset();
        }
    }
}
