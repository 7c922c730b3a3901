/*
 * Extends the WinForms chart control with mouse navigation of its first chart area. Right-button
 * drag pans both axes, the wheel zooms around the cursor, and entering or leaving moves keyboard
 * focus between the chart and its parent. Mouse-down records the press point and the axis view
 * positions. Mouse-move offsets those positions by the pixel distance, converted to axis units
 * through XFactor and YFactor. Both Zoom overloads divide the visible size by a factor and fall
 * back to InSize when the result would exceed the axis range. SetData rebuilds the series through
 * Reset, loads time/value points and adds a row of day-of-month labels.
 */
using System;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;
using System.Drawing;

namespace CYVENIA.Chart
{
	class myChart : System.Windows.Forms.DataVisualization.Charting.Chart
    {
		/// <summary>
		/// View positions captured at right-button press; pan offsets are added to these rather
		/// than to the current position, so successive mouse-move events do not accumulate.
		/// </summary>
		double XStartPosition;
        double YStartPosition;
        /// <summary>
        /// Press event kept so mouse-move can measure pixel distance from the press point; stays
        /// null until the first right-button press.
        /// </summary>
        MouseEventArgs MouseDownArgument;
        public myChart()
        {
            MouseWheel += myChart_MouseWheel; ;
            MouseEnter += myChart_MouseEnter;
            MouseLeave += myChart_MouseLeave;
            MouseMove += myChart_MouseMove;
            MouseDown += myChart_MouseDown;
		}
        /// <summary>
        /// Axis units per pixel: view size divided by the view's pixel width. For example, a size
        /// of 10 drawn over 200 px gives 0.05.
        /// </summary>
        double XFactor
        {
            get
            {
                Axis oAxisX = ChartAreas[0].AxisX;
                return oAxisX.ScaleView.Size / (oAxisX.ValueToPixelPosition(oAxisX.ScaleView.Position + oAxisX.ScaleView.Size) - oAxisX.ValueToPixelPosition(oAxisX.ScaleView.Position));
            }
        }
        /// <summary>
        /// Y pixels grow downward while values grow upward, so the denominator and thus this factor
        /// are negative.
        /// </summary>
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
                MouseDownArgument = e;
                XStartPosition = ChartAreas[0].AxisX.ScaleView.Position;
                YStartPosition = ChartAreas[0].AxisY.ScaleView.Position;
            }
        }
        void myChart_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Dragging right 40 px with XFactor 0.05 gives -2, moving the view 2 units left so
                // the content follows the cursor. For Y, the negative factor makes a downward drag
                // scroll the view toward higher values.
                var xf = (XFactor * (MouseDownArgument.X - e.X));
                var yf = (YFactor * (MouseDownArgument.Y - e.Y));
                // Only the Y offset is rounded to one decimal place, matching the rounding of Y
                // values in Zoom.
                yf = Math.Round(yf, 1);
                ChartAreas[0].AxisX.ScaleView.Scroll(XStartPosition + xf);
                ChartAreas[0].AxisY.ScaleView.Scroll(YStartPosition + yf);
            }
        }

        void myChart_MouseLeave(object sender, EventArgs e)
        {
            // Hands focus back to the parent so wheel events stop reaching the chart once the
            // pointer is outside it.
            Parent.Focus();
        }

        void myChart_MouseEnter(object sender, EventArgs e)
        {
            this.Focus();
        }
        void myChart_MouseWheel(object sender, MouseEventArgs e)
        {
            // Any positive delta zooms in by 1.1; zero or negative zooms out by 0.9.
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
            // A NaN position or size means the axis is not zoomed, so the current view minimum and
            // span are used instead.
            var xPosition = double.IsNaN(oAxisXSview.Position) ? oAxisXSview.ViewMinimum : oAxisXSview.Position;
            var yPosition = double.IsNaN(oAxisYSview.Position) ? oAxisYSview.ViewMinimum : oAxisYSview.Position;
            var xSize = double.IsNaN(oAxisXSview.Size) ? oAxisXSview.ViewMaximum - oAxisXSview.ViewMinimum : oAxisXSview.Size;
            var ySize = double.IsNaN(oAxisYSview.Size) ? oAxisYSview.ViewMaximum - oAxisYSview.ViewMinimum : oAxisYSview.Size;
            var x = ChartAreas[0].AxisX.PixelPositionToValue(XPixelPosition);
            var y = ChartAreas[0].AxisY.PixelPositionToValue(YPixelPosition);
            // Fraction of the view at which the cursor lies, reused after resizing so the same
            // value stays under the cursor. With view 0..100, cursor at 25 and magnification 2:
            // size 50, start 25 - 0.25*50 = 12.5, giving view 12.5..62.5.
            var xPercent = (x - xPosition) / xSize;
            var yPercent = (y - yPosition) / ySize;
            xSize = xSize / magnification;
            ySize = ySize / magnification;
            var xRange = ChartAreas[0].AxisX.Maximum - ChartAreas[0].AxisX.Minimum;
            var yRange = ChartAreas[0].AxisY.Maximum - ChartAreas[0].AxisY.Minimum;
            // When the new size would exceed the full axis range on either axis, the view is fully
            // reset instead of zoomed out further.
            if ((xSize > xRange || ySize > yRange))
                this.InSize();
            else
            {
                x -= xPercent * xSize;
                y -= yPercent * ySize;
                // Only the Y size and start are rounded to one decimal place; X is applied
                // unrounded.
                ySize = Math.Round(ySize, 1);
                y = Math.Round(y, 1);
                oAxisXSview.Zoom(x, xSize, DateTimeIntervalType.Auto);
                oAxisYSview.Zoom(y, ySize, DateTimeIntervalType.Auto);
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
            var xPosition = double.IsNaN(oAxisXSview.Position) ? oAxisXSview.ViewMinimum : oAxisXSview.Position;
            var yPosition = double.IsNaN(oAxisYSview.Position) ? oAxisYSview.ViewMinimum : oAxisYSview.Position;
            var xSize = double.IsNaN(oAxisXSview.Size) ? oAxisXSview.ViewMaximum - oAxisXSview.ViewMinimum : oAxisXSview.Size;
            var ySize = double.IsNaN(oAxisYSview.Size) ? oAxisYSview.ViewMaximum - oAxisYSview.ViewMinimum : oAxisYSview.Size;
            // Moves to the view centre, resizes, then steps back half the new size, keeping the
            // centre fixed. For example, view 0..100 with magnification 2: centre 50, size 50,
            // start 25.
            xPosition += xSize / 2;
            yPosition += ySize / 2;
            xSize = xSize / magnification;
            ySize = ySize / magnification;
            var xRange = ChartAreas[0].AxisX.Maximum - ChartAreas[0].AxisX.Minimum;
            var yRange = ChartAreas[0].AxisY.Maximum - ChartAreas[0].AxisY.Minimum;
            if ((xSize > xRange || ySize > yRange))
                this.InSize();
            else
            {
                xPosition -= xSize / 2;
                yPosition -= ySize / 2;
                ySize = Math.Round(ySize, 1);
                yPosition = Math.Round(yPosition, 1);
                oAxisXSview.Zoom(xPosition, xSize, DateTimeIntervalType.Auto);
                oAxisYSview.Zoom(yPosition, ySize, DateTimeIntervalType.Auto);
            }
        }
        /// <summary>
        /// Resets the zoom of both axes
        /// </summary>
        public void InSize()
        {
            // ZoomReset restores one earlier view at a time, so each axis is looped until it is no
            // longer zoomed.
            while (ChartAreas[0].AxisX.ScaleView.IsZoomed)
                ChartAreas[0].AxisX.ScaleView.ZoomReset();
            while (ChartAreas[0].AxisY.ScaleView.IsZoomed)
                ChartAreas[0].AxisY.ScaleView.ZoomReset();
        }

        public void Reset()
        {
            // Requires at least one series. Only the first series' area, chart type, name and X
            // value type survive; all points and other series are dropped.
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

        /// <summary>
        /// Both arrays are read by the same index, so measurings must be at least as long as time,
        /// and time must not be empty.
        /// </summary>
        public void SetData(DateTime[] time, double[] measurings)
        {
            Reset();
            for (int i = 0; i < time.Length; i++)
            {
                Series[0].Points.AddXY(time[i], measurings[i]);
            }
            // Starting at midnight of the first timestamp, adds one label per day spanning that
            // day in OLE Automation units, shown in the second label row. The loop stops once the
            // date reaches the last timestamp, so a last timestamp at exactly midnight gets no
            // label.
            var s = time.First().Date;
            while (s < time.Last())
            {
                var c = new CustomLabel();
                c.FromPosition = s.ToOADate();
                c.ToPosition = s.AddDays(1).ToOADate();

                c.Text = s.ToString("dd");
                c.LabelMark = LabelMarkStyle.LineSideMark;
                c.RowIndex = 1;
                ChartAreas[0].AxisX.CustomLabels.Add(c);
                s = s.AddDays(1);
            }
            Invalidate();
        }
    }
}
