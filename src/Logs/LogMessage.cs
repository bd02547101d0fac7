/*
 * Defines an ordinary log entry that stores its message and is shown in blue.
 */
using System.Drawing;

namespace Fiskal.Logs
{
	public class LogMessage : LogEntry
	{
		public LogMessage(string message)
		{
			Message = message;
		}

		public override Color Color
		{
			get { return Color.Blue; }
		}
	}
}
