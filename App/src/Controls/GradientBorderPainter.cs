/*
 * The painter draws into a Graphics the caller supplies. Paint and PaintWithSides both go through
 * PaintCore, which picks PaintGradient or PaintSolid from the render mode and whether both
 * gradient colours are set. The BorderSide flags let a row of neighbouring controls share one
 * outline. Top and bottom plus one side make a rounded end piece, and top and bottom alone make a
 * straight middle piece. The setters only store values and raise nothing, so the owning control
 * must repaint to show a change.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
    /// <summary>
    /// Paints a control's background and border, either solid or as a gradient,
    /// optionally with rounded corners.
    /// </summary>
    public class GradientBorderPainter : Component
    {
        /// <summary>
        /// Corner size in pixels for the rounded paths; the plain rounded clip region uses 4
        /// instead.
        /// </summary>
        private const int CornerSize = 8;

        /// <summary>
        /// This is the solid-mode fill for an enabled control. Its default is read once, when the
        /// painter is created, while ShouldSerializeBaseColor and ResetBaseColor call
        /// ColorUtility.GetBaseColor again on each call.
        /// </summary>
        private Color baseColor = ColorUtility.GetBaseColor();
        private Color outlineColor = SystemColors.Highlight;
        /// <summary>
        /// This is the solid-mode fill when the control is disabled. This class has no accessor for
        /// it, so it always keeps SystemColors.Control.
        /// </summary>
        private Color disabledColor = SystemColors.Control;
        private Color fillColor = SystemColors.Window;
        private Color gradientStartColor = SystemColors.Window;
        /// <summary>
        /// The default is a lightened highlight colour, and ShouldSerializeGradientEndColor and
        /// ResetGradientEndColor compare against the same expression.
        /// </summary>
        private Color gradientEndColor = ControlPaint.Light(SystemColors.Highlight);
        private LinearGradientMode gradientMode = LinearGradientMode.Vertical;
        private bool useRoundedCorners = true;
        /// <summary>
        /// Gradient is the default, but PaintCore still falls back to the solid style when a
        /// gradient colour is Color.Empty.
        /// </summary>
        private BorderRenderMode renderMode = BorderRenderMode.Gradient;

        public GradientBorderPainter()
        {
        }

        public Color GetFillColor()
        {
            return fillColor;
        }

        public void SetFillColor(Color value)
        {
            fillColor = value;
        }

        /// <summary>
        /// The ShouldSerialize methods compare against the same defaults as the fields, so the
        /// designer saves only changed values.
        /// </summary>
        public bool ShouldSerializeFillColor()
        {
            return fillColor != SystemColors.Window;
        }

        private void ResetFillColor()
        {
            SetFillColor(SystemColors.Window);
        }

        public Color GetBaseColor()
        {
            return baseColor;
        }

        public void SetBaseColor(Color value)
        {
            baseColor = value;
        }

        public bool ShouldSerializeBaseColor()
        {
            return baseColor != ColorUtility.GetBaseColor();
        }

        private void ResetBaseColor()
        {
            SetBaseColor(ColorUtility.GetBaseColor());
        }

        public Color GetOutlineColor()
        {
            return outlineColor;
        }

        public void SetOutlineColor(Color value)
        {
            outlineColor = value;
        }

        public bool ShouldSerializeOutlineColor()
        {
            return outlineColor != SystemColors.Highlight;
        }

        private void ResetOutlineColor()
        {
            SetOutlineColor(SystemColors.Highlight);
        }

        public Color GetGradientStartColor()
        {
            return gradientStartColor;
        }

        public void SetGradientStartColor(Color value)
        {
            // The equality check only skips a redundant store. No event is raised and nothing is
            // repainted either way.
            if (gradientStartColor != value)
            {
                gradientStartColor = value;
            }
        }

        private bool ShouldSerializeGradientStartColor()
        {
            return gradientStartColor != SystemColors.Window;
        }

        private void ResetGradientStartColor()
        {
            SetGradientStartColor(SystemColors.Window);
        }

        public Color GetGradientEndColor()
        {
            return gradientEndColor;
        }

        public void SetGradientEndColor(Color value)
        {
            if (gradientEndColor != value)
            {
                gradientEndColor = value;
            }
        }

        private bool ShouldSerializeGradientEndColor()
        {
            return gradientEndColor != ControlPaint.Light(SystemColors.Highlight);
        }

        private void ResetGradientEndColor()
        {
            SetGradientEndColor(ControlPaint.Light(SystemColors.Highlight));
        }

        public LinearGradientMode GetGradientMode()
        {
            return gradientMode;
        }

        public void SetGradientMode(LinearGradientMode value)
        {
            if (gradientMode != value)
            {
                gradientMode = value;
            }
        }

        public bool GetUseRoundedCorners()
        {
            return useRoundedCorners;
        }

        public void SetUseRoundedCorners(bool value)
        {
            if (useRoundedCorners != value)
            {
                useRoundedCorners = value;
            }
        }

        public BorderRenderMode GetRenderMode()
        {
            return renderMode;
        }

        public void SetRenderMode(BorderRenderMode value)
        {
            if (renderMode != value)
            {
                renderMode = value;
            }
        }

        public void Paint(Graphics g, Rectangle bounds, bool enabled)
        {
            // BorderSide.All sets both Left and Right, so neither rounded-end flag holds and the
            // whole shape gets rounded corners.
            PaintCore(g, bounds, enabled, BorderSide.All);
        }

        /// <summary>
        /// For example, Top|Bottom|Left paints a piece with rounded corners only on its left, and
        /// Top|Bottom paints a middle piece with straight top and bottom lines.
        /// </summary>
        public void PaintWithSides(Graphics g, Rectangle bounds, bool enabled, BorderSide borderSide)
        {
            PaintCore(g, bounds, enabled, borderSide);
        }

        /// <summary>
        /// Gradient painting needs both gradient colours set; if either is Color.Empty, the solid
        /// style is used even in gradient mode.
        /// </summary>
        private void PaintCore(Graphics g, Rectangle bounds, bool enabled, BorderSide borderSide)
        {
            bool hasGradient = gradientStartColor != Color.Empty && gradientEndColor != Color.Empty;
            // In solid mode the gradient colours are ignored, and in gradient mode baseColor and
            // disabledColor are ignored.
            if (renderMode == BorderRenderMode.Gradient && hasGradient)
            {
                PaintGradient(g, bounds, enabled, borderSide);
                return;
            }
            PaintSolid(g, bounds, enabled, borderSide);
        }

        /// <summary>
        /// True if any bit of side is set in sides.
        /// </summary>
        private static bool HasSide(BorderSide sides, BorderSide side)
        {
            // For example, sides Top|Left with side Left gives true, and sides Top|Bottom with
            // side Left gives false.
            return (sides & side) != 0;
        }

        /// <summary>
        /// A left-rounded shape takes priority; if neither side is open, all four corners are
        /// rounded.
        /// </summary>
        private GraphicsPath CreateBorderPath(Rectangle bounds, bool roundLeft, bool roundRight)
        {
            Size corner = new Size(CornerSize, CornerSize);
            // Callers compute roundLeft and roundRight so they cannot both be true, because each
            // one requires the other side's flag to be absent.
            if (roundLeft)
            {
                return BitmapUtility.CreateLeftRoundedPath(bounds, corner);
            }
            if (roundRight)
            {
                return BitmapUtility.CreateRightRoundedPath(bounds, corner);
            }
            return BitmapUtility.CreateRoundedPath(bounds, corner);
        }

        private Region CreateClipRegion(Rectangle bounds, bool roundLeft, bool roundRight)
        {
            Size corner = new Size(CornerSize, CornerSize);
            if (roundLeft)
            {
                return BitmapUtility.CreateLeftRoundedRegion(bounds, corner);
            }
            if (roundRight)
            {
                return BitmapUtility.CreateRightRoundedRegion(bounds, corner);
            }
            return BitmapUtility.CreateRoundedRegion(bounds, 4);
        }

        /// <summary>
        /// Clip and smoothing are restored afterwards because the Graphics comes from the caller.
        /// </summary>
        private void FillClipped(Graphics g, Brush brush, GraphicsPath path, Region clip)
        {
            Region oldClip = g.Clip;
            SmoothingMode oldSmoothing = g.SmoothingMode;
            g.Clip = clip;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The fill is antialiased, but the clip region keeps any smoothing from spreading past
            // the intended outline.
            g.FillPath(brush, path);
            g.SmoothingMode = oldSmoothing;
            g.Clip = oldClip;
        }

        private void PaintGradient(Graphics g, Rectangle bounds, bool enabled, BorderSide borderSide)
        {
            // Top and bottom together with one side mean a rounded end on that side; top and
            // bottom alone mean a middle segment that draws only horizontal lines.
            bool topAndBottom = HasSide(borderSide, BorderSide.Top) && HasSide(borderSide, BorderSide.Bottom);
            // Worked cases: Top|Bottom|Left gives roundLeft only, Top|Bottom|Right gives
            // roundRight only, Top|Bottom gives linesOnly, and All gives none of the three, which
            // means a fully rounded border.
            bool roundLeft = HasSide(borderSide, BorderSide.Left) && !HasSide(borderSide, BorderSide.Right) && topAndBottom;
            bool roundRight = HasSide(borderSide, BorderSide.Right) && !HasSide(borderSide, BorderSide.Left) && topAndBottom;
            bool linesOnly = topAndBottom && !HasSide(borderSide, BorderSide.Left) && !HasSide(borderSide, BorderSide.Right);

            // path stays null when rounded corners are off. Every later use of it is guarded by
            // useRoundedCorners.
            GraphicsPath path = null;
            if (useRoundedCorners)
            {
                path = CreateBorderPath(bounds, roundLeft, roundRight);
            }

            Color startColor = gradientStartColor;
            Color endColor = gradientEndColor;
            if (!enabled)
            {
                // A disabled control lightens the gradient and the outline instead of changing
                // their hues.
                startColor = ControlPaint.LightLight(gradientStartColor);
                endColor = ControlPaint.LightLight(gradientEndColor);
            }

            // The brush spans the whole bounds, so the gradient runs across the full control
            // whatever shape is filled.
            using (LinearGradientBrush brush = new LinearGradientBrush(bounds, startColor, endColor, gradientMode))
            {
                // A middle piece fills its full rectangle even with rounded corners on, so its
                // square ends meet its neighbours.
                if (useRoundedCorners && !linesOnly)
                {
                    FillClipped(g, brush, path, CreateClipRegion(bounds, roundLeft, roundRight));
                }
                else
                {
                    g.FillRectangle(brush, bounds);
                }
            }

            Color penColor = enabled ? outlineColor : ControlPaint.LightLight(outlineColor);
            using (Pen pen = new Pen(penColor))
            {
                if (linesOnly)
                {
                    // Rectangle.Right and Bottom lie one past the last pixel. With bounds
                    // 0,0,100,20 the lines fall on y=0 and y=19 and run from x=0 to x=99.
                    g.DrawLine(pen, bounds.Left, bounds.Top, bounds.Right - 1, bounds.Top);
                    g.DrawLine(pen, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
                }
                else if (useRoundedCorners)
                {
                    g.DrawPath(pen, path);
                }
                else
                {
                    // Subtracting one keeps the one-pixel pen inside bounds. A 100×20 control gets
                    // an outline covering x 0..99 and y 0..19.
                    g.DrawRectangle(pen, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
                }
            }

            // Only end pieces go on to patch their open edge. Full borders and middle pieces are
            // finished here.
            if (!roundLeft && !roundRight)
            {
                return;
            }

            // Paint over the border on the open side so the control joins its neighbour.
            using (LinearGradientBrush edgeBrush = new LinearGradientBrush(bounds, startColor, endColor, gradientMode))
            {
                // A one-pixel column, inset by a pixel at top and bottom, painted over the outline
                // on the side away from the rounded end.
                int edgeLeft = roundLeft ? bounds.Right - 1 : bounds.Left;
                // With bounds 0,0,100,20 and roundLeft, the column sits at x=99 and runs from y=1
                // to y=18. It uses a brush built on the same bounds and colours, so it matches the
                // fill beneath it.
                g.FillRectangle(edgeBrush, new Rectangle(edgeLeft, bounds.Top + 1, 1, bounds.Height - 2));
            }
        }

        private void PaintSolid(Graphics g, Rectangle bounds, bool enabled, BorderSide borderSide)
        {
            // The outline colour stays outlineColor here even when disabled. The disabled branches
            // below either skip the outline or redraw it in the fill colour.
            Color backColor = enabled ? baseColor : disabledColor;
            Color borderColor = outlineColor;

            bool topAndBottom = HasSide(borderSide, BorderSide.Top) && HasSide(borderSide, BorderSide.Bottom);
            bool roundLeft = HasSide(borderSide, BorderSide.Left) && !HasSide(borderSide, BorderSide.Right) && topAndBottom;
            bool roundRight = HasSide(borderSide, BorderSide.Right) && !HasSide(borderSide, BorderSide.Left) && topAndBottom;
            bool linesOnly = topAndBottom && !HasSide(borderSide, BorderSide.Left) && !HasSide(borderSide, BorderSide.Right);
            // A middle piece is filled and outlined as a plain rectangle even when rounded corners
            // are on.
            bool drawRounded = useRoundedCorners && !linesOnly;

            GraphicsPath path = null;
            if (useRoundedCorners)
            {
                path = CreateBorderPath(bounds, roundLeft, roundRight);
            }

            using (Brush brush = new SolidBrush(backColor))
            {
                if (drawRounded)
                {
                    FillClipped(g, brush, path, CreateClipRegion(bounds, roundLeft, roundRight));
                }
                else
                {
                    g.FillRectangle(brush, bounds);
                }
            }

            // When disabled and square, no outline is drawn, so the edge keeps the fill colour
            // from FillRectangle. When disabled and rounded, the path is traced in the fill colour
            // so the antialiased edge matches.
            if (enabled)
            {
                using (Pen pen = new Pen(borderColor))
                {
                    if (drawRounded)
                    {
                        g.DrawPath(pen, path);
                    }
                    else
                    {
                        g.DrawRectangle(pen, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
                    }
                }
            }
            else if (drawRounded)
            {
                using (Pen pen = new Pen(backColor))
                {
                    g.DrawPath(pen, path);
                }
            }

            // Hide the side borders where the control joins its neighbours.
            if (linesOnly)
            {
                // This overwrites the left and right columns from Top+1 to Bottom-2 and keeps the
                // top and bottom outline rows. For a control 20 pixels high, that covers y 1..18.
                using (Pen pen = new Pen(backColor))
                {
                    g.DrawLine(pen, bounds.Left, bounds.Top + 1, bounds.Left, bounds.Bottom - 2);
                    g.DrawLine(pen, bounds.Right - 1, bounds.Top + 1, bounds.Right - 1, bounds.Bottom - 2);
                }
            }
            else if (roundRight)
            {
                // A right-rounded end piece covers its open left column in the fill colour, over
                // the same span as a middle piece.
                using (Pen pen = new Pen(backColor))
                {
                    g.DrawLine(pen, bounds.Left, bounds.Top + 1, bounds.Left, bounds.Bottom - 2);
                }
            }
        }
    }
}
