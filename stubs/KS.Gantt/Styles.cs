// Part of the stand-in for the chart control library KS.Gantt (see Items.cs): the styles that the
// charts and tables paint with.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace KS.Gantt
{
    public class BackgroundStyle
    {
        public BackgroundStyle() : this(Color.White) { }
        public BackgroundStyle(Color AColor) { Color = AColor; }

        public Color Color { get; set; }
        public bool Gradient { get; set; }
        public bool GlossGradient { get; set; }

        private Brush CreateBrush(Rectangle ABounds)
        {
            if ((Gradient || GlossGradient) && ABounds.Width > 0 && ABounds.Height > 0)
                return new LinearGradientBrush(ABounds, ControlPaint.LightLight(Color), Color, LinearGradientMode.Vertical);
            return new SolidBrush(Color);
        }

        public void FillRectangle(Graphics AGraphics, Rectangle ARect)
        {
            using (Brush brush = CreateBrush(ARect)) AGraphics.FillRectangle(brush, ARect);
        }

        public void FillPolygon(Graphics AGraphics, Point[] APoints, Rectangle ABounds)
        {
            using (Brush brush = CreateBrush(ABounds)) AGraphics.FillPolygon(brush, APoints);
        }
    }

    public class GlossyBackgroundStyle : BackgroundStyle
    {
        public GlossyBackgroundStyle() : base(SystemColors.Control) { GlossGradient = true; }
    }

    public class ForegroundStyle
    {
        public ForegroundStyle() { Color = Color.Black; }
        public Color Color { get; set; }
        public Font Font { get; set; }
    }

    public class LineStyle
    {
        public LineStyle() : this(Color.Gray) { }
        public LineStyle(Color AColor) { Color = AColor; LineWidth = 1; }

        public Color Color { get; set; }
        public DashStyle DashStyle { get; set; }
        public int LineWidth { get; set; }

        public void DrawLine(Graphics AGraphics, int x1, int y1, int x2, int y2)
        {
            if (Color.A == 0 || LineWidth <= 0) return;
            using (Pen pen = new Pen(Color, LineWidth) { DashStyle = DashStyle }) AGraphics.DrawLine(pen, x1, y1, x2, y2);
        }
    }

    public class BarFormatStyle
    {
        public BarFormatStyle()
        {
            ForegroundStyle = new ForegroundStyle();
            BackgroundStyle = new BackgroundStyle(Color.SteelBlue);
            BorderStyle = new LineStyle(Color.Navy);
        }

        public ForegroundStyle ForegroundStyle { get; private set; }
        public BackgroundStyle BackgroundStyle { get; private set; }
        public LineStyle BorderStyle { get; private set; }
    }

    public class HeaderFormatStyle
    {
        public HeaderFormatStyle()
        {
            BackgroundStyle = new BackgroundStyle(SystemColors.Control);
            TopLineStyle = new LineStyle();
            BottomLineStyle = new LineStyle();
            VerticalLineStyle = new LineStyle();
        }

        public BackgroundStyle BackgroundStyle { get; private set; }
        public LineStyle TopLineStyle { get; private set; }
        public LineStyle BottomLineStyle { get; private set; }
        public LineStyle VerticalLineStyle { get; private set; }
    }
}
