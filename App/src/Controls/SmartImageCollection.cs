// The separate pictures an ImageStrip holds when it has no strip bitmap: a list of images that
// raises ImageCollectionChanged when it changes.
using System;
using System.Collections;
using System.Drawing;

namespace App.Controls
{
    public class SmartImageCollection : CollectionBase
    {
        public event EventHandler ImageCollectionChanged;

        public int Add(Image image) { return List.Add(image); }

        public void AddRange(Image[] images)
        {
            foreach (Image i in images) InnerList.Add(i);
            OnChanged();
        }

        public void Remove(Image image) { List.Remove(image); }

        public Image this[int index]
        {
            get { return (Image)List[index]; }
            set { List[index] = value; }
        }

        /// <summary>The image at an index.</summary>
        public Image GetImages(int index) { return (Image)InnerList[index]; }

        protected override void OnInsertComplete(int index, object value) { OnChanged(); }
        protected override void OnRemoveComplete(int index, object value) { OnChanged(); }
        protected override void OnSetComplete(int index, object oldValue, object newValue) { OnChanged(); }
        protected override void OnClearComplete() { OnChanged(); }

        private void OnChanged()
        {
            if (ImageCollectionChanged != null) ImageCollectionChanged(this, EventArgs.Empty);
        }
    }
}
