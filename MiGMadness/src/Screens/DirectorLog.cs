/*
 * Collects DirectorLogItem records in a list and formats them as CSV text. Write emits one header
 * line of 11 columns, then one line per item in insertion order, into a local StringBuilder. Clear
 * empties the list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Microsoft.Xna.Framework;
using System.IO.IsolatedStorage;
using MiGMadness.Common.Extensions;

namespace MiGMadness.Screens
{
    public class DirectorLogger
    {
        /// <summary>
        /// Items accumulate across Add calls until Clear; Write does not remove them.
        /// </summary>
        private List<DirectorLogItem> _directorLog;
        public DirectorLogger()
        {
            _directorLog = new List<DirectorLogItem>();
        }

        public void Clear()
        {
            _directorLog.Clear();
        }

        public void Add(DirectorLogItem item)
        {
            _directorLog.Add(item);
        }

        public void Write()
        {
            StringBuilder csv = new StringBuilder();

            // The column order here must match the field order in each row below, which differs
            // from the property order of DirectorLogItem.
            var header = string.Join(",",
                new[] { "SessionId"
                , "EventTime"
                , "Wave"
                , "NumberOfPlayers"
                , "DurationSeconds"
                , "TotalAircraftCount"
                , "FormationStartDelay"
                , "FormationSize"
                , "BonusTime"
                , "AverageAIRocketCount"
                , "AceAircraftPercent"});

            csv.AppendLine(header);

            foreach (DirectorLogItem item in _directorLog)
            {
                // Each row gets a fresh Guid, so SessionId differs on every line. Integers use
                // format d and floats use f under the invariant culture, which gives a dot
                // separator and two decimals, so 12.5 becomes 12.50.
                var newLine = string.Join(",",
                   new[] {
                        Guid.NewGuid().ToString().DoubleQuoteCsv(),
                        item.EventTime.DoubleQuoteCsv(),
                        item.Wave.ToString("d", CultureInfo.InvariantCulture),
                        item.NumberOfPlayers.ToString("d", CultureInfo.InvariantCulture),
                        item.DurationSeconds.ToString("f", CultureInfo.InvariantCulture),
                        item.TotalAircraftCount.ToString("d", CultureInfo.InvariantCulture),
                        item.FormationStartDelay.ToString("f", CultureInfo.InvariantCulture),
                        item.FormationSize.ToString("d", CultureInfo.InvariantCulture),
                        item.BonusTime.ToString("f", CultureInfo.InvariantCulture),
                        item.AverageAIRocketCount.ToString("f", CultureInfo.InvariantCulture),
                        item.AceAircraftPercent.ToString("f", CultureInfo.InvariantCulture)
                   });
                csv.AppendLine(newLine);
            }
        }
    }

    /// <summary>
    /// Plain data record for one logged event; EventTime is kept as a string and written through
    /// DoubleQuoteCsv.
    /// </summary>
    public class DirectorLogItem
    {
        public string EventTime { set; get; }
        public int Wave { set; get; }
        public int NumberOfPlayers { set; get; }
        public float DurationSeconds { set; get; }
        public int TotalAircraftCount { set; get; }
        public float AceAircraftPercent { set; get; }
        public float FormationStartDelay { set; get; }
        public int FormationSize { set; get; }
        public float BonusTime { set; get; }
        public float AverageAIRocketCount { set; get; }
    }
}
