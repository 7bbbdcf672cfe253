/*
 * Holds a popup location together with a separate flag saying whether a location is set; the flag
 * changes only through SetHasPosition, never through the constructors.
 */
namespace App.Controls {
    public class PopupPosition {
        private System.Drawing.Point position = System.Drawing.Point.Empty;
        private bool hasPosition = false;
        /// <summary>
        /// A single shared instance with no point and the flag false.
        /// </summary>
        public static readonly PopupPosition Empty = new PopupPosition();
        public PopupPosition() {}
        public PopupPosition(System.Drawing.Point pt) {
            position = pt;
        }
        public bool HasPosition() {
            return hasPosition;
        }
        /// <summary>HasPosition.</summary>
        public bool A() { return HasPosition(); }
        public void SetHasPosition(bool value) {
            hasPosition = value;
        }
        public System.Drawing.Point GetPosition() {
            return position;
        }
        public void SetPosition(System.Drawing.Point value) {
            position = value;
        }
    }
}
