/*
 * Reads per-day files named yyyy-MM-dd.YML from one directory and turns their lines into parallel
 * arrays of timestamps and values. The public ReadData overloads put the date range in order and
 * walk it one day at a time. For each day, a private reader appends to arrays passed by reference.
 * A line's time is the text in its first pair of single quotes, added to the file's date. Values
 * are read after a "name:" key.
 */
using System;
using System.IO;
using System.Globalization;


namespace CYVENIA.Chart
{
    internal sealed class YmlParser
    {
        private string path;
        /// <summary>
        /// Lines that do not contain this text are skipped. With null, every line is read, and the
        /// single-value reader takes the first value after the opening brace.
        /// </summary>
        private string name = "Visibility";

        public YmlParser(string datapath)
        {
            this.SetPath(datapath);
        }

        public YmlParser(string datapath, string valueName)
            : this(datapath)
        {
            this.name = valueName;
        }

        /// <summary>
        /// Throws ArgumentException for a missing directory. In that case the stored path is left
        /// as it was.
        /// </summary>
        public void SetPath(string datapath)
        {
            if (Directory.Exists(datapath))
            {
                this.path = datapath;
            }
            else
            {
                throw new ArgumentException("The path refers to an not existing Directory");
            }
        }

        /// <summary>
        /// The outputs start empty, so a range with no matching files gives zero-length arrays. A
        /// reversed range is swapped rather than rejected.
        /// </summary>
        public void ReadData(DateTime dateStart, DateTime dateStop, out DateTime[] time, out double[] measurings)
        {
            time = new DateTime[] { };
            measurings = new double[] { };
            if (dateStart > dateStop)
            {
                var temp = dateStart;
                dateStart = dateStop;
                dateStop = temp;
            }

            // The loop starts at midnight of the first day but compares against the full stop
            // time. Starting at 10:00 on one day and stopping at 08:00 two days later reads three
            // files, because the third midnight is not after the stop.
            for (var i = dateStart.Date; i <= dateStop; i = i.AddDays(1))
            {
                this.ReadData(i, ref time, ref measurings);
            }
        }

        /// <summary>
        /// The arrays are first grown by the file's full line count, and writing starts at the old
        /// length. The index moves on only after both the time and the value are stored. Skipped or
        /// failed lines therefore leave slack, which is trimmed at the end.
        /// </summary>
        private void ReadData(DateTime date, ref DateTime[] time, ref double[] value)
        {
            var file = Path.Combine(this.path, string.Format("{0:yyyy-MM-dd}.YML", date));
            if (File.Exists(file))
            {
                var allLines = File.ReadAllLines(file);
                var i = time.Length;
                Array.Resize<DateTime>(ref time, i + allLines.Length);
                Array.Resize<double>(ref value, i + allLines.Length);

                foreach (var line in allLines)
                {
                    try
                    {
                        if (this.name != null && line.IndexOf(this.name) < 0)
                        {
                            continue;
                        }

                        // A parse error here is swallowed by the empty catch, which drops the
                        // line. A time already written for it is overwritten by the next accepted
                        // line.
                        time[i] = date + GetTime(line);
                        value[i] = GetValue(line, this.name);
                        i++;
                    }
                    catch
                    {
                    }
                }
                // Trimming is needed whenever any line was filtered out or failed. Otherwise the
                // arrays would end in default entries.
                if (i < time.Length)
                {
                    Array.Resize<DateTime>(ref time, i);
                    Array.Resize<double>(ref value, i);
                }
            }
        }

        /// <summary>
        /// Works like the single-value overload but fills three aligned series from the RadiationQ,
        /// RadiationD and RadiationR keys. The name filter still applies to each line.
        /// </summary>
        public void ReadData(DateTime dateStart, DateTime dateStop, out DateTime[] time, out double[] measuringsQ, out double[] measuringsD, out double[] measuringsR)
        {
            time = new DateTime[] { };
            measuringsQ = new double[] { };
            measuringsD = new double[] { };
            measuringsR = new double[] { };
            if (dateStart > dateStop)
            {
                var temp = dateStart;
                dateStart = dateStop;
                dateStop = temp;
            }

            for (var i = dateStart.Date; i <= dateStop; i = i.AddDays(1))
            {
                this.ReadData(i, ref time, ref measuringsQ, ref measuringsD, ref measuringsR);
            }
        }

