#region Using Directives
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
#endregion

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// How the <see cref="ProgressDisc"/> is drawn.
	/// </summary>
	public enum ProgressDiscStyle
	{
		/// <summary>
		/// A ring of blocks filled up to the value; while enabled one block runs round the ring.
		/// </summary>
		Blocks,
		/// <summary>
		/// A ring of blocks with a run of blocks circling while enabled; the value is not shown.
		/// </summary>
		Marquee,
		/// <summary>
		/// A ring of dots with a fading head circling while enabled; the value is not shown.
		/// </summary>
		Microsoft
	}

	/// <summary>
	/// A round progress indicator that spins while it is enabled.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(ProgressBar))]
	[DefaultProperty("Value")]
	[DesignerCategory("TalvaRel")]
	public class ProgressDisc : Control
	{
		#region Consts

		/// <summary>
		/// The number of blocks (or dots) on the ring.
		/// </summary>
		private const int Segments = 12;

		/// <summary>
		/// The amount PerformStep adds to the value.
		/// </summary>
		private const int Step = 10;

		#endregion

		#region Variables

		private int value = 0;
		private int minimum = 0;
		private int maximum = 100;
		private ProgressDiscStyle style = ProgressDiscStyle.Blocks;
		private Color progressDiscColor = Color.FromArgb(218, 218, 218);
		private Color progressStepColor = Color.FromArgb(129, 242, 121);
		private Color progressBlockColor = Color.FromArgb(35, 146, 33);

		/// <summary>
		/// The segment at the head of the animation.
		/// </summary>
		private int position = 0;
		private Timer timer;

		#endregion

		#region Constructor

		public ProgressDisc()
		{
			// Transparent back colours are set by the hosts (a tool strip, a form's panel).
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.Selectable, false);

			timer = new Timer();
			timer.Interval = 100;
			timer.Tick += new EventHandler(timer_Tick);
		}

		#endregion

		#region Properties

		[Bindable(true)]
		[Category("Behavior")]
		[DefaultValue(0)]
		public int Value
		{
			get { return value; }
			set
			{
				// Kept within Minimum..Maximum, like a progress bar but without throwing.
				this.value = Math.Max(minimum, Math.Min(maximum, value));
				this.Invalidate();
			}
		}

		[Category("Behavior")]
		[DefaultValue(0)]
		public int Minimum
		{
			get { return minimum; }
			set
			{
				minimum = value;
				if (maximum < minimum) maximum = minimum;
				this.Value = this.value;
			}
		}

		[Category("Behavior")]
		[DefaultValue(100)]
		public int Maximum
		{
			get { return maximum; }
			set
			{
				maximum = value;
				if (minimum > maximum) minimum = maximum;
				this.Value = this.value;
			}
		}

		/// <summary>
		/// Milliseconds between two animation steps.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(100)]
		public int MarqueeAnimationSpeed
		{
			get { return timer.Interval; }
			set { timer.Interval = Math.Max(1, value); }
		}

		[Category("Appearance")]
		[DefaultValue(ProgressDiscStyle.Blocks)]
		public ProgressDiscStyle Style
		{
			get { return style; }
			set
			{
				style = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Colour of the idle blocks.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "218, 218, 218")]
		public Color ProgressDiscColor
		{
			get { return progressDiscColor; }
			set
			{
				progressDiscColor = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Colour of the moving block(s).
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "129, 242, 121")]
		public Color ProgressStepColor
		{
			get { return progressStepColor; }
			set
			{
				progressStepColor = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Colour of the blocks that show the value (and of the animation's head).
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "35, 146, 33")]
		public Color ProgressBlockColor
		{
			get { return progressBlockColor; }
			set
			{
				progressBlockColor = value;
				this.Invalidate();
			}
		}

		protected override Size DefaultSize
		{
			get { return new Size(20, 20); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Sets the value back to the minimum and the animation back to its start.
		/// </summary>
		public void Reset()
		{
			position = 0;
			this.Value = minimum;
		}

		/// <summary>
		/// Adds one step to the value.
		/// </summary>
		public void PerformStep()
		{
			this.Value = value + Step;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The disc spins only while enabled, shown and not in the designer.
		/// </summary>
		private void UpdateTimer()
		{
			timer.Enabled = this.Enabled && this.Visible && this.IsHandleCreated && !this.DesignMode;
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			position = (position + 1) % Segments;
			this.Invalidate();
		}

		/// <summary>
		/// The colour of segment i for the current style, value and animation position.
		/// </summary>
		private Color GetSegmentColor(int i, bool animating)
		{
			// Distance behind the head of the animation, 0 being the head.
			int behind = (position - i + Segments) % Segments;

			switch (style)
			{
				case ProgressDiscStyle.Blocks:
					if (animating && behind == 0) return progressStepColor;
					int range = maximum - minimum;
					int filled = range <= 0 ? 0 : (int)((long)(value - minimum) * Segments / range);
					return i < filled ? progressBlockColor : progressDiscColor;

				case ProgressDiscStyle.Marquee:
					if (!animating) return progressDiscColor;
					if (behind == 0) return progressBlockColor;
					if (behind < 3) return progressStepColor;
					return progressDiscColor;

				default:
					if (!animating) return progressDiscColor;
					if (behind == 0) return progressBlockColor;
					if (behind < 4) return Blend(progressStepColor, progressDiscColor, behind / 4f);
					return progressDiscColor;
			}
		}

		private static Color Blend(Color from, Color to, float amount)
		{
			return Color.FromArgb(
				(int)(from.R + (to.R - from.R) * amount),
				(int)(from.G + (to.G - from.G) * amount),
				(int)(from.B + (to.B - from.B) * amount));
		}

		#endregion

		#region Overrides

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			int diameter = Math.Min(this.ClientSize.Width, this.ClientSize.Height) - 1;
			if (diameter <= 2) return;

			Graphics graphics = e.Graphics;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			bool animating = timer.Enabled;
			float centerX = this.ClientSize.Width / 2f;
			float centerY = this.ClientSize.Height / 2f;
			float radius = diameter / 2f;
			float sweep = 360f / Segments;

			for (int i = 0; i < Segments; i++)
			{
				// Segment 0 starts at twelve o'clock; the ring runs clockwise.
				float angle = -90f + i * sweep;
				using (SolidBrush brush = new SolidBrush(this.Enabled ? GetSegmentColor(i, animating) : ControlPaint.Light(GetSegmentColor(i, false))))
				{
					if (style == ProgressDiscStyle.Microsoft)
					{
						float dot = Math.Max(2f, radius / 3f);
						double radians = (angle + sweep / 2f) * Math.PI / 180d;
						float x = centerX + (float)Math.Cos(radians) * (radius - dot / 2f) - dot / 2f;
						float y = centerY + (float)Math.Sin(radians) * (radius - dot / 2f) - dot / 2f;
						graphics.FillEllipse(brush, x, y, dot, dot);
					}
					else
					{
						// A ring sector: the outer pie minus the inner hole, with a small gap
						// between blocks.
						using (GraphicsPath path = new GraphicsPath())
						{
							float inner = radius * 0.5f;
							float gap = 2f;
							path.AddArc(centerX - radius, centerY - radius, radius * 2f, radius * 2f, angle + gap / 2f, sweep - gap);
							path.AddArc(centerX - inner, centerY - inner, inner * 2f, inner * 2f, angle + sweep - gap / 2f, -(sweep - gap));
							path.CloseFigure();
							graphics.FillPath(brush, path);
						}
					}
				}
			}
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			UpdateTimer();
			this.Invalidate();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			UpdateTimer();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			UpdateTimer();
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			timer.Enabled = false;
			base.OnHandleDestroyed(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && timer != null)
			{
				timer.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
