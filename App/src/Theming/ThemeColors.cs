/*
 * Holds the seven colors of one theme, from background and stripe to control and text drop shadow.
 * Each color lives in a private field and is read and written through a pair of same-named methods
 * rather than a C# property. Instances come from the empty constructor, the seven-argument
 * constructor, or CreateDefault, which fills them from ColorUtility and system colors.
 */
using System.Windows.Forms.Design;
using System.Drawing;

namespace App.Theming
{
    public partial class ThemeColors
    {
        /// <summary>
        /// Each field is read by the no-argument method of the same name below and replaced by its
        /// one-argument overload, with no check on the value.
        /// </summary>
        private System.Drawing.Color backgroundColor;
        private System.Drawing.Color stripeColor;
        private System.Drawing.Color selectionColor;
        private System.Drawing.Color borderColor;
        private System.Drawing.Color pressedColor;
        private System.Drawing.Color controlColor;
        private System.Drawing.Color textDropShadowColor;

        /// <summary>
        /// Leaves every field at default(Color), which is Color.Empty, until the setters fill them.
        /// </summary>
        public ThemeColors()
        {
        }

        /// <summary>
        /// The sixth parameter is the drop-shadow color and the seventh the control color, the
        /// reverse of the field order, so callers must pass them in this order.
        /// </summary>
        public ThemeColors(System.Drawing.Color backgroundColor, System.Drawing.Color stripeColor, System.Drawing.Color selectionColor, System.Drawing.Color borderColor, System.Drawing.Color pressedColor, System.Drawing.Color textDropShadowColor, System.Drawing.Color controlColor)
        {
            this.backgroundColor = backgroundColor;
            this.stripeColor = stripeColor;
            this.selectionColor = selectionColor;
            this.borderColor = borderColor;
            this.pressedColor = pressedColor;
            this.controlColor = controlColor;
            this.textDropShadowColor = textDropShadowColor;
        }
        #region Properties
        /// <summary>
        /// Reading and writing share one name and differ only by overload: BackgroundColor()
        /// returns the color, BackgroundColor(c) replaces it.
        /// </summary>
        public Color BackgroundColor()
        {
            return this.backgroundColor;
        }
        public void BackgroundColor(System.Drawing.Color value)
        {
            this.backgroundColor = value;
        }
        public Color StripeColor()
        {
            return this.stripeColor;
        }
        public void StripeColor(System.Drawing.Color value)
        {
            this.stripeColor = value;
        }
        public Color SelectionColor()
        {
            return this.selectionColor;
        }
        public void SelectionColor(System.Drawing.Color value)
        {
            this.selectionColor = value;
        }
        public Color BorderColor()
        {
            return this.borderColor;
        }
        public void BorderColor(System.Drawing.Color value)
        {
            this.borderColor = value;
        }
        public Color PressedColor()
        {
            return this.pressedColor;
        }
        public void PressedColor(System.Drawing.Color value)
        {
            this.pressedColor = value;
        }
        public Color ControlColor()
        {
            return this.controlColor;
        }
        public void ControlColor(System.Drawing.Color value)
        {
            this.controlColor = value;
        }
        public Color TextDropShadowColor()
        {
            return this.textDropShadowColor;
        }
        public void TextDropShadowColor(System.Drawing.Color value)
        {
            this.textDropShadowColor = value;
        }
        #endregion
        /// <summary>
        /// Builds a new instance on each call, so changing one result leaves the others as they
        /// were. By the constructor's order, GrayText becomes the drop-shadow color and Control the
        /// control color, while the first five colors come from ColorUtility.
        /// </summary>
        public static ThemeColors CreateDefault()
        {
            ThemeColors colors = new ThemeColors(global::Imaging.ColorUtility.a(), global::Imaging.ColorUtility.D(), global::Imaging.ColorUtility.kk(), 
                global::Imaging.ColorUtility.e(), global::Imaging.ColorUtility.b(), 
                System.Drawing.SystemColors.GrayText,
                System.Drawing.SystemColors.Control);

            return colors;
        }
    }
}