        private void ReadData(DateTime date, ref DateTime[] time, ref double[] value1, ref double[] value2, ref double[] value3)
        {
            var file = Path.Combine(this.path, string.Format("{0:yyyy-MM-dd}.YML", date));
            if (File.Exists(file))
            {
                var allLines = File.ReadAllLines(file);
                var i = time.Length;
                Array.Resize<DateTime>(ref time, i + allLines.Length);
                Array.Resize<double>(ref value1, i + allLines.Length);
                Array.Resize<double>(ref value2, i + allLines.Length);
                Array.Resize<double>(ref value3, i + allLines.Length);

                foreach (var line in allLines)
                {
                    try
                    {
                        if (this.name != null && line.IndexOf(this.name) < 0)
                        {
                            continue;
                        }

                        time[i] = date + GetTime(line);
                        // Each value is rounded to three decimals. RadiationQ may end at a comma
                        // or a brace, RadiationD must be followed by a comma, and RadiationR must
                        // end at the closing brace.
                        value1[i] = Math.Round(GetValue(line, "RadiationQ"), 3);
                        value2[i] = Math.Round(GetValueNext(line, "RadiationD"), 3);
                        value3[i] = Math.Round(GetValueLast(line, "RadiationR"), 3);
                        i++;
                    }
                    catch
                    {
                    }
                }
                if (i < time.Length)
                {
                    Array.Resize<DateTime>(ref time, i);
                    Array.Resize<double>(ref value1, i);
                    Array.Resize<double>(ref value2, i);
                    Array.Resize<double>(ref value3, i);
                }
            }
        }

        /// <summary>
        /// For a line holding '12:30:00', this parses 12:30:00 as a TimeSpan. If there are no
        /// quotes, Substring gets a negative length and throws, and the caller drops the line.
        /// </summary>
        static private TimeSpan GetTime(string line)
        {
            var start = line.IndexOf('\'') + 1;
            var length = line.IndexOf('\'', start) - start;
            return TimeSpan.Parse(line.Substring(start, length));
        }

        /// <summary>
        /// With "RadiationQ" and the text "{RadiationQ:1.5,RadiationD:2}", the value starts right
        /// after "RadiationQ:" and gives 1.5.
        /// </summary>
        static private double GetValue(string line, string name)
        {
            int start;
            if (name != null)
            {
                var str = string.Format("{0}:", name);
                start = line.IndexOf(str) + str.Length;
            }
            else
            {
                start = line.IndexOf(":", line.IndexOf('{')) + 1;
            }

            // The value ends at the next comma, or at the closing brace for the last value.
            var length = line.IndexOfAny(new[] { ',', '}' }, start) - start;
            // The invariant culture makes '.' the decimal separator whatever the machine's locale.
            return double.Parse(line.Substring(start, length), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Unlike GetValue, this stops only at a comma. With a null name, it starts after the first
        /// colon that follows the first comma.
        /// </summary>
        static private double GetValueNext(string line, string name)
        {
            int start;
            if (name != null)
            {
                var str = string.Format("{0}:", name);
                start = line.IndexOf(str) + str.Length;
            }
            else
            {
                start = line.IndexOf(":", line.IndexOf(',')) + 1;
            }
            var length = line.IndexOf(',', start) - start;
            return double.Parse(line.Substring(start, length), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value runs up to the closing brace, so this suits only the last key on a line.
        /// </summary>
        static private double GetValueLast(string line, string name)
        {
            int start;
            if (name != null)
            {
                var str = string.Format("{0}:", name);
                start = line.IndexOf(str) + str.Length;
            }
            else
            {
                start = line.IndexOf(":", line.IndexOf(',')) + 1;
            }
            var length = line.IndexOf('}', start) - start;
            return double.Parse(line.Substring(start, length), CultureInfo.InvariantCulture);
        }
    }
}
