/*
 * Base types for in-memory logs. Log<T> holds a list of entries, and each LogEntry records its
 * creation time and a message. LogError adds an integer error code, shows as red and prefixes the
 * code when printed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Fiskal.Logs
{
    /// <summary>
    /// A list of log entries for the named log file.
    /// </summary>
    public abstract class Log<T> where T : LogEntry
    {
        List<T> entries = new List<T>();

        public Log(string logFile)
        {
        }

        public List<T> Entries
        {
            get { return entries; }
        }
    }

    public abstract class LogEntry
    {
        /// <summary>
        /// The timestamp is captured when the entry object is created, not when it is added to a
        /// log.
        /// </summary>
        DateTime dt = DateTime.Now;
        string message = "";        

        public LogEntry()
        {
        }
        
        public string Message
        {
            get { return message; }
            protected set
            {
                // A null value is ignored, so Message keeps its previous text (initially empty)
                // and ToString never prints null.
                if (value != null)
                    message = value;
            }
        }

        public DateTime TimeStamp
        {
            get { return dt; }
            protected set { dt = value; }
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", dt.ToString(), Message);
        }

		public abstract Color Color { get; }
    }
   
    public class LogError : LogEntry
    {        
        int errcode;

        public LogError(int errorCode, string message)
        {
            this.errcode = errorCode;
            this.Message = message;
        }

        public int ErrorCode
        {
            get { return errcode; }
        }

		public override Color Color
		{
			get { return Color.Red; }
		}

		public override string ToString()
		{
			// For example, code 3 with message 'x' prints as '(Error 3) <timestamp>: x'.
			return string.Format("(Error {0}) {1}", errcode, base.ToString());
		}
    }
}
