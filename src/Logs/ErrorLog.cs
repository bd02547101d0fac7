/*
 * Specializes the generic log for error entries, passing the log file path to its base.
 */
namespace Fiskal.Logs
{
	public class ErrorLog : Log<LogError>
	{
		public ErrorLog(string logFile) : base(logFile) { }
	}
}
