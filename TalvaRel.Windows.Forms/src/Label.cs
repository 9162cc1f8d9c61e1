/*
 * Paints a text label itself, with its own background, an optional border, horizontal or vertical
 * text and an optional 180-degree turn. Property setters store their values and invalidate.
 * OnPaint then rebuilds the pens, brushes and StringFormat from those fields on each paint, using
 * the size cached by OnSizeChanged. CreateParams and the BorderStyle setter together decide the
 * window styles: a Fixed3D border uses the client-edge style, and a transparent BackColor gets the
 * transparent style only while there is no border. Text direction follows RightToLeft, resolved
 * through the parent chain when it is Inherit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Text;
using System.Diagnostics;

namespace TalvaRel.Windows.Forms
{
   [ToolboxItem(true)]
   [ToolboxBitmap(typeof(System.Windows.Forms.Label))]
   [DesignerCategory("TalvaRel")]
   public class Label : Control
   {
      /// <summary>
      /// labelX and labelY are not assigned in this class, so the background and border start at
      /// the client origin; labelWidth and labelHeight follow the control size through
      /// OnSizeChanged.
      /// </summary>
      private float labelX;
      private float labelY;
      private float labelWidth;
      private float labelHeight;
      private float clipTransformX;
      private float clipTransformY;
      private RectangleF textRectF;
      private SizeF textSizeF;
      private Pen labelBorderPen;
      private SolidBrush labelForeColorBrush;
      private SolidBrush labelBackColorBrush;
      private bool _textRotated;
      private bool _autoSize;
      /// <summary>
      /// Holds RightToLeft as resolved for the current paint; it decides whether
      /// DirectionRightToLeft is added to the format flags.
      /// </summary>
      private RightToLeft topToBottom;
      private BorderStyle _borderStyle;
      private Orientation _layout;
      private TextRenderingHint _rendering;
      /// <summary>
      /// A single StringFormat is rewritten on each paint from TextAlign, TextLayout and the
      /// resolved direction.
      /// </summary>
      private StringFormat stringFormat = new StringFormat();
      private string _text = string.Empty;
      private Color _borderColor = SystemColors.WindowFrame;
      private ContentAlignment _textAlign = ContentAlignment.TopLeft;

      public Label()
      {
         // With Opaque set, the system paints no background, so OnPaint must cover the whole
         // control; UpdateStyles applies these styles before InitializeComponent runs.
         SetStyle(ControlStyles.Opaque, true);
         SetStyle(ControlStyles.UserPaint, true);
         SetStyle(ControlStyles.DoubleBuffer, true);
         SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
         SetStyle(ControlStyles.CacheText, true);
         SetStyle(ControlStyles.ResizeRedraw, true);
         SetStyle(ControlStyles.SupportsTransparentBackColor, true);
         UpdateStyles();
         InitializeComponent();
      }

      [DebuggerStepThrough]
      private void InitializeComponent()
      {
         base.AutoSize = _autoSize;

         // StringFormat
         stringFormat.FormatFlags = StringFormatFlags.NoClip;
         stringFormat.LineAlignment = StringAlignment.Near;
         stringFormat.Alignment = StringAlignment.Near;

         // Label dimensions
         if(_layout == Orientation.Horizontal)
         {
             Size = new Size(100, 24);
         }
         else
         {
             Size = new Size(24, 100);
         }
      }

      /// <summary>
      /// Rebuilds the drawing objects and the StringFormat from the current properties, fills and
      /// frames the label, draws the text, and then asks a transparent label's parent to repaint
      /// beneath it.
      /// </summary>
      protected override void OnPaint(PaintEventArgs e)
      {
         // The text area moves in by Padding.Left and Padding.Top plus 2, and its size shrinks by
         // Padding.Right and Padding.Bottom plus 2, so a 100x24 label with no padding gives (2, 2,
         // 98, 22).
         textRectF = new RectangleF(ClientRectangle.X + Padding.Left + 2, ClientRectangle.Y + Padding.Top + 2, ClientRectangle.Width - Padding.Right - 2, ClientRectangle.Height - Padding.Bottom - 2);
         textSizeF = e.Graphics.MeasureString(_text, Font, new SizeF(textRectF.Size), stringFormat);

         // Without FixedSingle the frame is drawn in the back color, so it does not show; a
         // zero-width pen draws one-pixel lines.
         if (BorderStyle == BorderStyle.FixedSingle)
         {
            labelBorderPen = new Pen(_borderColor, 0f);
         }
         else
         {
            labelBorderPen = new Pen(base.BackColor, 0f);
         }

         labelBackColorBrush = new SolidBrush(base.BackColor);
         labelForeColorBrush = new SolidBrush(base.ForeColor);

         // The clear is skipped for a transparent BackColor.
         if (base.BackColor != Color.Transparent)
         {
            e.Graphics.Clear(base.BackColor);
         }

         e.Graphics.FillRectangle(labelBackColorBrush, labelX, labelY, labelWidth, labelHeight);
         // Subtracting 1 keeps the right and bottom lines inside the control: for 100x24 the frame
         // spans pixels 0 to 99 across and 0 to 23 down.
         e.Graphics.DrawRectangle(labelBorderPen, labelX, labelY, labelWidth - 1f, labelHeight - 1f);

         // Inherit is resolved by walking up the parents until one has Yes or No; if none does,
         // topToBottom stays Inherit and no right-to-left flag is set.
         topToBottom = RightToLeft;
         if (RightToLeft == RightToLeft.Inherit && Parent != null)
         {
            Control parent = Parent;
            while (parent != null)
            {
               if (parent.RightToLeft != RightToLeft.Inherit)
               {
                  topToBottom = parent.RightToLeft;
                  break;
               }
               parent = parent.Parent;
            }
         }

         // In horizontal layout the top, middle or bottom part of TextAlign sets LineAlignment and
         // the left, center or right part sets Alignment, so BottomCenter gives Far and Center.
         if (_layout == Orientation.Horizontal)
         {
            switch (_textAlign)
            {
               case ContentAlignment.TopLeft:
                  stringFormat.LineAlignment = StringAlignment.Near;
                  stringFormat.Alignment = StringAlignment.Near;
                  break;
               case ContentAlignment.TopCenter:
                  stringFormat.LineAlignment = StringAlignment.Near;
                  stringFormat.Alignment = StringAlignment.Center;
                  break;
               case ContentAlignment.TopRight:
                  stringFormat.LineAlignment = StringAlignment.Near;
                  stringFormat.Alignment = StringAlignment.Far;
                  break;
               case ContentAlignment.MiddleLeft:
                  stringFormat.LineAlignment = StringAlignment.Center;
                  stringFormat.Alignment = StringAlignment.Near;
                  break;
               case ContentAlignment.MiddleCenter:
                  stringFormat.LineAlignment = StringAlignment.Center;
                  stringFormat.Alignment = StringAlignment.Center;
                  break;
               case ContentAlignment.MiddleRight:
                  stringFormat.LineAlignment = StringAlignment.Center;
                  stringFormat.Alignment = StringAlignment.Far;
                  break;
               case ContentAlignment.BottomLeft:
                  stringFormat.LineAlignment = StringAlignment.Far;
                  stringFormat.Alignment = StringAlignment.Near;
                  break;
               case ContentAlignment.BottomCenter:
                  stringFormat.LineAlignment = StringAlignment.Far;
                  stringFormat.Alignment = StringAlignment.Center;
                  break;
               case ContentAlignment.BottomRight:
                  stringFormat.LineAlignment = StringAlignment.Far;
                  stringFormat.Alignment = StringAlignment.Far;
                  break;
            }

            if (topToBottom == RightToLeft.Yes)
            {
               stringFormat.FormatFlags = StringFormatFlags.DirectionRightToLeft | StringFormatFlags.NoClip;
            }
            else
            {
               stringFormat.FormatFlags = StringFormatFlags.NoClip;
            }
         }
         else if (topToBottom == RightToLeft.Yes)
         {
            // With DirectionVertical the roles swap: Alignment runs along the vertical line and
            // takes the top, middle or bottom part, while LineAlignment takes left, center or
            // right, so TopRight gives Alignment Near and LineAlignment Far. This mapping matches
            // the next branch, which differs only by leaving out DirectionRightToLeft.
            stringFormat.FormatFlags = StringFormatFlags.DirectionRightToLeft | StringFormatFlags.DirectionVertical | StringFormatFlags.NoClip;
            switch (_textAlign)
            {
               case ContentAlignment.TopLeft:
                  stringFormat.LineAlignment = StringAlignment.Near;
                  stringFormat.Alignment = StringAlignment.Near;
                  break;
               case ContentAlignment.TopCenter:
                  stringFormat.LineAlignment = StringAlignment.Center;
                  stringFormat.Alignment = StringAlignment.Near;
                  break;
               case ContentAlignment.TopRight:
                  stringFormat.LineAlignment = StringAlignment.Far;
                  stringFormat.Alignment = StringAlignment.Near;
                  break;
               case ContentAlignment.MiddleLeft:
                  stringFormat.LineAlignment = StringAlignment.Near;
                  stringFormat.Alignment = StringAlignment.Center;
                  break;
               case ContentAlignment.MiddleCenter:
                  stringFormat.LineAlignment = StringAlignment.Center;
                  stringFormat.Alignment = StringAlignment.Center;
                  break;
               case ContentAlignment.MiddleRight:
                  stringFormat.LineAlignment = StringAlignment.Far;
                  stringFormat.Alignment = StringAlignment.Center;
                  break;
               case ContentAlignment.BottomLeft:
                  stringFormat.LineAlignment = StringAlignment.Near;
                  stringFormat.Alignment = StringAlignment.Far;
                  break;
               case ContentAlignment.BottomCenter:
                  stringFormat.LineAlignment = StringAlignment.Center;
                  stringFormat.Alignment = StringAlignment.Far;
                  break;
               case ContentAlignment.BottomRight:
                  stringFormat.LineAlignment = StringAlignment.Far;
                  stringFormat.Alignment = StringAlignment.Far;
                  break;
            }
         }
         else
         {
            stringFormat.FormatFlags = StringFormatFlags.DirectionVertical | StringFormatFlags.NoClip;
            switch (_textAlign)
            {
               case ContentAlignment.TopLeft:
                  stringFormat.LineAlignment = StringAlignment.Near;
                  stringFormat.Alignment = StringAlignment.Near;
                  break;
               case ContentAlignment.TopCenter:
                  stringFormat.LineAlignment = StringAlignment.Center;
                  stringFormat.Alignment = StringAlignment.Near;
                  break;
               case ContentAlignment.TopRight:
                  stringFormat.LineAlignment = StringAlignment.Far;
                  stringFormat.Alignment = StringAlignment.Near;
                  break;
               case ContentAlignment.MiddleLeft:
                  stringFormat.LineAlignment = StringAlignment.Near;
                  stringFormat.Alignment = StringAlignment.Center;
                  break;
               case ContentAlignment.MiddleCenter:
                  stringFormat.LineAlignment = StringAlignment.Center;
                  stringFormat.Alignment = StringAlignment.Center;
                  break;
               case ContentAlignment.MiddleRight:
                  stringFormat.LineAlignment = StringAlignment.Far;
                  stringFormat.Alignment = StringAlignment.Center;
                  break;
               case ContentAlignment.BottomLeft:
                  stringFormat.LineAlignment = StringAlignment.Near;
                  stringFormat.Alignment = StringAlignment.Far;
                  break;
               case ContentAlignment.BottomCenter:
                  stringFormat.LineAlignment = StringAlignment.Center;
                  stringFormat.Alignment = StringAlignment.Far;
                  break;
               case ContentAlignment.BottomRight:
                  stringFormat.LineAlignment = StringAlignment.Far;
                  stringFormat.Alignment = StringAlignment.Far;
                  break;
            }
         }

         // RotateTransform prepends by default, so each point is turned 180 degrees first and then
         // moved by the label size, mapping (x, y) to (width - x, height - y). For a 100x24 label
         // the text corner (2, 2) lands at (98, 22), so the text is upside down within the label;
         // the background and border were drawn before and are not affected.
         if (_textRotated)
         {
            clipTransformX = labelWidth;
            clipTransformY = labelHeight;
            e.Graphics.TranslateTransform(clipTransformX, clipTransformY, MatrixOrder.Append);
            e.Graphics.RotateTransform(-180f);
         }

         e.Graphics.TextRenderingHint = _rendering;
         e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
         e.Graphics.DrawString(_text, Font, labelForeColorBrush, textRectF, stringFormat);

         // For a transparent BackColor the parent repaints the label's area without invalidating
         // its own children.
         if (Parent != null && base.BackColor == Color.Transparent)
         {
            Parent.Invalidate(Bounds, false);
         }
      }

      /// <summary>
      /// Caches the size for OnPaint's fill, border and rotation offset.
      /// </summary>
      protected override void OnSizeChanged(EventArgs e)
      {
         base.OnSizeChanged(e);
         labelWidth = Size.Width;
         labelHeight = Size.Height;
      }

      protected override CreateParams CreateParams
      {
         get
         {
            // Read when the handle is created and again on UpdateStyles, which the BorderStyle
            // setter calls.
            CreateParams cp = base.CreateParams;
            if (_borderStyle == BorderStyle.Fixed3D)
            {
               cp.Style &= ~0x00800000;   // WS_BORDER
               cp.ExStyle |= 0x00000200;  // WS_EX_CLIENTEDGE
            }
            if (base.BackColor == Color.Transparent && _borderStyle == BorderStyle.None)
            {
               cp.ExStyle |= 0x00000020;  // WS_EX_TRANSPARENT
            }
            return cp;
         }
      }

      [Category("Appearance")]
      [Description("Text is displayed vertically in container.")]
      public override string Text
      {
         get { return _text; }
         set
         {
            // OnPaint measures and draws _text, and base.Text is given the same value so Control's
            // own text matches.
            _text = value;
            base.Text = value;
            Invalidate();
         }
      }

      [Category("Appearance")]
      [Description("Text Rendering mode.")]
      [Localizable(true)]
      public TextRenderingHint TextRendering
      {
         get { return _rendering; }
         set
         {
            _rendering = value;
            Invalidate();
         }
      }

      [Category("Appearance")]
      [Description("Text Layout")]
      [Localizable(true)]
      public Orientation TextLayout
      {
         get { return _layout; }
         set
         {
            // On a change, width and height are swapped only when the current shape does not suit
            // the new orientation: a 100x24 label set to Vertical becomes 24x100, while a 100x100
            // label keeps its size. Both are read first, so the second assignment still uses the
            // old width.
            if (_layout != value)
            {
               _layout = value;
               int width = Width;
               int height = Height;
               if (_layout == Orientation.Horizontal)
               {
                  if (height > width)
                  {
                     Width = height;
                     Height = width;
                  }
               }
               else if (width > height)
               {
                  Width = height;
                  Height = width;
               }
               Invalidate();
            }
         }
      }

      [Category("Appearance")]
      [Description("Text Alignment")]
      [Localizable(true)]
      public ContentAlignment TextAlign
      {
         get { return _textAlign; }
         set
         {
            _textAlign = value;
            Invalidate();
         }
      }

      [Category("Appearance")]
      [Description("Rotate the Label by 180°")]
      public bool TextRotated
      {
         get { return _textRotated; }
         set
         {
            _textRotated = value;
            Invalidate();
         }
      }

      [Category("Appearance")]
      [Description("Border Color")]
      public Color BorderColor
      {
         get { return _borderColor; }
         set
         {
            if (_borderColor != value)
            {
               _borderColor = value;
               Invalidate();
            }
         }
      }

      [Category("Appearance")]
      [Description("Border Style")]
      [Localizable(true)]
      public BorderStyle BorderStyle
      {
         get { return _borderStyle; }
         set
         {
            if (_borderStyle != value)
            {
               // An undefined value raises InvalidEnumArgumentException before anything changes.
               if (!Enum.IsDefined(typeof(BorderStyle), value))
               {
                  throw new InvalidEnumArgumentException("value", (int)value, typeof(BorderStyle));
               }
               _borderStyle = value;
               // A bordered label does not get the transparent window style from CreateParams, so
               // a transparent BackColor is replaced with the parent's color.
               if (_borderStyle != BorderStyle.None && base.BackColor == Color.Transparent && Parent != null)
               {
                  base.BackColor = Parent.BackColor;
               }
               // UpdateStyles re-reads CreateParams so the client-edge and transparent styles
               // follow the new border.
               UpdateStyles();
               Invalidate();
            }
         }
      }

      [Category("Layout")]
      [Description("Auto Size Label")]
      public override bool AutoSize
      {
         get { return _autoSize; }
         set
         {
            _autoSize = value;
            base.AutoSize = value;
            Invalidate();
         }
      }
   }
}
