/*
 * Defines a warning log entry that stores its message and is shown in yellow.
 */
using System.Drawing;

namespace Fiskal.Logs
{
	public class LogWarning : LogEntry
	{
		public LogWarning(string message)
		{
			Message = message;
		}

		public override Color Color
		{
			get { return Color.Yellow; }
		}
	}
}
