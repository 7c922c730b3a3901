using System;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;
using System.Drawing;

namespace CYVENIA.Chart
{
	class myChart : System.Windows.Forms.DataVisualization.Charting.Chart
    {
		double XStartPosition;
        double YStartPosition;
        MouseEventArgs MouseDawnArgument;
        public myChart()
        {
            MouseWheel += myChart_MouseWheel; ;
            MouseEnter += myChart_MouseEnter;
            MouseLeave += myChart_MouseLeave;
            MouseMove += myChart_MouseMove;
            MouseDown += myChart_MouseDown;
		}
        double XFactor
        {
            get
            {
                Axis oAxisX = ChartAreas[0].AxisX;
                // Axis units per pixel on the current view; multiplying a pixel drag distance by
                // it gives the value shift.
                return oAxisX.ScaleView.Size / (oAxisX.ValueToPixelPosition(oAxisX.ScaleView.Position + oAxisX.ScaleView.Size) - oAxisX.ValueToPixelPosition(oAxisX.ScaleView.Position));
            }
        }
        double YFactor
        {
            get
            {
                Axis oAxisY = ChartAreas[0].AxisY;
                return oAxisY.ScaleView.Size / (oAxisY.ValueToPixelPosition(oAxisY.ScaleView.Position + oAxisY.ScaleView.Size) - oAxisY.ValueToPixelPosition(oAxisY.ScaleView.Position));
            }
        }
        void myChart_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Pan distances in MouseMove are measured from this press point and from the view
                // positions stored with it, not from the previous move, so they do not accumulate
                // rounding.
                MouseDawnArgument = e;
                XStartPosition = ChartAreas[0].AxisX.ScaleView.Position;
                YStartPosition = ChartAreas[0].AxisY.ScaleView.Position;
            }
        }
        void myChart_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Dragging right makes the difference negative, so the view scrolls toward lower
                // values and the data follows the cursor.
                var xf = (XFactor * (MouseDawnArgument.X - e.X));
                var yf = (YFactor * (MouseDawnArgument.Y - e.Y));
                yf = Math.Round(yf, 1);
                ChartAreas[0].AxisX.ScaleView.Scroll(XStartPosition + xf);
                ChartAreas[0].AxisY.ScaleView.Scroll(YStartPosition + yf);
            }
        }

        void myChart_MouseLeave(object sender, EventArgs e)
        {
            // Focus is handed back so that wheel events stop reaching this chart once the cursor
            // leaves it.
            Parent.Focus();
        }

        void myChart_MouseEnter(object sender, EventArgs e)
        {
            // The control takes focus on entry because MouseWheel is only raised on the focused
            // control.
            this.Focus();
        }
        void myChart_MouseWheel(object sender, MouseEventArgs e)
        {
            if (e.Delta > 0)
            {
                Zoom(1.1, e.X, e.Y);
            }
            else
            {
                Zoom(0.9, e.X, e.Y);
            }
        }
        /// <summary>
        /// Scale Zoom
        /// </summary>
        /// <param name="magnification">Zoom Times。This value must not be less than 0.125, otherwise throws an exception</param>
        /// <param name="XPixelPosition">X pixel position</param>
        /// <param name="YPixelPosition">Y pixel position</param>
        public void Zoom(double magnification, double XPixelPosition, double YPixelPosition)
        {
            if (magnification < .125) throw new ArgumentOutOfRangeException("magnification");
            var oAxisXSview = ChartAreas[0].AxisX.ScaleView;
            var oAxisYSview = ChartAreas[0].AxisY.ScaleView;
            // A NaN Position or Size means the axis is not zoomed, so the full view range stands
            // in for the current window.
            var d1Min = double.IsNaN(oAxisXSview.Position) ? oAxisXSview.ViewMinimum : oAxisXSview.Position;
            var d2Min = double.IsNaN(oAxisYSview.Position) ? oAxisYSview.ViewMinimum : oAxisYSview.Position;
            var d1Dis = double.IsNaN(oAxisXSview.Size) ? oAxisXSview.ViewMaximum - oAxisXSview.ViewMinimum : oAxisXSview.Size;
            var d2Dis = double.IsNaN(oAxisYSview.Size) ? oAxisYSview.ViewMaximum - oAxisYSview.ViewMinimum : oAxisYSview.Size;
            var outerX = ChartAreas[0].AxisX.PixelPositionToValue(XPixelPosition);
            var outerY = ChartAreas[0].AxisY.PixelPositionToValue(YPixelPosition);
            // Fraction of the window that lies left of (or below) the cursor, e.g. window 10..30
            // with cursor at 15 gives 0.25; keeping it after the resize keeps the point under the
            // cursor fixed.
            var left = (outerX - d1Min) / d1Dis;
            var left1 = (outerY - d2Min) / d2Dis;
            // Dividing by magnification above 1 shrinks the window (zoom in); 0.9 widens it by
            // about 11%.
            d1Dis = d1Dis / magnification;
            d2Dis = d2Dis / magnification;
            var d1Min0 = ChartAreas[0].AxisX.Maximum - ChartAreas[0].AxisX.Minimum;
            var d2Min0 = ChartAreas[0].AxisY.Maximum - ChartAreas[0].AxisY.Minimum;
            // If either axis would show more than its full Minimum..Maximum range, the view is
            // reset instead of zooming out past the data.
            if ((d1Dis > d1Min0 || d2Dis > d2Min0))
                this.InSize();
            else
            {
                // New start is cursor value minus the same fraction of the new size, e.g. 15 -
                // 0.25 * 20 = 10 after zooming out from size 10 to 20.
                outerX -= left * d1Dis;
                outerY -= left1 * d2Dis;
                // Y size and start are rounded to one decimal, so the Y window moves in steps of
                // 0.1.
                d2Dis = Math.Round(d2Dis, 1);
                outerY = Math.Round(outerY, 1);
                oAxisXSview.Zoom(outerX, d1Dis, DateTimeIntervalType.Auto);
                oAxisYSview.Zoom(outerY, d2Dis, DateTimeIntervalType.Auto);
            }
        }
        /// <summary>
        /// Scale Zoom
        /// </summary>
        /// <param name="magnification">Zoom Times。This value must not be less than 0.125, otherwise throws an exception</param>
        public void Zoom(double magnification)
        {
            if (magnification < .125) throw new ArgumentOutOfRangeException("magnification");
            var oAxisXSview = ChartAreas[0].AxisX.ScaleView;
            var oAxisYSview = ChartAreas[0].AxisY.ScaleView;
            var d1Min = double.IsNaN(oAxisXSview.Position) ? oAxisXSview.ViewMinimum : oAxisXSview.Position;
            var d2Min = double.IsNaN(oAxisYSview.Position) ? oAxisYSview.ViewMinimum : oAxisYSview.Position;
            var d1Dis = double.IsNaN(oAxisXSview.Size) ? oAxisXSview.ViewMaximum - oAxisXSview.ViewMinimum : oAxisXSview.Size;
            var d2Dis = double.IsNaN(oAxisYSview.Size) ? oAxisYSview.ViewMaximum - oAxisYSview.ViewMinimum : oAxisYSview.Size;
            // This overload zooms around the centre of the current view instead of a pixel
            // position.
            d1Min += d1Dis / 2;
            d2Min += d2Dis / 2;
            d1Dis = d1Dis / magnification;
            d2Dis = d2Dis / magnification;
            var d1Min0 = ChartAreas[0].AxisX.Maximum - ChartAreas[0].AxisX.Minimum;
            var d2Min0 = ChartAreas[0].AxisY.Maximum - ChartAreas[0].AxisY.Minimum;
            if ((d1Dis > d1Min0 || d2Dis > d2Min0))
                this.InSize();
            else
            {
                d1Min -= d1Dis / 2;
                d2Min -= d2Dis / 2;
                d2Dis = Math.Round(d2Dis, 1);
                d2Min = Math.Round(d2Min, 1);
                oAxisXSview.Zoom(d1Min, d1Dis, DateTimeIntervalType.Auto);
                oAxisYSview.Zoom(d2Min, d2Dis, DateTimeIntervalType.Auto);
            }
        }
        /// <summary>
        /// Resets the zoom of both axes
        /// </summary>
        public void InSize()
        {
            // ZoomReset undoes one level of zoom history per call, so it is repeated until no zoom
            // remains.
            while (ChartAreas[0].AxisX.ScaleView.IsZoomed)
                ChartAreas[0].AxisX.ScaleView.ZoomReset();
            while (ChartAreas[0].AxisY.ScaleView.IsZoomed)
                ChartAreas[0].AxisY.ScaleView.ZoomReset();
        }

        public void Reset()
        {
            // A fresh series copies only area, type, name and X value type, which drops all points
            // while keeping the series layout.
            var series0 = new Series();
            series0.ChartArea = Series[0].ChartArea;
            series0.ChartType = Series[0].ChartType;
            series0.Name = Series[0].Name;

            series0.XValueType = Series[0].XValueType;
            Series.Clear();
            Series.Add(series0);
            ChartAreas[0].AxisX.CustomLabels.Clear();
            InSize();
        }

        public void SetData(DateTime[] time, double[] measurings)
        {
            Reset();
            // measurings must hold at least as many items as time, otherwise indexing throws.
            for (int i = 0; i < time.Length; i++)
            {
                Series[0].Points.AddXY(time[i], measurings[i]);
            }
            // time must not be empty, because First and Last throw on an empty array; one label is
            // added per calendar day from the first date up to the last time.
            var s = time.First().Date;
            while (s < time.Last())
            {
                var c = new CustomLabel();
                c.FromPosition = s.ToOADate();
                c.ToPosition = s.AddDays(1).ToOADate();

                c.Text = s.ToString("dd");
                c.LabelMark = LabelMarkStyle.LineSideMark;
                // Row 1 puts the day labels on a second row below the default axis labels.
                c.RowIndex = 1;
                ChartAreas[0].AxisX.CustomLabels.Add(c);
                s = s.AddDays(1);
            }
            Invalidate();
        }
    }
}
