namespace App.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using Imaging;

	/// <summary>
	/// Corresponds to Color Start and Color End properties.
	/// </summary>
	public class ColorGradient
	{
		#region // Data Members [3]

		private Color colorStart = Color.Empty;
		private Color colorEnd = Color.Empty;
		private string combinedColorString = string.Empty;

		#endregion // Data Members

	  #region // Event Handlers [1]

	  /// <summary>
	  /// Occurs when a gradient property is changed.
	  /// </summary>
	  public event GradientChangedHandler GradientChanged;

	  #endregion // Event Handlers

	  #region // Constructors [2]
    /// <summary>
    /// Constructor1.
    /// </summary>
    public ColorGradient()
    {
    }

    /// <summary>
    /// Constructor2.
    /// </summary>
    /// <param name="start">Start Color.</param>
    /// <param name="end">End Color.</param>
    public ColorGradient(Color start, Color end)
		{
			colorStart = start;
			colorEnd = end;
		}

    #endregion // Constructors

	  #region // ToString() overriden [1]
    /// <summary>
    /// Returns properties of this object as a string.
    /// </summary>
    public override string ToString()
		{
			// Contains only the two colours; the label is left out.
			return "Start Color: " + colorStart.ToString() + " End Color: " + colorEnd.ToString();
		}
		#endregion  //ToString() 
		
	  #region // OnGradientChanged [1]
    /// <summary>
    /// Helper routine to raise the GradientChanged event.
    /// </summary>
    /// <param name="property">Identifies the property changed.</param>
    protected virtual void OnGradientChanged(GradientColorProperty property)
    {
      if (this.GradientChanged!=null)
          this.GradientChanged(this, property);
    }
    #endregion // OnGradientChanged

	  #region // Properties [9]
    /// <summary>
    /// Gets or sets the start Color of the control.
    /// </summary>
    [DefaultValue(typeof(Color), "Empty"), Category("Appearance"), Description("Gets or sets the start Color of the control.")]
    public Color StartColor
	  {
	  	get{ return colorStart; }
	  	set
	  	{
	  		// Setting the same value raises no event.
	  		if (colorStart != value)
	  		{
	  			colorStart = value;
	  			this.OnGradientChanged(GradientColorProperty.StartColor);
	  		}
	  	}
	  }
		/// <summary>
		/// The colours are serialized only when not Empty, which matches their DefaultValue.
		/// </summary>
		private bool ShouldSerializeStartColor()
		{ return colorStart != Color.Empty; }
		private void ResetStartColor()
		{ this.StartColor = Color.Empty; }

		/// <summary>
		/// Gets or sets the end Color of the control.
		/// </summary>
    [DefaultValue(typeof(Color), "Empty"), Category("Appearance"), Description("Gets or sets the end Color of the control.")]
    public Color EndColor
	  {
	  	get{ return colorEnd; }
	  	set
			{
				if (colorEnd != value)
				{
					colorEnd = value;
					this.OnGradientChanged(GradientColorProperty.EndColor);
				}
			}
		}
		private bool ShouldSerializeEndColor()
		{ return colorEnd != Color.Empty; }
		private void ResetEndColor()
		{ this.EndColor = Color.Empty; }


    /// <summary>
    /// Gets or sets the combined informative string.
    /// </summary>
    [DefaultValue(""), Category("Appearance"), Description("Gets or sets the combined informative string.")]
    public string Label
		{
			get{ return combinedColorString; }
			set
			{
				if (combinedColorString != value)
				{
					combinedColorString = value;
					this.OnGradientChanged(GradientColorProperty.Label);
				}
			}
		}
    private bool ShouldSerializeLabel()
    { return combinedColorString != string.Empty; }
    /// <summary>
    /// Clears the label without raising GradientChanged, unlike the colour reset methods.
    /// </summary>
    private void ResetLabel()
    {
      combinedColorString = string.Empty;
    }

    #endregion // Properties
  } // End of ColorGradient

	/// <summary>
	/// Group box whose title can be aligned to the left, the center or the right.
	/// </summary>
	public partial class AlignedGroupBox : GroupBox
	{
		#region Central Event Handlers [1]
		/// <summary>
		/// Occurs when an appearance property is changed.
		/// </summary>
		public event AppearanceChangedHandler AppearanceChanged;
    #endregion		//Central Event Handlers

		#region Data Members [8]

		private ArrowStyle borderKind = ArrowStyle.Normal;
    private TitleAlign titleAlign = TitleAlign.Left;
    private Color borderColor = Color.Empty;
    private Size titleSize = System.Drawing.Size.Empty;
    private global::e.CharAbc titleCharAbc;

    private const int titleIndent = 9;
    private const int textPadding = 2;
    private const int widthMargin = 6;
		#endregion // Data Members

		#region Constructors [1]
		public AlignedGroupBox()
		{
			// User painting with double buffering replaces the system group box drawing.
			base.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}
		#endregion // Constructors

		#region Public features [4]
		
		#region  Basic [4]
    /// <summary>
    /// Gets or sets the border color of the control.
    /// </summary>
    [Category("Appearance"), Description("Gets or sets the border color of the control.")]
    public Color BorderColor
    {
			get
			{
				// Empty means use the default border colour, so the getter never returns Empty.
				if (borderColor == Color.Empty)
					return ColorUtility.DefaultBorderColor();
				return borderColor;
			}
			set
			{
				if (borderColor != value)
				{
					borderColor = value;
					this.OnAppearanceChanged(AppearanceProperty.BorderColor);
				}
			}
		}
		private bool ShouldSerializeBorderColor()
		{ return borderColor != Color.Empty; }
		private void ResetBorderColor()
		{ this.BorderColor = Color.Empty; }

    /// <summary>
    /// Gets or sets the flat style of the frame; only the standard style is accepted.
    /// </summary>
    [Category("Appearance"), Description("Gets or sets the flat style of the frame.")]
    public FlatStyle FrameStyle
		{
			get{ return base.FlatStyle; }
			set
			{
				// Only FlatStyle.Standard is accepted; other values are ignored because the
				// control paints itself.
				if (value == FlatStyle.Standard)
					base.FlatStyle = value;
			}
		}

    /// <summary>
    /// Gets or sets the alignment of the title.
    /// </summary>
    [Category("Appearance"), Description("Gets or sets the alignment of the title.")]
    public TitleAlign TitleAlign
	  {
	  	get{ return titleAlign; }
	  	set
	  	{
	  		if (titleAlign != value)
	  		{
	  			titleAlign = value;
	  			this.OnAppearanceChanged(AppearanceProperty.TitleAlign);
	  		}
	  	}
	  }

	  /// <summary>
	  /// Gets or sets the border kind of the control.
	  /// </summary>
    [Category("Appearance"), Description("Gets or sets the border kind of the control.")]
    public ArrowStyle BorderKind
    {
	  	get{ return borderKind; }
	  	set
	  	{
	  		if (borderKind!=value)
	  		{
	  			borderKind = value;
	  			this.OnAppearanceChanged(AppearanceProperty.BorderKind);
	  		}
	  	}
	  }
        #endregion	//Basic
		#endregion //Public Features 
		
		#region Private Features [1]

		/// <summary>
		/// Helper routine to raise the AppearanceChanged event.
		/// </summary>
		/// <param name="property">Identifies the property changed.</param>
		protected virtual void OnAppearanceChanged(AppearanceProperty property)
		{
			// Raises AppearanceChanged, then repaints so the change shows at once.
			if (this.AppearanceChanged != null)
				this.AppearanceChanged(this, property);
		
			this.Invalidate();
		}
		#endregion	//Private Features

		#region Overriden Features [2]
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// In the flat kind with a background image, only the back colour is filled.
			if ((borderKind == ArrowStyle.Flat) && (this.BackgroundImage != null))
			{
				using (Brush brush = new SolidBrush(this.BackColor))
					pevent.Graphics.FillRectangle(brush, base.ClientRectangle);
			}
			else
				base.OnPaintBackground(pevent);
		}

		/// <summary>
		/// The frame is drawn first so the title background can then cover it under the text.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			
            this.DrawFrame(g);

			this.DrawTextString(g);
		}
		#endregion	//Overriden Features

        #region // DrawTextString [2]

        /// <summary>
        /// Draws the title text.
        /// </summary>
        private void DrawTextString(Graphics g)
		{
			// An empty title draws nothing, not even its background.
			if ((this.Text == null) || (this.Text == string.Empty))
				return;

			Rectangle bounds = ClientRectangle;
			Color foreColor = this.ForeColor;
			if (!base.Enabled)
				foreColor = SystemColors.GrayText;
				
			// The flat kind always uses the active caption colour, even when disabled.
			if ( borderKind == ArrowStyle.Flat )
				foreColor = SystemColors.ActiveCaption;

			// Align to the left.
			if ( titleAlign == TitleAlign.Left )
			{
				// The title starts 9 pixels in, shifted by the width of the first glyph's A
				// overhang; its height adds 2 pixels of padding above and below.
				Rectangle stringRect = new Rectangle(bounds.Left + titleIndent + Math.Abs(titleCharAbc.abcA), bounds.Top, titleSize.Width, titleSize.Height + textPadding * 2);
				
				this.DrawStringBackground(g, stringRect);

				GdiTextHelper.DrawText(g, this.Text, this.Font, stringRect, foreColor);
			}
			else if ( titleAlign == TitleAlign.Center )// Align to the center.
			{
				// Centres the title box including padding and margin; e.g. width 200 and title
				// width 50 give (200 - 58) / 2 = 71.
				int xLeft = (bounds.Left + (bounds.Width - (titleSize.Width + textPadding + widthMargin)) / 2);
				Rectangle stringRect = new Rectangle(xLeft + textPadding + Math.Abs(titleCharAbc.abcA) + 1, bounds.Top, titleSize.Width, titleSize.Height + textPadding * 2);
				
				this.DrawStringBackground(g, stringRect);

				GdiTextHelper.DrawText(g, this.Text, this.Font, stringRect, foreColor);
			}
			else if ( titleAlign == TitleAlign.Right )// Align to the right.
			{
				// Keeps the title the same 9-pixel indent from the right edge.
				int xLeft = (bounds.Right - (titleSize.Width + textPadding + widthMargin + titleIndent));
				Rectangle stringRect = new Rectangle(xLeft + Math.Abs(titleCharAbc.abcA) + 1, bounds.Top, titleSize.Width, titleSize.Height + textPadding * 2);

				this.DrawStringBackground(g, stringRect);

				GdiTextHelper.DrawText(g, this.Text, this.Font, stringRect, foreColor);
			}
		}

		/// <summary>
		/// Erases the frame behind the title unless the kind is Normal; the box is 6 pixels wider
		/// and 4 pixels taller than the text.
		/// </summary>
		private void DrawStringBackground(Graphics g, Rectangle textRect)
		{
		
			if (borderKind != ArrowStyle.Normal)
			{
				Rectangle inflatedRect = new Rectangle(textRect.Left - textPadding + 1, textRect.Top, textRect.Width + widthMargin, textRect.Height + textPadding * 2);
				using (Brush eraseBrush = new SolidBrush(BackColor))
				{
					g.FillRectangle(eraseBrush, inflatedRect);
				}
			}
		}
		#endregion	//DrawTextString

	} // End of AlignedGroupBox
}
