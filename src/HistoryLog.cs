/*
 * Keeps a two-line run record in static state. SetFirstLine records when a query started and its
 * type, SetSecondLine records when it ended and its result, and OutputText joins the two. Each
 * setter overwrites its line, so only the latest call counts, and a line never set stays empty.
 */
using System;
namespace Fiskal
{
	/// <summary>
	/// Ovdje se definira način logiranja i svi događaji koji se logiraju. Logirani događaji su dvije linije na kojima piše stanje istih događaja. One se segmentiraju uvođenjem novih objašnjenja, metoda ili objašnjavajućih imena.
	/// </summary>
	internal static class HistoryLog
	{
		public static void SetFirstLine(QueryType qt, String parameter)
		{
			String Timestamp = GetTimestamp();
			String Type = "Other";
			// Query types not listed below keep the label "Other".
			switch(qt)
			{
				case QueryType.Echo:
					Type = "Echo";
					break;
				case QueryType.Receipt:
					Type = "Račun";
					break;
				case QueryType.Shop:
					Type = "Poslovni prostor";
					break;
					default:
					break;
			}
			// A null parameter gives "timestamp type"; otherwise the parameter is added after
			// another space.
			if (parameter == null)
			{
				firstline = String.Format("{0} {1}", Timestamp, Type);
			}
			else
			{
				firstline = String.Format("{0} {1} {2}", Timestamp, Type, parameter);
			}
		}
		public static void SetSecondLine(ResultType rt, String parameter)
		{
			String Timestamp = GetTimestamp();
			String Result = "Other";
			// Result types not listed below keep the label "Other".
			switch (rt)
			{
				case ResultType.CertificateError:
					Result = "Greška certifikata";
					break;
				case ResultType.InputError:
					Result = "Greška ulaza";
					break;
				case ResultType.ServerError:
					Result = "Greška servera";
					break;
				case ResultType.Success:
					Result = "Uspjeh";
					break;
				case ResultType.TransferError:
					Result = "Greška prijenosa";
					break;
				default:
					break;
			}
			if (parameter == null)
			{
				secondline = String.Format("{0} {1}", Timestamp, Result);
			}
			else
			{
				secondline = String.Format("{0} {1} {2}", Timestamp, Result, parameter);
			}
		}
		public static String OutputText
		{
			get
			{
				// {1} appears twice, so each of the two lines ends with a newline.
				return String.Format("{0}{1}{2}{1}", firstline, Environment.NewLine, secondline);
			}
		}

		private static String firstline = "";
		private static String secondline = "";

		static private String GetTimestamp()
		{
			DateTime dt = DateTime.Now;
			// Local time is converted to UTC and written with seven fractional-second digits and a
			// literal "UTC" suffix.
			return dt.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fffffff 'UTC'");
		}
	}
}
