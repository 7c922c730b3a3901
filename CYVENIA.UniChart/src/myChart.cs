/*
 * Extends the WinForms chart with mouse navigation and time-series loading, all acting on the
 * first chart area. The wheel zooms around the cursor through Zoom, a right-button drag pans by
 * converting the pixel offset from the press point into axis units, and hovering the plot shows
 * its coordinates as a tooltip. The press handler stores the start view and mouse position that
 * the move handler reads, so panning depends on a right-button press being seen first. The SetData
 * overloads call Reset, which clears the first three series and the day labels and undoes any
 * zoom, before adding points, so the chart must have at least three series.
 */
namespace CYVENIA.Chart
{
    using System;
    using System.Linq;
    using System.Windows.Forms.DataVisualization.Charting;
    using System.Windows.Forms;

    class myChart : Chart
    {
        /// <summary>
        /// View positions of both axes captured at the right-button press. Pan offsets are added to
        /// these rather than to the current view, so a drag does not build up rounding from earlier
        /// move events.
        /// </summary>
        double XStartPosition;
        double YStartPosition;
        /// <summary>
        /// Mouse location at the right-button press, the origin from which each move's pixel offset
        /// is measured.
        /// </summary>
        MouseEventArgs MouseDownArgument;

        public myChart()
        {
            MouseWheel += myChart_MouseWheel;
            MouseEnter += myChart_MouseEnter;
            MouseLeave += myChart_MouseLeave;
            MouseMove += myChart_MouseMove;
            MouseDown += myChart_MouseDown;
            GetToolTipText += Chart1OnGetToolTipText;
        }

        /// <summary>
        /// Вывод диалогового окна при наведении
        /// </summary>
        private void Chart1OnGetToolTipText(object sender, ToolTipEventArgs toolTipEventArgs)
        {
            // Only the plot area, gridlines and data points get coordinate text; over any other
            // element the text is left as the chart sets it.
            switch (toolTipEventArgs.HitTestResult.ChartElementType)
            {
                case ChartElementType.PlottingArea:
                case ChartElementType.Gridlines:
                case ChartElementType.DataPoint:
                    // The pixel is converted to an axis value, so on a DateTime X axis the shown X
                    // is the OLE Automation date number in days, not a formatted time.
                    double x = toolTipEventArgs.HitTestResult.ChartArea.AxisX.PixelPositionToValue(toolTipEventArgs.X);
                    double y = toolTipEventArgs.HitTestResult.ChartArea.AxisY.PixelPositionToValue(toolTipEventArgs.Y);
                    toolTipEventArgs.Text = string.Format("X:{0:f1}; Y:{1:f1}", x, y);
                    break;
            }
        }

        /// <summary>
        /// Множитель быстроты масштабирования по X
        /// </summary> 
        private double XFactor
        {
            get
            {
                var xAxis = ChartAreas[0].AxisX;
                // Data units per pixel on X: the view's size divided by the pixel distance between
                // its two ends. For example, a 100-unit view spanning 500 pixels gives 0.2.
                return xAxis.ScaleView.Size / (xAxis.ValueToPixelPosition(xAxis.ScaleView.Position + xAxis.ScaleView.Size) - xAxis.ValueToPixelPosition(xAxis.ScaleView.Position));
            }
        }

        /// <summary>
        /// Множитель быстроты масштабирования по Y
        /// </summary>
        private double YFactor
        {
            get
            {
                var yAxis = ChartAreas[0].AxisY;
                // Same ratio for Y. On a non-reversed axis, pixel Y grows downward as values fall,
                // so this factor is negative and a downward drag raises the view position, moving
                // the plot along with the cursor.
                return yAxis.ScaleView.Size / (yAxis.ValueToPixelPosition(yAxis.ScaleView.Position + yAxis.ScaleView.Size) - yAxis.ValueToPixelPosition(yAxis.ScaleView.Position));
            }
        }

