/*
 * Logging contract: where the log file lives, and writing a message or exception with optional
 * key-value data.
 */
using System;
using System.Collections.Generic;

namespace GarviRo.CommonUtilities
{
    public interface ILogger
    {
        string GetLogFileName { get; }
        string GetLogFilePath();
        void Write(Exception exception, string message = null, IDictionary<string, string> keyValuePairs = null);
        void Write(string message, IDictionary<string, string> keyValuePairs = null);
    }
}
