/*
 * Draws a clickable image button. Its picture is either an image the caller supplies or an
 * embedded PNG chosen through the Images enum, and it is read as a two-by-two grid of normal,
 * hover, pressed and disabled frames. The mouse, enable and click overrides change the private
 * button state. SetButtonState then runs GetImg again to pick that state's frame rectangle, and
 * OnPaint stretches the frame over the whole control and centres the text on top, inset by Border.
 * The resize and color overrides keep the image, rectangles, pen and brush fields current for
 * OnPaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms
{
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(Button))]
    [DefaultEvent("Click")]
    [DesignerCategory("TalvaRel")]
    public class ImageButton : System.Windows.Forms.Label
    {
        /// <summary>
        /// Inset in pixels on every side between the control edge and the text area; a 100x40
        /// client area lays the text out in (15, 15, 70, 10).
        /// </summary>
        private const int Border = 15;

        /// <summary>
        /// The caption is kept here rather than in the base Text, so OnPaint reads this field and
        /// the base control's text is left unchanged.
        /// </summary>
        private string text = string.Empty;
        private Image img;
        private Rectangle src;
        private Rectangle dst;
        private Images imgResource;
        private ButtonState buttonState;
        private StringFormat sFormat;
        private Pen pen;
        private Brush brush;
        private Rectangle dRectangle;
        private IContainer components;

        public ImageButton()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.ContainerControl, false);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Selectable, true);
            this.SetStyle(ControlStyles.FixedHeight, false);
            this.SetStyle(ControlStyles.FixedWidth, false);
            this.SetStyle(ControlStyles.CacheText, false);
            this.SetStyle(ControlStyles.UserPaint, true);
            InitializeComponent();
            // The caption brush is taken from a pen in the fore color; OnForeColorChanged rebuilds
            // both.
            pen = new Pen(this.ForeColor);
            brush = pen.Brush;
            sFormat = new StringFormat();
            sFormat.Alignment = StringAlignment.Center;
            sFormat.LineAlignment = StringAlignment.Center;
            // imgResource still holds its default value Add, so a new button starts with the Add
            // resource in its normal frame.
            SetButtonState(ButtonState.normal);
            this.Invalidate();
        }

        [Category("Component")]
        [Browsable(true)]
        public override string Text
        {
            get { return text; }
            set
            {
                text = value;
                this.Invalidate();
            }
        }

        [Category("Component")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Image Image
        {
            get { return img; }
            set
            {
                // The value is stored first because GetImg hands img back when the resource is
                // Custom; the frame rectangle is then recomputed for the current state.
                img = value;
                imgResource = Images.Custom;
                img = GetImg(imgResource, out src);
                this.Invalidate();
            }
        }

        [Category("Component")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Images ImageResource
        {
            get { return imgResource; }
            set
            {
                imgResource = value;
                // Loads the embedded bitmap for the chosen resource, or reuses img for Custom, and
                // recomputes the frame for the current state.
                img = GetImg(imgResource, out src);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Hides the base FlatStyle to give it a designer default of Flat, matching what
        /// InitializeComponent sets.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(System.Windows.Forms.FlatStyle.Flat)]
        public new System.Windows.Forms.FlatStyle FlatStyle
        {
            get { return base.FlatStyle; }
            set { base.FlatStyle = value; }
        }

        /// <summary>
        /// Returns the image for resource and, through source, the quarter of it for the current
        /// state. For a 33x33 image, normal is (0,0,16,16), over is (17,0,16,16), down is
        /// (0,17,16,16) and disabled is (17,17,16,16), because the right and lower frames start one
        /// pixel past the half.
        /// </summary>
        private Image GetImg(Images resource, out Rectangle source)
        {
            Image image = null;
            Rectangle rect = new Rectangle(0, 0, 16, 16);
            try
            {
                if (resource == Images.Custom)
                {
                    image = img;
                }
                else
                {
                    // An embedded PNG named after the enum member is looked up relative to the
                    // namespace of ImageButton, so Images.Search loads
                    // "Images.Buttons.Search.png".
                    image = new Bitmap(typeof(ImageButton), "Images.Buttons." + resource.ToString() + ".png");
                }

                if (image != null)
                {
                    switch (buttonState)
                    {
                        case ButtonState.normal:
                            rect = new Rectangle(0, 0, image.Width / 2, image.Height / 2);
                            break;
                        case ButtonState.over:
                            rect = new Rectangle(image.Width / 2 + 1, 0, image.Width / 2, image.Height / 2);
                            break;
                        case ButtonState.down:
                            rect = new Rectangle(0, image.Height / 2 + 1, image.Width / 2, image.Height / 2);
                            break;
                        case ButtonState.disabled:
                            rect = new Rectangle(image.Width / 2 + 1, image.Height / 2 + 1, image.Width / 2, image.Height / 2);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing resource, yields a blank 16x16 bitmap, and the
                // source stays (0,0,16,16), so painting still has an image.
                image = new Bitmap(16, 16);
            }
            source = rect;
            return image;
        }

        /// <summary>
        /// Records the state and reloads the image and frame. The previous image is disposed only
        /// when a different object replaced it, so a Custom image, which GetImg hands back
        /// unchanged, survives state changes, while each newly loaded resource bitmap releases the
        /// one before it.
        /// </summary>
        private void SetButtonState(ButtonState state)
        {
            buttonState = state;
            Image old = img;
            img = GetImg(imgResource, out src);
            if (old != null && old != img)
            {
                old.Dispose();
            }
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            this.Invalidate();
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            pen = new Pen(this.ForeColor);
            brush = pen.Brush;
            this.Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // dst covers the whole control, so the selected frame is stretched to the control's
            // size.
            dst = new Rectangle(0, 0, this.Size.Width, this.Size.Height);
            this.Invalidate();
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            dRectangle = new Rectangle(this.ClientRectangle.Left, this.ClientRectangle.Top, this.ClientRectangle.Width, this.ClientRectangle.Height);
            dRectangle.X += Border;
            dRectangle.Y += Border;
            dRectangle.Width -= Border * 2;
            dRectangle.Height -= Border * 2;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Exceptions from DrawImage, such as when img is null, are swallowed so the
                // caption is still drawn.
                e.Graphics.DrawImage(img, dst, src, GraphicsUnit.Pixel);
            }
            catch (Exception)
            {
            }

            if (Text != string.Empty)
            {
                e.Graphics.DrawString(Text, this.Font, brush, dRectangle, sFormat);
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // The transparent style is requested only for a transparent BackColor and takes
                // effect when the window handle is created.
                if (base.BackColor == Color.Transparent)
                {
                    cp.ExStyle |= 0x20; // WS_EX_TRANSPARENT
                }
                return cp;
            }
        }

        /// <summary>
        /// Each mouse handler shows its event's frame while enabled and the disabled frame
        /// otherwise, then raises the base event: enter and up show hover, leave shows normal, and
        /// down shows pressed.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            if (this.Enabled)
            {
                SetButtonState(ButtonState.over);
            }
            else
            {
                SetButtonState(ButtonState.disabled);
            }
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (this.Enabled)
            {
                SetButtonState(ButtonState.normal);
            }
            else
            {
                SetButtonState(ButtonState.disabled);
            }
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (this.Enabled)
            {
                SetButtonState(ButtonState.down);
            }
            else
            {
                SetButtonState(ButtonState.disabled);
            }
            this.Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.Enabled)
            {
                SetButtonState(ButtonState.over);
            }
            else
            {
                SetButtonState(ButtonState.disabled);
            }
            this.Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            if (this.Enabled)
            {
                SetButtonState(ButtonState.normal);
            }
            else
            {
                SetButtonState(ButtonState.disabled);
            }
            this.Invalidate();
            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// Click handlers run while the state is down, and the state becomes over afterwards;
        /// because Invalidate only queues a repaint, the down frame appears only if a paint happens
        /// during the handlers.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            SetButtonState(this.Enabled ? ButtonState.down : ButtonState.disabled);
            this.Invalidate();
            base.OnClick(e);
            SetButtonState(this.Enabled ? ButtonState.over : ButtonState.disabled);
            this.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Cursor
            // 
            this.Cursor = Cursors.Hand;
            this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            // 
            // ImageButton
            // 
            this.Size = new System.Drawing.Size(16, 16);
            this.ResumeLayout(false);
        }

        private enum ButtonState
        {
            normal = 0,
            over = 1,
            down = 2,
            disabled = 3
        }

        /// <summary>
        /// Custom is int.MaxValue so it stays apart from the resource members; each other member
        /// name must match an embedded "Images.Buttons.&lt;name&gt;.png" resource, or GetImg falls
        /// back to a blank bitmap.
        /// </summary>
        public enum Images
        {
            Add = 0,
            Remove = 1,
            OK = 2,
            Cancel = 3,
            Close = 4,
            Up = 5,
            Down = 6,
            Left = 7,
            Right = 8,
            Back = 9,
            Forward = 10,
            Search = 11,
            Synchronize = 12,
            Custom = int.MaxValue
        }
    }
}
