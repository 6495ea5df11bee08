using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ralmelio.bsynccore
{
    public static class BizBsyncCore
    {
        /// <summary>
        /// The times of day of a daily schedule: "HH:mm" entries separated by ";", "," or blanks
        /// (e.g. "08:00;12:30"). A malformed entry throws FormatException.
        /// </summary>
        public static List<TimeSpan> Daily(string horarios)
        {
            return horarios
                .Split(new[] { ';', ',', ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(obj => TimeSpan.ParseExact(obj.Trim(), new[] { @"h\:mm", @"hh\:mm" }, CultureInfo.InvariantCulture))
                .ToList();
        }
    }
}