        /// <summary>
        /// Запоминает показания масштабирования по осям при нажатии ПКМ
        /// </summary>
        private void myChart_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Only a right press is recorded, so left clicks never start a pan.
                MouseDownArgument = e;
                XStartPosition = ChartAreas[0].AxisX.ScaleView.Position;
                YStartPosition = ChartAreas[0].AxisY.ScaleView.Position;
            }
        }

        /// <summary>
        /// Перетаскивание окна, удерживая ПКМ
        /// </summary>
        private void myChart_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Offsets are measured from the press point and added to the stored start
                // positions. Dragging right by 50 pixels at 0.2 units per pixel scrolls X to the
                // start position minus 10.
                double X = XFactor * (MouseDownArgument.X - e.X);
                double Y = YFactor * (MouseDownArgument.Y - e.Y);

                // Y is rounded to one decimal, the same step Zoom uses for the Y position and
                // size.
                Y = Math.Round(Y,1);

                ChartAreas[0].AxisX.ScaleView.Scroll(XStartPosition + X);
                ChartAreas[0].AxisY.ScaleView.Scroll(YStartPosition + Y);
            }
        }

        private void myChart_MouseLeave(object sender, EventArgs e)
        {
            // Hands keyboard focus back to the parent so the chart stops receiving mouse-wheel
            // events once the cursor is outside.
            Parent.Focus();
        }

        private void myChart_MouseEnter(object sender, EventArgs e)
        {
            // Takes focus on hover because WinForms sends wheel events to the focused control, so
            // the wheel can zoom without a click first.
            Focus();
        }

        /// <summary>
        /// Зум окна
        /// </summary> 
        private void myChart_MouseWheel(object sender, MouseEventArgs e)
        {
            // A forward wheel turn divides the view size by 1.1 and any other turn divides it by
            // 0.9, enlarging it by about 11 percent. Both keep the point under the cursor fixed.
            if (e.Delta > 0)
                Zoom(1.1, e.X, e.Y);
            else
                Zoom(0.9, e.X, e.Y);
        }

        /// <summary>
        /// Масштабирования конкретной точки
        /// </summary>
        /// <param name="magnification">Увеличение</param>
        /// <param name="XPixelPosition">Положение времени</param>
        /// <param name="YPixelPosition">Положение расхода</param>
        public void Zoom(double magnification, double XPixelPosition, double YPixelPosition)
        {
            // Factors below 0.125 are rejected, so one step can enlarge the view at most
            // eightfold.
            if (magnification < 0.125) throw new ArgumentOutOfRangeException("magnification");
            var xAxis = ChartAreas[0].AxisX.ScaleView;
            var yAxis = ChartAreas[0].AxisY.ScaleView;
            // A NaN position or size means the axis has no zoom set, so the visible range from
            // ViewMinimum and ViewMaximum is used instead.
            double xPosition = double.IsNaN(xAxis.Position) ? xAxis.ViewMinimum : xAxis.Position;
            double yPosition = double.IsNaN(yAxis.Position) ? yAxis.ViewMinimum : yAxis.Position;
            double xSize = double.IsNaN(xAxis.Size) ? (xAxis.ViewMaximum - xAxis.ViewMinimum) : xAxis.Size;
            double ySize = double.IsNaN(yAxis.Size) ? (yAxis.ViewMaximum - yAxis.ViewMinimum) : yAxis.Size;

            double x1 = ChartAreas[0].AxisX.PixelPositionToValue(XPixelPosition);
            double y1 = ChartAreas[0].AxisY.PixelPositionToValue(YPixelPosition);
            // Fraction of the view width and height lying before the cursor. It is kept the same
            // after resizing so the value under the cursor does not move.
            double xPercent = (x1 - xPosition) / xSize;
            double yPercent = (y1 - yPosition) / ySize;

            xSize /= magnification;
            ySize /= magnification;

            // If the new size would exceed the axis' full Maximum minus Minimum range, the view is
            // reset to show everything instead of zooming out past the axis limits.
            var Xresult = ChartAreas[0].AxisX.Maximum - ChartAreas[0].AxisX.Minimum;
            var Yresult = ChartAreas[0].AxisY.Maximum - ChartAreas[0].AxisY.Minimum;
            if (xSize > Xresult || ySize > Yresult)
            {
                InSize();
                return;
            }
            // Example: a view at 0 with size 100 and the cursor on 30 gives a fraction of 0.3. At
            // magnification 1.1 the size becomes about 90.91 and the new position is 30 - 0.3 *
            // 90.91 ≈ 2.73, so 30 still sits 30 percent across.
            double xPosition2 = x1 - (xPercent) * xSize;  
            double yPosition2 = y1 - (yPercent) * ySize;    

            // Y position and size are kept to one decimal; X stays unrounded.
            yPosition2 = Math.Round(yPosition2, 1);
            ySize = Math.Round(ySize, 1);

            xAxis.Zoom(xPosition2, xSize, DateTimeIntervalType.Auto);
            yAxis.Zoom(yPosition2, ySize, DateTimeIntervalType.Auto);
        }

        /// <summary>
        /// Масштабирования конкретной точки
        /// </summary>
        /// <param name="magnification">Увеличение</param>
        public void Zoom(double magnification)
        {
            if (magnification < 0.125) throw new ArgumentOutOfRangeException("magnification");
            var xAxis = ChartAreas[0].AxisX.ScaleView;
            var yAxis = ChartAreas[0].AxisY.ScaleView;
            double x = double.IsNaN(xAxis.Position) ? xAxis.ViewMinimum : xAxis.Position;
            double y = double.IsNaN(yAxis.Position) ? yAxis.ViewMinimum : yAxis.Position;
            double width = double.IsNaN(xAxis.Size) ? (xAxis.ViewMaximum - xAxis.ViewMinimum) : xAxis.Size;
            double height = double.IsNaN(yAxis.Size) ? (yAxis.ViewMaximum - yAxis.ViewMinimum) : yAxis.Size;
            
            // Shifts x and y to the view centre before resizing so the centre stays fixed. For
            // example, position 0 and width 100 give centre 50; magnification 2 gives width 50 and
            // a new position of 25.
            x += width / 2;
            y += height / 2;

            width /= magnification;
            height /= magnification;

            var Xresult = ChartAreas[0].AxisX.Maximum - ChartAreas[0].AxisX.Minimum;
            var Yresult = ChartAreas[0].AxisY.Maximum - ChartAreas[0].AxisY.Minimum;
            if (width > Xresult || height > Yresult)
            {
                InSize();
                return;
            }

            x -= width / 2;
            y -= height / 2;

            height = Math.Round(height, 1);
            y = Math.Round(y, 1);

            xAxis.Zoom(x, width, DateTimeIntervalType.Auto);
            yAxis.Zoom(y, height, DateTimeIntervalType.Auto);
        }

        /// <summary>
        /// Вписать окно в размер
        /// </summary>
        public void InSize()
        {
            // Loops until IsZoomed is false, so however many zoom levels are stacked on the axis
            // view, all of them are cleared.
            while (ChartAreas[0].AxisX.ScaleView.IsZoomed) 
            {
                ChartAreas[0].AxisX.ScaleView.ZoomReset();
            }
            while (ChartAreas[0].AxisY.ScaleView.IsZoomed)
            {
                ChartAreas[0].AxisY.ScaleView.ZoomReset();
            }
        }

        /// <summary>
        /// Орчистка графика
        /// </summary>
        public void Reset()
        {
            // Assumes three series exist. Indexes 0 to 2 are cleared together whichever SetData
            // overload fills them.
            Series[0].Points.Clear();
            Series[1].Points.Clear();
            Series[2].Points.Clear();
            // Day labels are removed here so that repeated SetData calls do not stack duplicate
            // labels.
            ChartAreas[0].AxisX.CustomLabels.Clear();

            InSize();
        }

        /// <summary>
        /// Изменение данных графика
        /// </summary> 
        public void SetData(DateTime[] time, double[] measurings)
        {
            Reset();
            for (int i = 0; i < time.Length; i++)
            {
                // A step over one minute marks a gap. The previous and current samples are added
                // again as empty points before the current sample is added normally, so the series
                // shows a break there instead of joining the two samples. Samples exactly one
                // minute apart are joined. Measurings is indexed by the positions of time.
                if (i > 0 && (time[i] - time[i - 1]).TotalMinutes > 1)
                {
                    Series[0].Points.AddXY(time[i - 1], measurings[i - 1]);
                    Series[0].Points.Last().IsEmpty = true;

                    Series[0].Points.AddXY(time[i], measurings[i]);
                    Series[0].Points.Last().IsEmpty = true;
                }
                     Series[0].Points.AddXY(time[i], measurings[i]);
            }

            // Adds one label per calendar day, starting at midnight of the first day and
            // continuing while before the last timestamp; each shows the two-digit day of month in
            // the second label row. Times from the 3rd at 14:00 to the 5th at 09:00 give 03, 04
            // and 05. An empty time array makes First throw after the chart has been cleared.
            for (DateTime t = time.First().Date; t < time.Last(); t = t.AddDays(1))
            {
                CustomLabel cl = new CustomLabel 
                {                   
                    FromPosition = t.ToOADate(),                   
                    ToPosition   = t.AddDays(1).ToOADate(),                   
                    Text         = t.ToString("dd"),                   
                    LabelMark    = LabelMarkStyle.LineSideMark,                   
                    RowIndex     = 1                    
                }; 
                ChartAreas[0].AxisX.CustomLabels.Add(cl);
            }
            Invalidate();
        }

        /// <summary>
        /// Изменение данных графика
        /// </summary> 
        public void SetData(DateTime[] time1, double[] measurings1, DateTime[] time2, double[] measurings2, DateTime[] time3, double[] measurings3, bool check3)
        {
            Reset();
            // Only the second pair of arrays is plotted, into Series[1], with the same one-minute
            // gap rule. No day labels are added, so the X axis has none after Reset.
            for (int i = 0; i < time2.Length; i++)
            {
                if (i > 0 && (time2[i] - time2[i - 1]).TotalMinutes > 1)
                {
                    Series[1].Points.AddXY(time2[i - 1], measurings2[i - 1]);
                    Series[1].Points.Last().IsEmpty = true;

                    Series[1].Points.AddXY(time2[i], measurings2[i]);
                    Series[1].Points.Last().IsEmpty = true;
                }
                Series[1].Points.AddXY(time2[i], measurings2[i]);
            }
            Invalidate();
        }

        /// <summary>
        /// Изменение данных графика
        /// </summary> 
        public void SetData(DateTime[] time, double[] measuringsQ, double[] measuringsD, double[] measuringsR, bool siQ, bool siD, bool siR)
        {
            Reset();
            for (int i = 0; i < time.Length; i++)
            {
                if (i > 0 && (time[i] - time[i - 1]).TotalMinutes > 1)
                {
                    // Each flag chooses whether its series receives points. Arrays of disabled
                    // series are never read, and those series stay empty after Reset.
                    if (siQ)
                    {
                        Series[0].Points.AddXY(time[i - 1], measuringsQ[i - 1]);
                        Series[0].Points.Last().IsEmpty = true;
                        Series[0].Points.AddXY(time[i], measuringsQ[i]);
                        Series[0].Points.Last().IsEmpty = true;
                    }
                    if (siD)
                    {
                        Series[1].Points.AddXY(time[i - 1], measuringsD[i - 1]);
                        Series[1].Points.Last().IsEmpty = true;
                        Series[1].Points.AddXY(time[i], measuringsD[i]);
                        Series[1].Points.Last().IsEmpty = true;
                    }
                    if (siR)
                    {
                        Series[2].Points.AddXY(time[i - 1], measuringsR[i - 1]);
                        Series[2].Points.Last().IsEmpty = true;
                        Series[2].Points.AddXY(time[i], measuringsR[i]);
                        Series[2].Points.Last().IsEmpty = true;
                    }
                }
                if (siQ) Series[0].Points.AddXY(time[i], measuringsQ[i]);
                if (siD) Series[1].Points.AddXY(time[i], measuringsD[i]);
                if (siR) Series[2].Points.AddXY(time[i], measuringsR[i]);
            }

            // Day labels come from the shared time array, as in the single-series overload.
            for (DateTime t = time.First().Date; t < time.Last(); t = t.AddDays(1))
            {
                CustomLabel cl = new CustomLabel
                {
                    FromPosition = t.ToOADate(),
                    ToPosition = t.AddDays(1).ToOADate(),
                    Text = t.ToString("dd"),
                    LabelMark = LabelMarkStyle.LineSideMark,
                    RowIndex = 1
                };
                ChartAreas[0].AxisX.CustomLabels.Add(cl);
            }
            Invalidate();
        }
    }
}
