using System;
using System.Collections.Generic;
using System.Text;

namespace Fiskal
{
	/// <summary>
	/// Pripada sloju početne inicijalizacije objekata i parsiranja inputa.
	/// Koristi se u parsiranju inputa i tek prilikom obavljanja konverzije iz ulaza u XML koji odoumesni može poslati servisu.
	/// Ako ova iznimka pukne, onda program odmah završava.
	/// </summary>
	class FiskException : Exception
	{
		#region Constructors
		public FiskException()
		{
		}
		public FiskException(String message)
			: base(message)
		{
		}
		public FiskException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
		public FiskException(String guid, String zki)
			: this("", guid, zki)
		{
		}
		public FiskException(String message, String guid, String zki)
			: this(message,guid,zki,null)
		{}

		/// <summary>
		/// Message and InnerException are set by the chained constructor before guid and zki are
		/// stored.
		/// </summary>
		public FiskException(String message, String guid, String zki, Exception innerException)
			: this(message,innerException)
		{
			this.guid = guid;
			this.zki = zki;
		}
		#endregion
		#region Members
		private String guid;
		private String zki;
		/// <summary>
		/// Starts empty, so Errors returns "" until AddError is called.
		/// </summary>
		private List<KeyValuePair<ErrorCodes, String>> errs = new List<KeyValuePair<ErrorCodes, string>>();
		#endregion

		/// <summary>
		/// Izlazni parameteri iz programa.
		/// </summary>
		public string OutputParameters
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				// The delimiter is always written and a null part is left empty. For example, null
				// guid and zki "a;b" give ";a\;b".
				if (guid != null)
				{
					sb.Append(replaceDelimiters(guid));
				}
				sb.Append(InputReformatter.FieldDelimiter);
				if (zki != null)
				{
					sb.Append(replaceDelimiters(zki));
				}
				return sb.ToString();
			}
		}
		/// <summary>
		/// Sadržaj datoteke pogreške.
		/// </summary>
		public string Errors
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (var kvp in errs)
				{
					// One line per error: numeric code, delimiter, message. The message is written
					// unescaped.
					sb.Append((int)kvp.Key);
					sb.Append(InputReformatter.FieldDelimiter);
					sb.Append(kvp.Value);
					sb.Append(Environment.NewLine);
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Dodaje pogrešku u sadržaj datoteke greške
		/// </summary>
		/// <param name="ec">Pogreška</param>
		/// <param name="msg">Poruka pogreške</param>
		internal void AddError(ErrorCodes ec, string msg)
		{
			errs.Add(new KeyValuePair<ErrorCodes, string>(ec, msg));
		}

		/// <summary>
		/// Metoda koja dopušta da značajni znakovi u izlaznoj datoteci, poput separatora i escape-a ne mogu biti kontrolni.
		/// </summary>
		/// <param name="s">String u kojem se triba zamijeniti separatori</param>
		/// <returns>Novi string</returns>
		private String replaceDelimiters(string s)
		{
			// Only the delimiter is escaped. Escape characters already in the text are left as
			// they are.
			return s.Replace(InputReformatter.FieldDelimiter.ToString(), InputReformatter.EscapeChar.ToString() + InputReformatter.FieldDelimiter);
		}

		/// <summary>
		/// Zaštitni kod o kojem server piše da se treba vratiti
		/// </summary>
		public string ZKI
		{
			get
			{
				return zki;
			}
			set
			{
				zki = value;
			}
		}
	}
}
