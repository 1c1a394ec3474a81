/*
 * Defines a logging contract whose Log overloads take a message, optionally a LoggerCategory and a
 * part string; two enums list categories with fixed numeric values.
 */
using System;

namespace Velrovik.Utility.Logging
{
    public interface ILogger
    {
        void Log(String message);
        void Log(String message, LoggerCategory category);
        void Log(String message, String part, LoggerCategory category);
    }
    public enum MessageCategory
    {
        Debug = 0,
        Simple = 1,
        Hint = 2,
        Warning = 3,
        Error = 4
    }

    public enum LoggerCategory
    {
        Debug = 0,
        Exception = 1,
        Info = 2,
        Warn = 3
    }
}
