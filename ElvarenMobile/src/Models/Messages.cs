/*
 * Small carriers for user messages, snack bar content and scan results. A Message pairs its text
 * with a severity, and SnackBarContent wraps one with an optional async action and detail lines.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Elvaren.Mobile.Models
{
    public class Message
    {
        /// <summary>
        /// The severity reuses LogLevel from Microsoft.Extensions.Logging.
        /// </summary>
        public Message(string text, LogLevel type)
        {
            Text = text;
            Type = type;
        }

        public string Text { get; set; }
        public LogLevel Type { get; set; }
    }

    /// <summary>
    /// What a snack bar shows: the message, an optional action and detail lines.
    /// </summary>
    public class SnackBarContent
    {
        public Message Message { get; set; }
        public Func<Task> Action { get; set; }
        public IEnumerable<string> Details { get; set; }
    }

    /// <summary>
    /// The code read by a scan, as carried by ScannerEvent.
    /// </summary>
    public class ScanDetails
    {
        public ScanDetails(string code)
        {
            Code = code;
        }

        public string Code { get; set; }
    }

    public class ScannerResult
    {
        public ScannerResult(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }
}
