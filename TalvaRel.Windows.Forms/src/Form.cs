/*
 * Extends the WinForms form with a custom-painted header bar, opacity fading, an optional close
 * confirmation, and saving of the window state and layout through a Settings object. Most header
 * properties store their value and then call InitializePaintObjects. That method measures the text
 * and rebuilds the brushes, pens, fonts and rectangles that the header panel's Paint handler draws
 * from, so painting does little layout work itself. A timer runs only at run time, and only while
 * the clock or the line animation is on. On each tick it calls PerformDataRefresh, which
 * invalidates just the clock or line area, and each resulting paint redraws the clock and moves
 * the animated line segments one step. OnLoad, OnShown and OnFormClosing tie in loading and saving
 * settings, fading, and the close prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms {
   public partial class Form : System.Windows.Forms.Form {

      #region	Private Variables

      /// <summary>
      /// Together with _timerTick, this keeps a timer tick from starting a second refresh while one
      /// is still running. The flag is checked before the lock is taken.
      /// </summary>
      private object _timerLock = new object();
      private bool _timerTick = false;

      /// <summary>
      /// These are the two segments of the header's bottom line. When the line is static, both
      /// cover the whole line; when it is animated, each is a quarter of its width and they slide
      /// to the right together.
      /// </summary>
      private Rectangle _headerLineRectangle1;
      private Rectangle _headerLineRectangle2;
      /// <summary>
      /// Gradients for the two segments. They are rebuilt on every animated paint because a
      /// LinearGradientBrush is tied to the rectangle it was created for.
      /// </summary>
      private LinearGradientBrush _headerLineGradientBrush1;
      private LinearGradientBrush _headerLineGradientBrush2;
      private bool _headerLineAnimation = false;
      /// <summary>
      /// Pixels added to the X of both line segments on every animated paint; with one paint per
      /// timer tick, this sets the sliding speed.
      /// </summary>
      private int _headerLineAnimationStep = 25;
      private GradientStyle _headerLineGradientStyle = GradientStyle.None;
      private LinearGradientMode _headerGradientMode = LinearGradientMode.Horizontal;
      private bool _headerVisible = false;
      private Icon _headerIcon = null;
      private Image _headerLogo = null;
      private bool _fadeIn = false;
      private bool _fadeOut = false;
      private bool _confirmOnClose = false;
      /// <summary>
      /// The fade bounds are compared directly with the form's Opacity in FadeFormIn and
      /// FadeFormOut, and OnLoad starts a fading-in form at the minimum. Changing them triggers no
      /// repaint.
      /// </summary>
      private double _opacityMinimum = 0;
      private double _opacityMaximum = 100;
      /// <summary>
      /// Covers the whole header panel from the origin (0, 0). It is rebuilt on each
      /// InitializePaintObjects call from the panel's current width and height.
      /// </summary>
      private Rectangle _headerRectangle;
      private Color _headerColorFillBegin = Color.WhiteSmoke;
      private Color _headerColorFillEnd = Color.Gainsboro;
      private LinearGradientBrush _headerGradientBrush;
      private Pen _headerTitlePen;
      private Font _headerTitleFont;
      private Pen _headerTextPen;
      private Font _headerTextFont;
      /// <summary>
      /// The Paint handler does not draw a null or empty title or text.
      /// </summary>
      private string _headerTitle = "Header Title";
      private string _headerText = "Header Text";
      private SizeF _headerTitleSizeF;
      private SizeF _headerTextSizeF;
      private PointF _headerTitlePointF;
      private PointF _headerTextPointF;
      private Rectangle _headerIconRectangle;
      private Rectangle _headerLogoRectangle;
      private Color _headerTextColor = Color.Gray;
      /// <summary>
      /// The clock text, size and rectangle are recomputed on every header paint, so the shown time
      /// follows the timer ticks.
      /// </summary>
      private bool _headerTimeVisible = false;
      private SizeF _headerTimeSize;
      private string _headerTimeText;
      private Pen _headerTimePen;
      private Font _headerTimeFont;
      private Rectangle _headerTimeRectangle;
      /// <summary>
      /// Kept in step with FormHeader.Padding by the HeaderPadding setter. The left and right
      /// values place the icon, the title and the logo.
      /// </summary>
      private Padding _headerPadding = new Padding(16, 16, 16, 16);
      private SolidBrush _headerLineSolidBrush;
      private Color _headerLineColor = Color.DarkGray;
      /// <summary>
      /// Height in pixels of the separator at the bottom of the header. Icon and logo centering
      /// subtract it so both sit above the line.
      /// </summary>
      private int _headerLineHeight = 3;
      /// <summary>
      /// The second color of the line gradients, a darker or lighter variant of _headerLineColor
      /// chosen by the style. It keeps its last value while the style is None.
      /// </summary>
      private Color _headerLineGradientColor;
      private Rectangle _headerLineRectangle;
      private Color _headerTitleColor = Color.DimGray;
      private VerticalAlignment _headerLogoAlignment = VerticalAlignment.Middle;
      /// <summary>
      /// Set through RemeberFormSettings. When true, settings are loaded in OnLoad and saved in
      /// OnFormClosing and MinimizeToTray.
      /// </summary>
      private bool _saveFormSetting;
      private Settings _settings;

      #endregion

      #region	Public Constructor
      /// <summary>
      /// The form paints itself through user painting with double buffering. InitializePaintObjects
      /// must follow InitializeComponent, since it works on the header panel created there.
      /// </summary>
      public Form() {
         /* Sets Constant Styles */
         SetStyle(ControlStyles.DoubleBuffer, true);
         SetStyle(ControlStyles.UserPaint, true);
         SetStyle(ControlStyles.AllPaintingInWmPaint, true);
         SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

         InitializeComponent();

         InitializePaintObjects();

         // Going through the property hides the header panel as well as storing the flag, because
         // the designer code leaves the panel visible.
         HeaderVisible = false;
      }
      #endregion

      #region	Public Property

      /// <summary>
      /// Turning the clock on or off rebuilds the paint objects, which also enables or disables the
      /// timer.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("Time visibility.")]
      [System.ComponentModel.DefaultValue(false)]
      [RefreshProperties(RefreshProperties.Repaint)]
      public bool TimeVisible {
         get {
            return _headerTimeVisible;
         }
         set {
            _headerTimeVisible = value;
            InitializePaintObjects();
         }
      }

      /// <summary>
      /// Only stored here; the value is read when a fade runs.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The lowest opacity value for the Fading in and out.")]
      [System.ComponentModel.DefaultValue(0d)]
      public double OpacityMinimum {
         get {
            return _opacityMinimum;
         }
         set {
            _opacityMinimum = value;
         }
      }

      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The highest opacity value for the Fading in and out.")]
      [System.ComponentModel.DefaultValue(100d)]
      public double OpacityMaximum {
         get {
            return _opacityMaximum;
         }
         set {
            _opacityMaximum = value;
         }
      }

      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("Enable Form Fade in. Set the Opacity Minimum and Maximum values.")]
      [System.ComponentModel.DefaultValue(false)]
      public bool FadeIn {
         get {
            return _fadeIn;
         }
         set {
            _fadeIn = value;
         }
      }

      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("Enable Form Fade out. Set the Opacity Minimum and Maximum values.")]
      [System.ComponentModel.DefaultValue(false)]
      public bool FadeOut {
         get {
            return _fadeOut;
         }
         set {
            _fadeOut = value;
         }
      }

      /// <summary>
      /// Also shows or hides the header panel itself, so the flag and the panel stay in agreement.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Header visibility.")]
      [System.ComponentModel.DefaultValue(false)]
      [RefreshProperties(RefreshProperties.Repaint)]
      public bool HeaderVisible {
         get {
            return _headerVisible;
         }
         set {
            _headerVisible = value;
            FormHeader.Visible = value;
            InitializePaintObjects();
         }
      }

      /// <summary>
      /// Copies the value to the panel's own Padding too, then rebuilds so the icon, title and logo
      /// positions follow the new margins.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Padding of the header bar.")]
      [System.ComponentModel.DefaultValue(typeof(Padding), "16,16,16,16")]
      public Padding HeaderPadding {
         get {
            return this._headerPadding;
         }
         set {
            this._headerPadding = value;
            this.FormHeader.Padding = value;
            InitializePaintObjects();
         }
      }

      /// <summary>
      /// This setter and the header setters that follow it, through HeaderTextColor, rebuild the
      /// paint objects. That rebuild also invalidates the header when it succeeds, so the change
      /// shows on the next paint.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("Header Title.")]
      [System.ComponentModel.DefaultValue("The Header Title")]
      [RefreshProperties(RefreshProperties.Repaint)]
      public string HeaderTitle {
         get {
            return _headerTitle;
         }
         set {
            _headerTitle = value;
            InitializePaintObjects();
         }
      }

      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("Header Text.")]
      [System.ComponentModel.DefaultValue("The Header Text.")]
      [RefreshProperties(RefreshProperties.Repaint)]
      public string HeaderText {
         get {
            return _headerText;
         }
         set {
            _headerText = value;
            InitializePaintObjects();
         }
      }

      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Icon displayed on form.")]
      [System.ComponentModel.DefaultValue(null)]
      [RefreshProperties(RefreshProperties.Repaint)]
      public Icon HeaderIcon {
         get {
            return _headerIcon;
         }
         set {
            _headerIcon = value;
            InitializePaintObjects();
         }
      }

      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Logo displayed in the header.")]
      [System.ComponentModel.DefaultValue(null)]
      [RefreshProperties(RefreshProperties.Repaint)]
      public Image HeaderLogo {
         get {
            return _headerLogo;
         }
         set {
            _headerLogo = value;
            InitializePaintObjects();
         }
      }

      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Vertical Alignment of the Logo displayed on form.")]
      [System.ComponentModel.DefaultValue(VerticalAlignment.Middle)]
      [RefreshProperties(RefreshProperties.Repaint)]
      public VerticalAlignment HeaderLogoAlignment {
         get {
            return _headerLogoAlignment;
         }
         set {
            _headerLogoAlignment = value;
            InitializePaintObjects();
         }
      }

      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Starting color of the gradient in the header.")]
      [System.ComponentModel.DefaultValue(typeof(Color), "WhiteSmoke")]
      [RefreshProperties(RefreshProperties.Repaint)]
      public Color HeaderColorFillBegin {
         get {
            return _headerColorFillBegin;
         }
         set {
            _headerColorFillBegin = value;
            InitializePaintObjects();
         }
      }

      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Ending color of the gradient in the header.")]
      [System.ComponentModel.DefaultValue(typeof(Color), "Gainsboro")]
      [RefreshProperties(RefreshProperties.Repaint)]
      public Color HeaderColorFillEnd {
         get {
            return _headerColorFillEnd;
         }
         set {
            _headerColorFillEnd = value;
            InitializePaintObjects();
         }
      }

      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Gradient Color Mode of the Header.")]
      [System.ComponentModel.DefaultValue(typeof(LinearGradientMode), "Horizontal")]
      [RefreshProperties(RefreshProperties.Repaint)]
      public LinearGradientMode HeaderColorGradientMode {
         get {
            return _headerGradientMode;
         }
         set {
            _headerGradientMode = value;
            InitializePaintObjects();
         }
      }

      /// <summary>
      /// Has no backing field: it reads and writes the header panel's height directly, then
      /// rebuilds, because every header rectangle is derived from that height.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Height of the header bar.")]
      [System.ComponentModel.DefaultValue(70)]
      [RefreshProperties(RefreshProperties.Repaint)]
      public int HeaderHeigth {
         get {
            return FormHeader.Height;
         }
         set {
            FormHeader.Height = value;
            InitializePaintObjects();
         }
      }

      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Color of seperator line in heading.")]
      [System.ComponentModel.DefaultValue(typeof(Color), "DarkGray")]
      [RefreshProperties(RefreshProperties.Repaint)]
      public Color HeaderLineColor {
         get {
            return _headerLineColor;
         }
         set {
            _headerLineColor = value;
            InitializePaintObjects();
         }
      }

      /// <summary>
      /// Turning animation on while the gradient style is None switches the style to LightToDark.
      /// The Paint handler draws the moving segments only when a gradient style is set.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Header Line Animation.")]
      [System.ComponentModel.DefaultValue(typeof(bool), "false")]
      [RefreshProperties(RefreshProperties.All)]
      public bool HeaderLineAnimation {
         get {
            return _headerLineAnimation;
         }
         set {
            _headerLineAnimation = value;
            /*- Lets not have animation on a none animated gradient color */
            if ((_headerLineAnimation) && (_headerLineGradientStyle == GradientStyle.None)) {
               _headerLineGradientStyle = GradientStyle.LightToDark;
            }
            InitializePaintObjects();
         }
      }

      /// <summary>
      /// A larger step moves the segments faster but in coarser jumps. The value is not
      /// range-checked.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Header Line Animation movement incremental step.")]
      [System.ComponentModel.DefaultValue(typeof(int), "25")]
      [RefreshProperties(RefreshProperties.All)]
      public int HeaderLineAnimationStep {
         get {
            return _headerLineAnimationStep;
         }
         set {
            _headerLineAnimationStep = value;
            InitializePaintObjects();
         }
      }

      /// <summary>
      /// Setting None also turns animation off, so through these two setters animation is never on
      /// while the style is None.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Header Line Gradient Style to apply.")]
      [System.ComponentModel.DefaultValue(typeof(GradientStyle), "None")]
      [RefreshProperties(RefreshProperties.All)]
      public GradientStyle HeaderLineGradientStyle {
         get {
            return _headerLineGradientStyle;
         }
         set {
            _headerLineGradientStyle = value;
            /*- Lets not have animation on a none animated gradient color */
            if (_headerLineGradientStyle == GradientStyle.None) {
               _headerLineAnimation = false;
            }
            InitializePaintObjects();
         }
      }

      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Color of the font in the heading.")]
      [System.ComponentModel.DefaultValue(typeof(Color), "DimGray")]
      [RefreshProperties(RefreshProperties.Repaint)]
      public Color HeaderTitleColor {
         get {
            return _headerTitleColor;
         }
         set {
            _headerTitleColor = value;
            InitializePaintObjects();
         }
      }

      /// <summary>
      /// The same color is also used for the clock text pen.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("The Color of the font in the heading.")]
      [System.ComponentModel.DefaultValue(typeof(Color), "Gray")]
      [RefreshProperties(RefreshProperties.Repaint)]
      public Color HeaderTextColor {
         get {
            return _headerTextColor;
         }
         set {
            _headerTextColor = value;
            InitializePaintObjects();
         }
      }

      /// <summary>
      /// Read in OnFormClosing, and only for closes started by the user.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("Whether or not to Confirm the closing of the form.")]
      [System.ComponentModel.DefaultValue(false)]
      public bool ConfirmOnClose {
         get {
            return _confirmOnClose;
         }
         set {
            _confirmOnClose = value;
         }
      }

      /// <summary>
      /// Also makes MinimizeToTray save and RestoreToDesktop restore the window state and layout.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("Whether or not to Save the settings of the form.")]
      [System.ComponentModel.DefaultValue(false)]
      public bool RemeberFormSettings {
         get {
            return _saveFormSetting;
         }
         set {
            _saveFormSetting = value;
         }
      }

      /// <summary>
      /// If this is left null, a Settings object for local storage is created the first time
      /// settings are loaded or saved.
      /// </summary>
      [System.ComponentModel.Category("Customization")]
      [System.ComponentModel.Description("Gets or set the Setting class to use.")]
      [System.ComponentModel.DefaultValue(null)]
      public Settings Settings {
         get {
            return _settings;
         }
         set {
            _settings = value;
         }
      }
      #endregion

      #region	Private Class Methods

      /// <summary>
      /// Rebuilds every cached drawing object and layout value for the header from the current
      /// properties and panel size. It then enables or disables the timer and invalidates the
      /// header. A temporary Graphics on the panel is used only to measure strings. The method
      /// returns early, changing nothing, when the panel is missing or has zero width or height.
      /// </summary>
      private void InitializePaintObjects() {
         Graphics _graphics = null;
         try {
            // Reading Handle creates the panel's window handle if it does not exist yet. The check
            // therefore mainly stops calls that arrive before InitializeComponent has created the
            // panel.
            if ((FormHeader == null) || (FormHeader.Handle == IntPtr.Zero)) {
               return;
            }
            _graphics = FormHeader.CreateGraphics();
            _headerRectangle = new Rectangle(0, 0, FormHeader.Width, FormHeader.Height);

            if ((_graphics == null) || (_headerRectangle.Width <= 0) || (_headerRectangle.Height <= 0)) {
               return;
            }

            // The fill gradient spans the whole header, so its begin and end colors sit at the
            // panel's edges in the chosen direction.
            _headerGradientBrush = new LinearGradientBrush(_headerRectangle, this._headerColorFillBegin, this._headerColorFillEnd, this._headerGradientMode);

            // The icon sits at the left padding and is centered vertically in the area above the
            // line. With height 70, a 32-pixel icon and line height 3, Y is (70 - 32 - 3) / 2 = 17
            // after integer division.
            if (_headerIcon != null) {
               _headerIconRectangle = new Rectangle {
                  X = _headerRectangle.Left + _headerPadding.Left,
                  Y = (_headerRectangle.Height - _headerIcon.Height - _headerLineHeight) / 2,
                  Width = _headerIcon.Width,
                  Height = _headerIcon.Height
               };
            }

            // New pens and fonts are created on every rebuild. The pens are used only for their
            // Brush when drawing text.
            _headerTitlePen = new Pen(_headerTitleColor);
            _headerTitleFont = new Font("Nina", 12, FontStyle.Bold, GraphicsUnit.Point, 0);
            _headerTextPen = new Pen(_headerTextColor);
            _headerTextFont = new Font("Nina", 8.75F, FontStyle.Regular, GraphicsUnit.Point, 0);

            _headerTimePen = new Pen(this._headerTextColor);
            this._headerTimeFont = new System.Drawing.Font("Nina", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);

            // The logo is right-aligned inside the right padding. By default it is centered and
            // then raised by the line height: height 70 and a 32-pixel logo give Y = 0 + (35 - 16)
            // - 3 = 16.
            if (_headerLogo != null) {
               _headerLogoRectangle = new Rectangle {
                  X = _headerRectangle.Width - _headerLogo.Width - _headerPadding.Right,
                  Y = _headerRectangle.Top + (_headerRectangle.Height / 2 - _headerLogo.Height / 2) - _headerLineHeight,
                  Width = _headerLogo.Width,
                  Height = _headerLogo.Height
               };

               // Top puts the logo at the top padding. Bottom puts its lower edge the top padding
               // plus the line height above the header bottom. Middle keeps the centered Y
               // computed above.
               switch (_headerLogoAlignment) {

                  case VerticalAlignment.Top:
                     _headerLogoRectangle.Y = _headerRectangle.Top + _headerPadding.Top;
                     break;

                  case VerticalAlignment.Bottom:
                     _headerLogoRectangle.Y = _headerRectangle.Bottom - _headerPadding.Top - _headerLogo.Height - _headerLineHeight;
                     break;
               }
            }

            // These measured sizes drive the vertical placement of the title and text below.
            _headerTitleSizeF = _graphics.MeasureString(_headerTitle, _headerTitleFont);
            _headerTextSizeF = _graphics.MeasureString(_headerText, _headerTextFont);

            _headerTitlePointF = new PointF(_headerPadding.Left + (_headerIcon != null ? _headerIcon.Width : 0) + 6, (_headerRectangle.Height + _headerLineHeight - (_headerTitleSizeF.Height + _headerTextSizeF.Height + 3F)) / 2F);
            // The text starts 3 pixels above the title's bottom, so in the example above it begins
            // at 17.5 + 20 - 3 = 34.5.
            _headerTextPointF = new PointF(_headerTitlePointF.X, _headerTitlePointF.Y + _headerTitleSizeF.Height - 3);

            // The clock rectangle is placed using the previous clock rectangle's width and height,
            // because those fields are read before the new rectangle replaces them; on the first
            // call they are zero. With a logo, the clock sits under the logo and ends one pixel
            // past its right edge when the width is unchanged. Without a logo, it sits in the
            // bottom-right corner inside the padding.
            if(_headerTimeVisible) {
               this._headerTimeText = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
               _headerTimeSize = _graphics.MeasureString(this._headerTimeText, this._headerTimeFont);
               this._headerTimeRectangle = new Rectangle((this._headerLogo != null ? this._headerLogoRectangle.Right - this._headerTimeRectangle.Width + 1 : this._headerRectangle.Right - this._headerPadding.Right - this._headerTimeRectangle.Width), (this._headerLogo != null ? this._headerLogoRectangle.Bottom : this._headerRectangle.Bottom - this._headerPadding.Bottom - this._headerTimeRectangle.Height), (Int32)((this._headerTimeSize.Width + 1)), (Int32)((this._headerTimeSize.Height + 1)));
            }

            // The solid brush paints the full line first; any gradient segments are drawn over it.
            _headerLineSolidBrush = new SolidBrush(_headerLineColor);

            // LightToDark pairs the line color with ControlPaint.DarkDark of it, and DarkToLight
            // pairs it with ControlPaint.LightLight. Any other style that is not None leaves both
            // colors equal.
            if (this._headerLineGradientStyle != GradientStyle.None) {
               this._headerLineGradientColor = _headerLineColor;
               switch (this._headerLineGradientStyle) {

                  case GradientStyle.LightToDark:
                     this._headerLineGradientColor = ControlPaint.DarkDark(_headerLineColor);
                     break;

                  case GradientStyle.DarkToLight:
                     this._headerLineGradientColor = ControlPaint.LightLight(_headerLineColor);
                     break;
               }
            }

            // The line is a strip of _headerLineHeight pixels along the header's bottom edge. A
            // 392 by 70 header with line height 3 gives (0, 67, 392, 3).
            _headerLineRectangle = new Rectangle(_headerRectangle.X, _headerRectangle.Bottom - _headerLineHeight, _headerRectangle.Width, _headerLineHeight);

            // For a static line, both segments cover the whole line with opposite gradients.
            // Because their X values match, the Paint handler draws only segment 2, a gradient
            // from the line color to the variant color. While animating, the segments stay where
            // the Paint handler last moved them.
            if (!_headerLineAnimation) {
               _headerLineRectangle1 = new Rectangle(_headerLineRectangle.X, _headerLineRectangle.Y, _headerLineRectangle.Width, _headerLineRectangle.Height);
               _headerLineGradientBrush1 = new LinearGradientBrush(_headerLineRectangle1, _headerLineGradientColor, _headerLineColor, LinearGradientMode.Horizontal);
               _headerLineRectangle2 = new Rectangle(_headerLineRectangle.X, _headerLineRectangle.Y, _headerLineRectangle.Width, _headerLineRectangle.Height);
               _headerLineGradientBrush2 = new LinearGradientBrush(_headerLineRectangle2, _headerLineColor, _headerLineGradientColor, LinearGradientMode.Horizontal);
            }

            // The timer never runs in the designer. At run time it runs only while something needs
            // periodic repainting. No Interval is set, so it ticks at the WinForms default of 100
            // ms.
            if (this.DesignMode == false) {
               FormTimer.Enabled = (_headerTimeVisible || _headerLineAnimation);
            }

            if ((FormHeader != null) && (FormHeader.Handle != IntPtr.Zero)) {
               FormHeader.Invalidate();
            }

            return;
         } catch (Exception) {
            return;
         } finally {
            if (_graphics != null) {
               _graphics.Dispose();
               _graphics = null;
            }
         }
      }

      /// <summary>
      /// Handdle showing time and line animation
      /// </summary>

      private void PerformDataRefresh() {
         // Runs on each timer tick. It reasserts the header visibility, then invalidates only the
         // clock rectangle and the line strip, without their child controls. The header therefore
         // repaints just those areas, and the animation advances one step per tick. Any exception
         // is ignored.
         try {
            /*** Lets set form header visibility first ***/
            if (FormHeader.Visible != _headerVisible) {
               FormHeader.Visible = _headerVisible;
            }

            if (_headerTimeVisible) {
               FormHeader.Invalidate(new Rectangle(_headerTimeRectangle.X, _headerTimeRectangle.Y, _headerTimeRectangle.Width, _headerTimeRectangle.Height), false);
            }

            if ((_headerLineAnimation) && (_headerLineGradientStyle != GradientStyle.None)) {
               FormHeader.Invalidate(new Rectangle(_headerLineRectangle.X, _headerLineRectangle.Y, _headerLineRectangle.Width, _headerLineRectangle.Height), false);
            }
         } catch (Exception) {
         }
      }
      #endregion

      #region	Public Class Methods

      public void FadeFormIn() {
         // Steps Opacity up by 0.1 from its current value while it is below the maximum, forcing a
         // repaint and pumping messages after each step so the change is visible. DoEvents can let
         // the form close, so each step first checks IsDisposed. The loop stops at the last step
         // below the maximum: starting at 0.55 with a maximum of 1, it sets 0.55, 0.65 and so on
         // up to about 0.95.
         for (Double Incremental = this.Opacity; Incremental < _opacityMaximum; Incremental += 0.1) {
            if (this.IsDisposed) {
               break;
            }
            this.Opacity = Incremental;
            this.Update();
            Application.DoEvents();
         }
      }

      public void FadeFormOut() {
         // The mirror of FadeFormIn: it steps down by 0.1 while above the minimum and never sets
         // the minimum itself.
         for (Double Incremental = this.Opacity; Incremental > _opacityMinimum; Incremental -= 0.1) {
            if (this.IsDisposed) {
               break;
            }
            this.Opacity = Incremental;
            this.Update();
            Application.DoEvents();
         }
      }

      public void MinimizeToTray() {
         // Settings are saved before the window state changes, because SaveFormSettings writes the
         // layout only while the window is Normal.
         if (_saveFormSetting) {
            this.SaveFormSettings();
         }
         if (FadeOut) {
            FadeFormOut();
         }
         this.WindowState = FormWindowState.Minimized;
         this.SendToBack();
         this.Hide();
      }

      public void RestoreToDesktop() {
         // The form is shown in the Minimized state and only then switched to the saved state
         // through LoadFormSettings, or to Normal when settings are off.
         this.WindowState = FormWindowState.Minimized;
         base.Show();
         this.BringToFront();
         if (_saveFormSetting) {
            this.LoadFormSettings();
         } else {
            this.WindowState = FormWindowState.Normal;
         }
         // Turning TopMost on and then off lifts the window above other windows once without
         // leaving it pinned on top.
         this.TopMost = true;
         this.BringToFront();
         this.TopMost = false;
         if (FadeIn) {
            FadeFormIn();
         }
      }

      /// <summary>
      /// Restores the saved window state under keys built from the form's Name; if the form is then
      /// Normal, it also restores the position and size. A layout that fails to parse raises an
      /// exception wrapped with a message prefix.
      /// </summary>
      public void LoadFormSettings() {
         //	Create Settings object if it wasnt alreafy provided.
         if (_settings == null) {
            _settings = new Settings(Settings.StoragePath.Local);
         }

         //	Retrieve settings
         string State = _settings.Get(Name + ".State");

         //	Set the WindowState
         if (!string.IsNullOrEmpty(State)) {
            // Enum.Parse throws if the stored text names no FormWindowState value. This call sits
            // outside the try block below.
            FormWindowState lastWindowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), State);
            if (this.WindowState != lastWindowState) {
               this.WindowState = lastWindowState;
            }
         }

         //	Only set location and size if not maximized
         if (WindowState == FormWindowState.Normal) {
            try {
               string Left;
               string Top;
               string Width;
               string Height;

               //	Retrieve and (if Layout exists), apply it
               string Layout = _settings.Get(Name + ".Layout");
               // The layout is stored as Rectangle.ToString() text such as
               // "{X=10,Y=20,Width=300,Height=200}". The braces are stripped, the text is split on
               // commas in X, Y, Width, Height order, and each part is split on '=' to keep the
               // number, giving "10", "20", "300" and "200".
               if (!string.IsNullOrEmpty(Layout)) {
                  Layout = Layout.Remove(0, 1);
                  Layout = Layout.Remove(Layout.Length - 1, 1);

                  Left = Layout.Split(',')[0].Split('=')[1];
                  Top = Layout.Split(',')[1].Split('=')[1];
                  Width = Layout.Split(',')[2].Split('=')[1];
                  Height = Layout.Split(',')[3].Split('=')[1];

                  if (!string.IsNullOrEmpty(Left)) {
                     this.Left = Convert.ToInt32(Left);
                  }

                  if (!string.IsNullOrEmpty(Top)) {
                     this.Top = Convert.ToInt32(Top);
                  }

                  if (!string.IsNullOrEmpty(Width)) {
                     this.Width = Convert.ToInt32(Width);
                  }

                  if (!string.IsNullOrEmpty(Height)) {
                     this.Height = Convert.ToInt32(Height);
                  }
               } else {
                  // With no saved layout, the form is centered on the primary screen's working
                  // area. A 1920 by 1040 area and a 400 by 300 form give Top 370 and Left 760.
                  this.Top = Screen.PrimaryScreen.WorkingArea.Height / 2 - this.Height / 2;
                  this.Left = Screen.PrimaryScreen.WorkingArea.Width / 2 - this.Width / 2;
               }

               //	Make sure the size/location are "reasonable"
               if (this.Width > Screen.PrimaryScreen.WorkingArea.Width) {
                  this.Width = Screen.PrimaryScreen.WorkingArea.Width;
               }

               if (this.Height > Screen.PrimaryScreen.WorkingArea.Height) {
                  this.Height = Screen.PrimaryScreen.WorkingArea.Height;
               }

               if (this.Left < Screen.PrimaryScreen.WorkingArea.Left) {
                  this.Left = Screen.PrimaryScreen.WorkingArea.Left;
               }

               if (this.Top < Screen.PrimaryScreen.WorkingArea.Top) {
                  this.Top = Screen.PrimaryScreen.WorkingArea.Top;
               }
            } catch (Exception ex) {
               // The wrapped exception keeps the original as its InnerException and repeats its
               // message.
               throw new Exception("Failed to set form size from saved settings. " + ex.Message, ex);
            }
         }
      }

      /// <summary>
      /// Writes the window state under the form's Name in both branches, then saves. The layout is
      /// written only in the Normal state, so a form closed while minimized or maximized does not
      /// overwrite the layout stored earlier.
      /// </summary>
      public void SaveFormSettings() {
         //	Create Settings object if it wasnt alreafy provided.
         if (_settings == null) {
            _settings = new Settings(Settings.StoragePath.Local);
         }

         //	Only save size and location if the form is not minimized or maximized
         if (WindowState == FormWindowState.Normal) {
            try {
               _settings.Set(this.Name + ".State", this.WindowState.ToString());
               // Rectangle.ToString() produces the "{X=..,Y=..,Width=..,Height=..}" text that
               // LoadFormSettings parses back.
               _settings.Set(this.Name + ".Layout", new System.Drawing.Rectangle(this.Left, this.Top, this.Width, this.Height).ToString());
               _settings.Save();
            } catch (Exception ex) {
               throw new Exception("Failed saving form settings. " + ex.Message, ex);
            }
         }     //	Only save the state, locaiton and size information is unavailable
         else {
            _settings.Set(this.Name + ".State", this.WindowState.ToString());
            _settings.Save();
         }
      }
      #endregion

      #region	Event Handling

      protected override void OnLoad(EventArgs e) {
         // Reapplying HeaderVisible brings the panel's visibility into line with the flag and
         // rebuilds the paint objects once the form is loading.
         this.HeaderVisible = _headerVisible;
         if (this._fadeIn) {
            // A fading-in form starts at the minimum opacity so OnShown can fade it up from there.
            this.Opacity = _opacityMinimum;
         }

         // Settings load before base.OnLoad, so handlers of the Load event already see the
         // restored state and layout. The paint objects are rebuilt afterwards because the header
         // width may have changed.
         if (RemeberFormSettings) {
            LoadFormSettings();
         }

         base.OnLoad(e);
         this.InitializePaintObjects();
      }

      protected override void OnShown(EventArgs e) {
         // IsDisposed is checked after each step because Shown handlers and the fade's message
         // pumping can close the form in between.
         if (this.IsDisposed) {
            return;
         }

         base.OnShown(e);
         if (this.IsDisposed) {
            return;
         }
         this.InitializePaintObjects();
         if (this.IsDisposed) {
            return;
         }
         if (this._fadeIn) {
            this.FadeFormIn();
         }
         if (this.IsDisposed) {
            return;
         }
         // Only forms shown in the taskbar are brought to the front and given focus.
         if (this.ShowInTaskbar) {
            this.BringToFront();
            if (this.IsDisposed) {
               return;
            }
            this.Select();
            this.Focus();
         }
      }

      protected override void OnFormClosing(FormClosingEventArgs e) {
         // Settings are saved before the FormClosing event handlers run and before the
         // confirmation, so they are written even when the close is then canceled.
         if (RemeberFormSettings) {
            SaveFormSettings();
         }

         base.OnFormClosing(e);
         /*-
		 * check close reason */
         if (e.CloseReason == CloseReason.UserClosing) {
            // The prompt appears only for closes started by the user and only when ConfirmOnClose
            // is set. Its default button is No, and answering No cancels the close. The fade runs
            // for user closes that are not canceled here.
            if (_confirmOnClose && MessageBox.Show("Are you sure you want to Close the form?", "Close Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) {
               e.Cancel = true;
            } else {
               if (_fadeOut) {
                  this.FadeFormOut();
               }
            }
         }
      }

      /// <summary>
      /// Both size events rebuild the paint objects, because the header is docked to the top and
      /// its width follows the form. A single resize can trigger both.
      /// </summary>
      protected override void OnSizeChanged(EventArgs e) {
         base.OnSizeChanged(e);
         InitializePaintObjects();
      }

      protected override void OnClientSizeChanged(EventArgs e) {
         base.OnClientSizeChanged(e);
         InitializePaintObjects();
      }

      /// <summary>
      /// Delegate type used to marshal PerformDataRefresh onto the UI thread with Invoke.
      /// </summary>
      private delegate void DataRefresh();

      /// <summary>
      /// A WinForms Timer raises Tick on the UI thread, so the Invoke branch covers calls from
      /// other threads. The _timerTick flag skips a tick that arrives while a refresh is still
      /// running.
      /// </summary>
      private void Form_Timer_Tick(object sender, EventArgs e) {
         if (!_timerTick) {
            lock (_timerLock) {
               _timerTick = true;
               if (this.InvokeRequired) {
                  this.Invoke((DataRefresh)this.PerformDataRefresh);
               } else {
                  PerformDataRefresh();
               }
               _timerTick = false;
            }
         }
      }

      /// <summary>
      /// Paints the heder bar
      /// </summary>

      private void Form_Header_Paint(object sender, PaintEventArgs e) {
         // Draws the header from the objects cached by InitializePaintObjects, in layers: gradient
         // fill, title, text, logo, clock, icon, then the separator line and its gradient
         // segments, so later items cover earlier ones. It uses the cached brushes and fonts
         // directly, so InitializePaintObjects must have succeeded at least once before the first
         // paint.
         e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
         /*-
		 * Draw gradient */
         e.Graphics.FillRectangle(_headerGradientBrush, this._headerRectangle);
         e.Graphics.SmoothingMode = SmoothingMode.Default;
         /*-
		 * Draw title */
         if (!string.IsNullOrEmpty(this._headerTitle)) {
            e.Graphics.DrawString(this._headerTitle, _headerTitleFont, _headerTitlePen.Brush, _headerTitlePointF);
         }

         if (!string.IsNullOrEmpty(this._headerText)) {
            e.Graphics.DrawString(this._headerText, _headerTextFont, _headerTextPen.Brush, this._headerTextPointF);
         }

         if (this._headerLogo != null) {
            e.Graphics.DrawImage(_headerLogo, _headerLogoRectangle);
         }

         // The clock is remeasured on each paint with the current time in year-month-day, 24-hour
         // format. As in InitializePaintObjects, its position uses the previous rectangle's width
         // and height.
         if (this._headerTimeVisible) {
            this._headerTimeText = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            _headerTimeSize = e.Graphics.MeasureString(this._headerTimeText, this._headerTimeFont);
            this._headerTimeRectangle = new Rectangle((_headerLogo != null ? this._headerLogoRectangle.Right - this._headerTimeRectangle.Width + 1 : this._headerRectangle.Right - this._headerPadding.Right - this._headerTimeRectangle.Width), (_headerLogo != null ? this._headerLogoRectangle.Bottom : this._headerRectangle.Bottom - this._headerPadding.Bottom - this._headerTimeRectangle.Height), (Int32)((this._headerTimeSize.Width + 1)), (Int32)((this._headerTimeSize.Height + 1)));
            e.Graphics.DrawString(this._headerTimeText, this._headerTimeFont, this._headerTimePen.Brush, this._headerTimeRectangle);
         }

         if (this._headerIcon != null) {
            e.Graphics.DrawIcon(_headerIcon, this._headerIconRectangle);
         }

         e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

         e.Graphics.FillRectangle(_headerLineSolidBrush, this._headerLineRectangle);
         // Segments are drawn only for a gradient style other than None; with None, the solid
         // strip is the whole line.
         if (this._headerLineGradientStyle != GradientStyle.None) {
            if (this._headerLineAnimation) {
               // Matching X values mean the segments still cover the full line from the static
               // setup, or are both unset. They are then reset to quarter-width pieces: on a
               // 392-pixel line, segment 1 becomes X 0, width 98, and segment 2 becomes X 97,
               // width 98, overlapping by one pixel.
               if (_headerLineRectangle1.X == _headerLineRectangle2.X) {
                  _headerLineRectangle1.X = this._headerLineRectangle.Left;
                  _headerLineRectangle1.Width = this._headerLineRectangle.Width / 4;

                  _headerLineRectangle2.X = _headerLineRectangle1.Right - 1;
                  _headerLineRectangle2.Width = this._headerLineRectangle.Width / 4;
               }

               // A segment 1 that has moved past the right edge is placed just before segment 2,
               // overlapping it by one pixel. A segment 2 past the edge is moved to just left of
               // the line, so the pair re-enters from the left. With step 25, segment 2 at X 397
               // goes to 0 - 98 = -98, then to -73 after this paint's step.
               if (_headerLineRectangle1.X > this._headerLineRectangle.Right) {
                  _headerLineRectangle1.X = _headerLineRectangle2.Left - _headerLineRectangle1.Width + 1;
               }
               if (_headerLineRectangle2.X > this._headerLineRectangle.Right) {
                  _headerLineRectangle2.X = this._headerLineRectangle.Left - _headerLineRectangle2.Width;
               }

               _headerLineRectangle1.X += _headerLineAnimationStep;
               _headerLineRectangle2.X += _headerLineAnimationStep;

               // Brushes are recreated after each move because a LinearGradientBrush's gradient is
               // fixed to the rectangle passed in. Segment 1 runs from the line color to the
               // variant color, and segment 2 runs the other way.
               _headerLineGradientBrush1 = new LinearGradientBrush(_headerLineRectangle1, _headerLineColor, _headerLineGradientColor, LinearGradientMode.Horizontal);
               _headerLineGradientBrush2 = new LinearGradientBrush(_headerLineRectangle2, _headerLineGradientColor, _headerLineColor, LinearGradientMode.Horizontal);
            }
            e.Graphics.FillRectangle(_headerLineGradientBrush2, _headerLineRectangle2);
            // Segment 1 is skipped while both segments share an X, which is the static full-width
            // case where segment 2 alone shows the gradient.
            if (_headerLineRectangle1.X != _headerLineRectangle2.X) {
               e.Graphics.FillRectangle(_headerLineGradientBrush1, _headerLineRectangle1);
            }
         }

         e.Graphics.SmoothingMode = SmoothingMode.Default;
      }
      #endregion
   }
}
