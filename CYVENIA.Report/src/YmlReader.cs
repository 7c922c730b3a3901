/*
 * Reads daily YML log files from one device directory and turns each line into a DataItem.
 * YmlReader is built with a directory path; SetPath checks that the directory exists, requires at
 * least one date-named .YML file, and takes the field names from the last line of the last listed
 * file. ReadData then walks calendar days from start to end, opens each day's file if it exists,
 * and hands every line to the DataItem line constructor. That constructor cuts time, status and up
 * to three values out of the text by searching for quotes, braces, colons and commas. Lines that
 * throw while being cut are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CYVENIA.Report
{
    internal sealed class YmlReader
    {
        public string DataPath { get; private set; }
        /// <summary>
        /// Returns the text after the last " - " in the directory's own name, or the whole name if
        /// there is none; for example, "Hall - Sensor A" gives "Sensor A".
        /// </summary>
        public string DeviceName
        {
            get
            {
                var temp = System.IO.Path.GetFileName(DataPath);
                var index = temp.LastIndexOf(" - ");
                return index >= 0 ? temp.Substring(index + 3) : temp;
            }
        }

        public string MajorValueName { get;  private set; }
        public string Minor1ValueName { get; private set; }
        public string Minor2ValueName { get; private set; }

        #region Ctors
        public YmlReader(string datapath)
        {
            SetPath(datapath);
        }
        #endregion

        public void SetPath(string datapath)
        {
            if (Directory.Exists(datapath))
            {
                DataPath = datapath;

                // The pattern matches the same date-shaped names that the private ReadData builds
                // with yyyy-MM-dd.
                var filenames = Directory.GetFiles(datapath, "????-??-??.YML");
                if (filenames.Length > 0)
                {
                    // Only the last line of the last file in the returned array is used for the
                    // names; an empty file makes Last() throw.
                    var LastLine = File.ReadAllLines(filenames.Last()).Last();

                    // The major name is the text between the first '{' and the next ':'. For a
                    // line such as "{Temp: 21.5, Hum: 40, State: 'OK'}" it is "Temp".
                    var index = LastLine.IndexOf('{') + 1;
                    var len = LastLine.IndexOf(':', index) - index;
                    this.MajorValueName = LastLine.Substring(index, len);

                    // The search for the comma that ends the first field starts two past the
                    // name's start. Adding 2 afterwards skips the comma and the following space,
                    // so the example gives "Hum".
                    index = LastLine.IndexOf(',', index + 2);
                    if (index > 0)
                    {
                        index += 2;
                        len = LastLine.IndexOf(':', index) - index;
                        var valuename = LastLine.Substring(index, len);
                        // A field named "State" means the line has no further value, so scanning
                        // stops and that minor name is left unset.
                        if (valuename != "State")
                        {
                            this.Minor1ValueName = valuename;
                            index = LastLine.IndexOf(',', index + 2);
                            if (index > 0)
                            {
                                index += 2;
                                len = LastLine.IndexOf(':', index) - index;
                                valuename = LastLine.Substring(index, len);
                                if (valuename != "State")
                                {
                                    this.Minor2ValueName = valuename;
                                }
                            }
                        }
                    }
                }
                else
                    //  The directory exists but holds no YML data files
                    throw new InvalidOperationException("Data files not found");
            }
            else
                throw new ArgumentException("The path refers to an not existing Directory");
        }

        /// <summary>
        /// Every entry of each day touched by the range is returned, not just the entries between
        /// the two times. A start on day D at 15:00 and an end on day D+2 at 08:00 read three day
        /// files.
        /// </summary>
        public List<DataItem> ReadData(DateTime startDateTime, DateTime endDateTime)
        {
            var Items = new List<DataItem>();
            if (startDateTime > endDateTime)
            {   //  Swap
                var temp = startDateTime;
                startDateTime = endDateTime;
                endDateTime = temp;
            }
            // The loop starts at midnight of the start day. The end day is included because its
            // midnight is never later than endDateTime.
            for (var date = startDateTime.Date; date <= endDateTime; date = date.AddDays(1))
                ReadData(date, ref Items);
            return Items;
        }
        /// <summary>
        /// Appends to the caller's list; a day without a file adds nothing.
        /// </summary>
        private void ReadData(DateTime date, ref List<DataItem> Items)
        {
            var filename = Path.Combine(DataPath, string.Format("{0:yyyy-MM-dd}.YML", date));
            if (File.Exists(filename))
            {
                // Any exception from one line, such as a missing quote or an unparsable time,
                // drops only that line.
                foreach (var line in File.ReadAllLines(filename))
                    try
                    {   //  Read a line
                        Items.Add(new DataItem(date, line));
                    }
                    catch
                    {
                        //  ignore
                    }
            }
        }
    }

    /// <summary>
    /// One log entry holding a time, an optional status and up to three values typed as object. The
    /// line constructor stores each value as the raw substring, so the leading space after the
    /// colon is kept.
    /// </summary>
    public class DataItem
    {
        #region Ctors
        /// <summary>
        /// Represents a min10 log data element.
        /// </summary>
        /// <param name="time">The logging time.</param>
        /// <param name="major">The major value.</param>
        /// <param name="minor">The primary minor value.</param>
        /// <param name="status">The status (maybe empty).</param>
        public DataItem(DateTime time, object major, object minor, string status)
        {
            Time = time;
            Major = major;
            Minor1 = minor;
            Status = status;
        }
        public DataItem(DateTime time, double major, double minor, string status)
            : this(time, (object)major, (object)minor, status)
        {
        }

        public DataItem(DateTime date, string YamlLine)
        {
            // The line carries only a time of day, so it is added to the file's date to form the
            // full timestamp.
            Time = date + GetTime(YamlLine);
            Status = GetStatus(YamlLine);
            Major = GetMajorValue(YamlLine);
            Minor1 = GetMinor1Value(YamlLine);
            Minor2 = GetMinor2Value(YamlLine);
        }

        /// <summary>
        /// Filled only by the caption constructor; the other constructors leave it empty.
        /// </summary>
        public Dictionary<string, object> Values = new Dictionary<string, object>();
        /// <summary>
        /// Each caption takes the value at the same position. Captions beyond the end of _values
        /// get "", extra values are ignored, and a repeated caption keeps the later value.
        /// </summary>
        public DataItem(DateTime _date, string[] _captions, string[] _values, string status = "")
        {
            Time = _date;
            Status = status;
            int nvalues = _values.Length;
            for (int i = 0; i < _captions.Length; i++)
            {
                if (i < nvalues)
                    Values[_captions[i]] = _values[i];
                else
                    Values[_captions[i]] = "";
            }
        }
        #endregion

        #region Properties
        public DateTime Time { get; private set; }
        public object Major { get; private set; }
        public object Minor1 { get; private set; }
        public object Minor2 { get; private set; }
        public string Status { get; private set; }
        #endregion

        #region Private methods
        /// <summary>
        /// Parses the text inside the first pair of single quotes, so '00:10:00' gives ten minutes.
        /// Any other text makes TimeSpan.Parse throw.
        /// </summary>
        private static TimeSpan GetTime(string line)
        {
            var index = line.IndexOf('\'') + 1;
            var len = line.IndexOf('\'', index) - index;
            return TimeSpan.Parse(line.Substring(index, len));
        }
        private static string GetStatus(string line)
        {
            // A match at position 0 is treated as missing. The 8 skipped characters are exactly
            // "State: '", so the status is the text up to the next quote.
            var index = line.IndexOf("State: '");
            if (index > 0)
            {
                index += 8;
                var len = line.IndexOf('\'', index) - index;
                return line.Substring(index, len);
            }
            else
                return null;
        }
        /// <summary>
        /// The value runs from just after the first colon following '{' up to the next ',' or, for
        /// a single field, the '}'; the example line gives " 21.5". Without '{' or an end mark, the
        /// search or Substring throws.
        /// </summary>
        private static object GetMajorValue(string line)
        {
            var index = line.IndexOf(':', line.IndexOf('{')) + 1;
            var indexend = line.IndexOf(',', index);
            if (indexend < 0)
                indexend = line.IndexOf('}', index);
            var len = indexend - index;
            return line.Substring(index, len);
        }
        /// <summary>
        /// Starts after the second colon following '{'. If "State:" occurs before that point, the
        /// second field is the status and null is returned.
        /// </summary>
        private static object GetMinor1Value(string line)
        {
            var index = line.IndexOf(':', line.IndexOf(':', line.IndexOf('{')) + 1);
            if (index > 0)
            {
                index++;

                var posStatus = line.IndexOf("State:");
                // A "State:" found later in the line belongs to a field after this value, so the
                // value is still read.
                if (posStatus < 0 || posStatus > index)
                {
                    var indexend = line.IndexOf(',', index);
                    if (indexend < 0)
                        indexend = line.IndexOf('}', index);
                    var len = indexend - index;
                    return line.Substring(index, len);
                }
            }
            return null;
        }
        private static object GetMinor2Value(string line)
        {
            // Same rule as the first minor value but counted from the third colon after the brace;
            // a line without a second colon has no third one either.
            var index = line.IndexOf(':', line.IndexOf(':', line.IndexOf('{')) + 1);
            index = index < 0 ? -1 : line.IndexOf(':', index + 1);
            if (index > 0)
            {
                index++;
                var posStatus = line.IndexOf("State:");
                // As for the first minor value, a status field that comes before this position
                // means there is no second minor value.
                if (posStatus < 0 || posStatus > index)
                {
                    var indexend = line.IndexOf(',', index);
                    if (indexend < 0)
                        indexend = line.IndexOf('}', index);
                    var len = indexend - index;
                    return line.Substring(index, len);
                }
            }
            return null;
        }
        #endregion
    }

    /// <summary>
    /// Holds the same fields and the same line parsing as DataItem, but has no Values dictionary
    /// and no caption constructor.
    /// </summary>
    public class DataItem_old
    {
        #region Ctors
        /// <summary>
        /// Represents a min10 log data element.
        /// </summary>
        /// <param name="time">The logging time.</param>
        /// <param name="major">The major value.</param>
        /// <param name="minor">The primary minor value.</param>
        /// <param name="status">The status (maybe empty).</param>
        public DataItem_old(DateTime time, object major, object minor, string status)
        {
            Time = time;
            Major = major;
            Minor1 = minor;
            Status = status;
        }
        public DataItem_old(DateTime time, double major, double minor, string status)
            : this(time, (object)major, (object)minor, status)
        {
        }

        public DataItem_old(DateTime date, string YamlLine)
        {
            Time = date + GetTime(YamlLine);
            Status = GetStatus(YamlLine);
            Major = GetMajorValue(YamlLine);
            Minor1 = GetMinor1Value(YamlLine);
            Minor2 = GetMinor2Value(YamlLine);
        }
        #endregion

        #region Properties
        public DateTime Time { get; private set; }
        public object Major { get; private set; }
        public object Minor1 { get; private set; }
        public object Minor2 { get; private set; }
        public string Status { get; private set; }
        #endregion

        #region Private methods
        private static TimeSpan GetTime(string line)
        {
            var index = line.IndexOf('\'') + 1;
            var len = line.IndexOf('\'', index) - index;
            return TimeSpan.Parse(line.Substring(index, len));
        }
        private static string GetStatus(string line)
        {
            var index = line.IndexOf("State: '");
            if (index > 0)
            {
                index += 8;
                var len = line.IndexOf('\'', index) - index;
                return line.Substring(index, len);
            }
            else
                return null;
        }
        private static object GetMajorValue(string line)
        {
            var index = line.IndexOf(':', line.IndexOf('{')) + 1;
            var indexend = line.IndexOf(',', index);
            if (indexend < 0)
                indexend = line.IndexOf('}', index);
            var len = indexend - index;
            return line.Substring(index, len);
        }
        private static object GetMinor1Value(string line)
        {
            var index = line.IndexOf(':', line.IndexOf(':', line.IndexOf('{')) + 1);
            if (index > 0)
            {
                index++;

                var posStatus = line.IndexOf("State:");
                if (posStatus < 0 || posStatus > index)
                {
                    var indexend = line.IndexOf(',', index);
                    if (indexend < 0)
                        indexend = line.IndexOf('}', index);
                    var len = indexend - index;
                    return line.Substring(index, len);
                }
            }
            return null;
        }
        private static object GetMinor2Value(string line)
        {
            // Finds the third colon after '{' with nested searches, each starting one past the
            // previous match.
            var index = line.IndexOf(':', line.IndexOf(':', line.IndexOf(':', line.IndexOf('{')) + 1) + 1);
            if (index > 0)
            {
                index++;
                var posStatus = line.IndexOf("State:");
                if (posStatus < 0 || posStatus > index)
                {
                    var indexend = line.IndexOf(',', index);
                    if (indexend < 0)
                        indexend = line.IndexOf('}', index);
                    var len = indexend - index;
                    return line.Substring(index, len);
                }
            }
            return null;
        }
        #endregion
    }
}
