// A small self-painted button of the ImageButton kind: the side buttons of DropDownBox and the
// button combo boxes (their layout calls it by obfuscated names: a() is the alignment, dpe()
// ClearState, B(bool) Hot, C(bool) AutoTrack, ahf UseThemes, a(bool) Flat) and the sizing grip
// of PopupForm (CursorKind, IsSelected, a(ArrowStyle)). ButtonStrip lays its buttons out with the
// steps ButtonTextBox takes on an ImageButton, under other names: UpdateButtonExSatus() is
// DisableSelectable(), ShowFrame FocusRingThick, EnableBorder AllowResize, IsComboBoxButton
// forceDimmed, ShowBorder DrawBorder.
using System.ComponentModel;
using System.Windows.Forms;

namespace App.Controls
{
    [ToolboxItem(false)]
    public class SizeGrip : ImageButton
    {
        private ButtonAlignment align = ButtonAlignment.Left;
        private bool hot;
        private bool autoTrack;
        private bool flat;
        private bool useThemes;
        private bool isSelected;

        public SizeGrip()
        {
            SetStyle(ControlStyles.Selectable, false);
        }

        /// <summary>The side of the owner the button sits on.</summary>
        public ButtonAlignment Align
        {
            get { return align; }
            set
            {
                if (align != value)
                {
                    align = value;
                    OnPropertyChanged(ButtonExProperty.Align);
                }
            }
        }
        public ButtonAlignment Alignment { get { return Align; } set { Align = value; } }
        public ButtonAlignment a() { return Align; }

        /// <summary>Shown hot (as under the mouse).</summary>
        public bool Hot { get { return hot; } set { if (hot != value) { hot = value; Invalidate(); } } }
        public void B(bool value) { Hot = value; }

        /// <summary>While true, the button follows the owner's layout changes without repainting.</summary>
        public bool AutoTrack { get { return autoTrack; } set { autoTrack = value; } }
        public void C(bool value) { AutoTrack = value; }

        /// <summary>Drawn flat (toolbar look).</summary>
        public bool Flat
        {
            get { return flat; }
            set
            {
                if (flat != value)
                {
                    flat = value;
                    RenderMode = value ? ArrowStyle.Flat : ArrowStyle.Default;
                }
            }
        }
        public void a(bool value) { Flat = value; }

        public bool UseThemes { get { return useThemes; } set { useThemes = value; } }
        public bool ahf { get { return UseThemes; } set { UseThemes = value; } }

        /// <summary>Drops the hot and selected look.</summary>
        public void ClearState()
        {
            hot = false;
            isSelected = false;
            Invalidate();
        }
        public void dpe() { ClearState(); }

        /// <summary>The grip picture (a stock image).</summary>
        public GripCursor CursorKind { get { return StockImage; } set { StockImage = value; } }

        public bool IsSelected { get { return isSelected; } set { if (isSelected != value) { isSelected = value; Invalidate(); } } }

        /// <summary>The look of the grip (RenderMode).</summary>
        public void a(ArrowStyle style) { RenderMode = style; }

        /// <summary>PropertyChanged under the names the owners use.</summary>
        public event ButtonChangedHandler ButtonChanged { add { PropertyChanged += value; } remove { PropertyChanged -= value; } }
        public void a(ButtonChangedHandler handler) { PropertyChanged += handler; }
        public void B(ButtonChangedHandler handler) { PropertyChanged -= handler; }
        public event ButtonChangedHandler OnButtonExPropertyChange { add { PropertyChanged += value; } remove { PropertyChanged -= value; } }

        /// <summary>The button no longer takes the focus (it sits in its owner's edit box).</summary>
        public void UpdateButtonExSatus() { DisableSelectable(); }
        /// <summary>FocusRingThick.</summary>
        public bool ShowFrame { get { return FocusRingThick; } set { FocusRingThick = value; } }
        /// <summary>AllowResize: the owner opens it while it sets the button's bounds.</summary>
        public bool EnableBorder { get { return AllowResize; } set { AllowResize = value; } }
        /// <summary>The image is drawn dimmed when disabled, whatever the RenderMode.</summary>
        public bool IsComboBoxButton { get { return forceDimmed; } set { forceDimmed = value; } }
        /// <summary>DrawBorder.</summary>
        public bool ShowBorder { get { return DrawBorder; } set { DrawBorder = value; } }
    }
}
