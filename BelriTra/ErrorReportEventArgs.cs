using System;

namespace BelriTra
{
	/// <summary>
	/// A logged error: its log type and message (the stack trace is not kept).
	/// </summary>
	public class ErrorReportEventArgs : EventArgs
	{
		public ErrorReportEventArgs(string errorType, string message, string stackTrace)
		{
			ErrorType = errorType;
			Message = message;
		}

		public string ErrorType { get; private set; }

		public string Message { get; private set; }
	}
}
