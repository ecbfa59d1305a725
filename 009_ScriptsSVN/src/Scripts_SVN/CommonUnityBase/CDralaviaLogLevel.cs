/*
 * Log severities as bit flags, so levels can be combined into masks. WARNING and ERROR are aliases
 * with the same values.
 */
using System;

[Flags]
public enum CDralaviaLogLevel
{
	Debug = 1,
	Warning = 2,
	Error = 4,
	ASSERT = 8,
	WARNING = Warning,
	ERROR = Error,
}
