/*
 * A GroupBox that paints its own etched frame: the outline is drawn first in the shadow color,
 * then again one pixel up and left in the line color, with a gap in the top edge for the caption.
 * The caption size is cached in sizeOfText whenever the text or font changes. OnPaint sizes the
 * pen width, the top edge position and the gap width from that cache. Setting either color
 * property repaints the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace KeyTokenInit
{
	public class GroupBoxEx : GroupBox
	{
		#region Member Variables

		/// <summary>
		/// Stays zero until the text or font first changes.
		/// </summary>
		private SizeF sizeOfText;
		private Color borderLineColor;
		private Color borderShadowColor;

		#endregion // End of Member Variables

		#region Constructors and Destructors

		public GroupBoxEx() {
			borderLineColor = Color.DarkGray;
			borderShadowColor = Color.White;
		}

		#endregion // End of Constructors and Destructors

		#region Public Properties

		/// <summary>
		/// 邊線顏色
		/// </summary>
		public Color BorderLineColor
		{
			get { return borderLineColor; }
			set
			{
				borderLineColor = value;
				Invalidate(false);
			}
		}

		/// <summary>
		/// 邊線陰影顏色
		/// </summary>
		public Color BorderShadowColor
		{
			get { return borderShadowColor; }
			set
			{
				borderShadowColor = value;
				Invalidate(false);
			}
		}

		#endregion // End of Public Properties

		#region Event Handlers

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			CalculateTextSize();
		}

		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			CalculateTextSize();
		}

		#endregion // End of Event Handlers

		#region Private Methods

		/// <summary>
		/// Caches the new caption size, then repaints so the frame gap follows the new text.
		/// </summary>
		protected void CalculateTextSize() {
			using (Graphics g = CreateGraphics()) {
				sizeOfText = g.MeasureString(Text, Font);
			}
			Invalidate(false);
		}

		#endregion // End of Private Methods

		protected override void OnPaint(PaintEventArgs e) {
			int left, right, top, bottom;
			Brush TextBrush;
			Pen LinePen, ShadowPen;
			Rectangle r = ClientRectangle;

			if (Enabled) {
				TextBrush = new SolidBrush(ForeColor);
				// Line width is a tenth of the caption height, so 20 px text gives 2 px lines.
				LinePen = new Pen(borderLineColor, sizeOfText.Height * 0.1F);
				ShadowPen = new Pen(borderShadowColor, sizeOfText.Height * 0.1F);
			} else {
				TextBrush = new SolidBrush(SystemColors.ControlDark);
				LinePen = new Pen(Color.DarkGray, sizeOfText.Height * 0.1F);
				ShadowPen = new Pen(Color.White, sizeOfText.Height * 0.1F);
			}

			left = r.Left + 1;
			right = r.Right - 1;
			// The top edge runs through the middle of the caption: 20 px text puts it 10 px below
			// the client top.
			top = r.Top + (int)(sizeOfText.Height * 0.5F);
			bottom = r.Bottom - 1;

			/// 外框 ///
			e.Graphics.DrawLine(ShadowPen, left, top, left + 9, top);
			// The top edge resumes past the caption; with text 60 px wide, the gap runs from
			// left+9 to left+79.
			e.Graphics.DrawLine(ShadowPen, left + 19 + (int)sizeOfText.Width, top, right, top);
			e.Graphics.DrawLine(ShadowPen, left, top, left, bottom);
			e.Graphics.DrawLine(ShadowPen, right, top, right, bottom);
			e.Graphics.DrawLine(ShadowPen, left, bottom, right, bottom);

			// Moving the frame one pixel up and left leaves the shadow showing below and to the
			// right. The longer segments (10 and 20) keep the gap edges at the same x as the
			// shadow's.
			left--;
			right--;
			top--;
			bottom--;
			e.Graphics.DrawLine(LinePen, left, top, left + 10, top);
			e.Graphics.DrawLine(LinePen, left + 20 + (int)sizeOfText.Width, top, right, top);
			e.Graphics.DrawLine(LinePen, left, top, left, bottom);
			e.Graphics.DrawLine(LinePen, right, top, right, bottom);
			e.Graphics.DrawLine(LinePen, left, bottom, right, bottom);
			/// 外框 ///

			r.X += 15;
			e.Graphics.DrawString(Text, Font, TextBrush, r);

			// Brush and pens are made on every paint, so they are released here.
			TextBrush.Dispose();
			LinePen.Dispose();
			ShadowPen.Dispose();
		}
	}
}
