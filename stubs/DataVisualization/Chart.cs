// Stand-in for System.Windows.Forms.DataVisualization (stubs/DataVisualization).
// Mono's own chart throws NotImplementedException as soon as a chart area is added, and no package
// serves another. This plain chart holds only what the two myChart classes and the chart windows
// call: series drawn as lines (with a dot at each point) in one plot rectangle with the custom labels of the X axis, axes with
// Minimum and Maximum (the data's range unless set), a zoomable scale view, and tooltips.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Line }
    public enum ChartValueType { DateTime }
    public enum DateTimeIntervalType { Auto }
    public enum LabelMarkStyle { LineSideMark }
    public enum ChartElementType { Nothing, PlottingArea, Gridlines, DataPoint }

    public class Chart : Control
    {
        private readonly ToolTip toolTip = new ToolTip();
        private string toolTipText = "";

        public Chart()
        {
            ChartAreas = new ChartAreaCollection(this);
            Series = new SeriesCollection { Chart = this };
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        public ChartAreaCollection ChartAreas { get; private set; }
        public SeriesCollection Series { get; private set; }

        public event EventHandler<ToolTipEventArgs> GetToolTipText;

        /// <summary>The plot rectangle, inside the margins left for the axis labels.</summary>
        internal Rectangle Plot
        {
            // Fixed margins, unlike the real chart's automatic layout: the plot starts 60 px from
            // the left and 15 px from the top, whatever the labels need.
            get { return new Rectangle(60, 15, Math.Max(1, ClientSize.Width - 80), Math.Max(1, ClientSize.Height - 60)); }
        }

        internal IEnumerable<double> Values(bool x)
        {
            return Series.SelectMany(s => s.Points).Select(p => x ? p.XValue : p.YValues[0]);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            EventHandler<ToolTipEventArgs> handler = GetToolTipText;
            if (handler == null || ChartAreas.Count == 0)
                return;
            // Hit testing here only tells the plot area from the rest of the control. It never
            // reports a data point or gridlines, as the real chart's hit test does.
            var args = new ToolTipEventArgs(e.X, e.Y, new HitTestResult(Plot.Contains(e.Location) ? ChartElementType.PlottingArea : ChartElementType.Nothing, ChartAreas[0]));
            handler(this, args);
            if (args.Text != toolTipText)
            {
                toolTipText = args.Text;
                toolTip.SetToolTip(this, toolTipText);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ChartAreas.Count == 0)
                return;
            Graphics g = e.Graphics;
            Rectangle plot = Plot;
            Axis ax = ChartAreas[0].AxisX, ay = ChartAreas[0].AxisY;
            g.DrawRectangle(Pens.Black, plot);
            // The Y axis always gets five evenly spaced gridlines with labels, whereas the real
            // chart chooses its own interval.
            for (int i = 0; i <= 4; i++)
            {
                double value = ay.ScaleView.ViewMinimum + (ay.ScaleView.ViewMaximum - ay.ScaleView.ViewMinimum) * i / 4;
                float y = (float)ay.ValueToPixelPosition(value);
                g.DrawLine(Pens.LightGray, plot.Left, y, plot.Right, y);
                g.DrawString(value.ToString("g4", CultureInfo.InvariantCulture), Font, Brushes.Black, 2, y - Font.Height / 2);
            }
            // Label rows and mark styles are ignored in this stub. Every custom label is drawn in
            // one row under the plot with a line, whereas the real chart places labels by RowIndex
            // and draws the chosen LabelMark.
            foreach (CustomLabel label in ax.CustomLabels)
            {
                float x1 = (float)ax.ValueToPixelPosition(label.FromPosition), x2 = (float)ax.ValueToPixelPosition(label.ToPosition);
                if (x2 < plot.Left || x1 > plot.Right)
                    continue;
                float from = Math.Max(x1, plot.Left), to = Math.Min(x2, plot.Right);
                g.DrawLine(Pens.Gray, from, plot.Bottom + 4, to, plot.Bottom + 4);
                SizeF size = g.MeasureString(label.Text, Font);
                g.DrawString(label.Text, Font, Brushes.Black, (from + to - size.Width) / 2, plot.Bottom + 6);
            }
            Color[] colors = { Color.Blue, Color.Red, Color.Green };
            g.SetClip(plot);
            // Every series is drawn as a line with a dot at each point, in the first chart area,
            // using a fixed cycle of three colours. ChartType and the series' ChartArea are
            // ignored, unlike the real chart, which draws each series by its type in its named
            // area.
            for (int s = 0; s < Series.Count; s++)
            {
                using (var pen = new Pen(colors[s % colors.Length], 1.5f))
                {
                    DataPoint previous = null;
                    foreach (DataPoint point in Series[s].Points)
                    {
                        if (!point.IsEmpty)
                            g.FillEllipse(pen.Brush, (float)ax.ValueToPixelPosition(point.XValue) - 1.5f, (float)ay.ValueToPixelPosition(point.YValues[0]) - 1.5f, 3, 3);
                        if (previous != null && !previous.IsEmpty && !point.IsEmpty)
                            g.DrawLine(pen, (float)ax.ValueToPixelPosition(previous.XValue), (float)ay.ValueToPixelPosition(previous.YValues[0]),
                                (float)ax.ValueToPixelPosition(point.XValue), (float)ay.ValueToPixelPosition(point.YValues[0]));
                        previous = point;
                    }
                }
            }
        }
    }

    public class ChartArea
    {
        public ChartArea(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public Axis AxisX { get; private set; }
        public Axis AxisY { get; private set; }

        internal void Attach(Chart chart)
        {
            AxisX = new Axis(chart, true);
            AxisY = new Axis(chart, false);
        }
    }

    public class ChartAreaCollection : Collection<ChartArea>
    {
        private readonly Chart chart;

        internal ChartAreaCollection(Chart chart)
        {
            this.chart = chart;
        }

        protected override void InsertItem(int index, ChartArea item)
        {
            item.Attach(chart);
            base.InsertItem(index, item);
        }
    }

    public class Axis
    {
        private readonly Chart chart;
        private readonly bool horizontal;
        private double minimum = double.NaN, maximum = double.NaN;

        internal Axis(Chart chart, bool horizontal)
        {
            this.chart = chart;
            this.horizontal = horizontal;
            ScaleView = new AxisScaleView(this);
            CustomLabels = new Collection<CustomLabel>();
        }

        public AxisScaleView ScaleView { get; private set; }
        public Collection<CustomLabel> CustomLabels { get; private set; }

        /// <summary>The set value, or else the smallest value of the data (0 without data).</summary>
        public double Minimum
        {
            get { return double.IsNaN(minimum) ? (chart.Values(horizontal).Any() ? chart.Values(horizontal).Min() : 0) : minimum; }
            set { minimum = value; }
        }

        /// <summary>The set value, or else the largest value of the data; never equal to Minimum.</summary>
        public double Maximum
        {
            get
            {
                if (!double.IsNaN(maximum))
                    return maximum;
                double max = chart.Values(horizontal).Any() ? chart.Values(horizontal).Max() : 1;
                return max > Minimum ? max : Minimum + 1;
            }
            set { maximum = value; }
        }

        public double ValueToPixelPosition(double value)
        {
            Rectangle plot = chart.Plot;
            double share = (value - ScaleView.ViewMinimum) / (ScaleView.ViewMaximum - ScaleView.ViewMinimum);
            return horizontal ? plot.Left + share * plot.Width : plot.Bottom - share * plot.Height;
        }

        public double PixelPositionToValue(double position)
        {
            Rectangle plot = chart.Plot;
            double share = horizontal ? (position - plot.Left) / plot.Width : (plot.Bottom - position) / plot.Height;
            return ScaleView.ViewMinimum + share * (ScaleView.ViewMaximum - ScaleView.ViewMinimum);
        }

        internal void Invalidate()
        {
            chart.Invalidate();
        }
    }

    /// <summary>The visible part of an axis; each Zoom is one level that ZoomReset takes back.</summary>
    public class AxisScaleView
    {
        private readonly Axis axis;
        private readonly Stack<double[]> levels = new Stack<double[]>();

        internal AxisScaleView(Axis axis)
        {
            this.axis = axis;
            Position = double.NaN;
            Size = double.NaN;
        }

        public double Position { get; set; }
        public double Size { get; set; }
        public bool IsZoomed { get { return !double.IsNaN(Size); } }
        public double ViewMinimum { get { return IsZoomed ? Position : axis.Minimum; } }
        public double ViewMaximum { get { return IsZoomed ? Position + Size : axis.Maximum; } }

        /// <summary>
        /// The interval type is ignored in this stub; the real Zoom reads viewSize in units of that
        /// type.
        /// </summary>
        public void Zoom(double viewStart, double viewSize, DateTimeIntervalType type)
        {
            levels.Push(new[] { Position, Size });
            Position = viewStart;
            Size = viewSize;
            axis.Invalidate();
        }

        public void ZoomReset()
        {
            double[] previous = levels.Count > 0 ? levels.Pop() : new[] { double.NaN, double.NaN };
            Position = previous[0];
            Size = previous[1];
            axis.Invalidate();
        }

        public void Scroll(double newPosition)
        {
            if (!IsZoomed)
                return;
            Position = newPosition;
            axis.Invalidate();
        }
    }

    public class CustomLabel
    {
        public double FromPosition { get; set; }
        public double ToPosition { get; set; }
        public string Text { get; set; }
        public LabelMarkStyle LabelMark { get; set; }
        public int RowIndex { get; set; }
    }

    public class Series
    {
        public Series()
        {
            Points = new DataPointCollection();
            Name = "";
        }

        public string Name { get; set; }
        public string ChartArea { get; set; }
        public SeriesChartType ChartType { get; set; }
        public ChartValueType XValueType { get; set; }
        public DataPointCollection Points { get; private set; }
    }

    /// <summary>A collection that repaints its chart whenever it changes, as the real control does.</summary>
    public class RepaintingCollection<T> : Collection<T>
    {
        internal Chart Chart;

        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Changed(item); }
        protected override void ClearItems() { base.ClearItems(); Changed(default(T)); }

        protected virtual void Changed(T item)
        {
            if (Chart != null)
                Chart.Invalidate();
        }
    }

    public class SeriesCollection : RepaintingCollection<Series>
    {
        protected override void Changed(Series item)
        {
            if (item != null)
                item.Points.Chart = Chart;
            base.Changed(item);
        }
    }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; }
        /// <summary>An empty point breaks the line on both of its sides.</summary>
        public bool IsEmpty { get; set; }
    }

    public class DataPointCollection : RepaintingCollection<DataPoint>
    {
        public void AddXY(object xValue, object yValue)
        {
            double x = xValue is DateTime ? ((DateTime)xValue).ToOADate() : Convert.ToDouble(xValue, CultureInfo.InvariantCulture);
            Add(new DataPoint { XValue = x, YValues = new[] { Convert.ToDouble(yValue, CultureInfo.InvariantCulture) } });
        }
    }

    public class HitTestResult
    {
        internal HitTestResult(ChartElementType type, ChartArea area)
        {
            ChartElementType = type;
            ChartArea = area;
        }

        public ChartElementType ChartElementType { get; private set; }
        public ChartArea ChartArea { get; private set; }
    }

    public class ToolTipEventArgs : EventArgs
    {
        internal ToolTipEventArgs(int x, int y, HitTestResult result)
        {
            X = x;
            Y = y;
            HitTestResult = result;
            Text = "";
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public HitTestResult HitTestResult { get; private set; }
        public string Text { get; set; }
    }
}
