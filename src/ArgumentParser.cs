/*
 * Turns command-line arguments into run settings. Each flag chooses which setting the next
 * argument fills, and that value replaces the default. The constructor does all the parsing with a
 * small state machine: state 0 waits for a flag, and states 1 to 9 each take one value and go back
 * to 0. After the loop, the final state decides IsValid, and the input file is required to exist
 * only when the run is valid. Unknown flags and bad values throw ArgumentException at once.
 */
using System;
using System.IO;

namespace Fiskal
{
	/// <summary>
	/// Upravlja ulaznim argumentima.
	/// </summary>
	internal class ArgumentParser
	{
		#region Constants
		public const String DefaultInput = "racun.txt";
		public const String DefaultOutput = "jir.txt";
		public const String DefaultConfig = "config.ini";
		public const String DefaultHistory = "history.log";
		public const String DefaultCertificate = "FISKAL 1";
		public const String DefaultCodepage = "CP1250";
		/// <summary>
		/// Timeouts are in milliseconds, so 10 * 1000 is ten seconds; with a minimum of zero, only
		/// negative values are rejected.
		/// </summary>
		public const int DefaultTimeout = 10 * 1000;
		public const int MinimumTimeout = 0 * 1000;
		#endregion

		#region Members
		private InputFileType ift;
		private String filename = DefaultInput;
		private String outfile = DefaultOutput;
		private String confile = DefaultConfig;
		private String histfile = DefaultHistory;
		private String certname = DefaultCertificate;
		private String codepage = DefaultCodepage;
		private int timeout = DefaultTimeout;
		/// <summary>
		/// These are set as soon as -c or -h is seen, even if no file name follows, so a trailing
		/// flag still enables the setting with its default file.
		/// </summary>
		private bool hasConf = false;
		private bool hasHist = false;
		private bool isValid = false;
		public static bool HaveLicense = false;
		/// <summary>
		/// The demo field below copies this static value when an instance is built, so changing it
		/// beforehand changes the default for later parsers.
		/// </summary>
		public static bool DefaultDemo = true;
		private bool demo = DefaultDemo;
		#endregion
		#region Constructor

		public ArgumentParser(String[] args)
		{
			// Null args keep every default and leave IsValid false, so no file-existence check
			// runs.
			if (args != null)
			{
				int state = 0;
				foreach (String argument in args)
				{
					// Arguments are trimmed before matching, so " -i " is treated as -i.
					String trimmed = argument.Trim();
					switch (state)
					{
						case 0:
							switch (trimmed)
							{
								case "-t":
									state = 1;
									break;
								case "-i":
									state = 2;
									break;
								case "-o":
									state = 3;
									break;
								case "-h":
									hasHist = true;
									state = 4;
									break;
								case "-c":
									hasConf = true;
									state = 5;
									break;
								case "-cert":
									state = 6;
									break;
								case "-enc":
									state = 7;
									break;
								case "-to":
									state = 8;
									break;
								case "-demo":
									state = 9;
									break;
								default:
									throw new ArgumentException(String.Format("Nepoznati argument '{0}'.", trimmed));
							}
							break;
						// Only 0, 1 and 2 are accepted after -t; without -t, ift keeps its default
						// value.
						case 1:
							switch (trimmed)
							{
								case "0":
									ift = InputFileType.PoslovniProstor;
									state = 0;
									break;
								case "1":
									ift = InputFileType.Racun;
									state = 0;
									break;
								case "2":
									ift = InputFileType.Echo;
									state = 0;
									break;
								default:
									throw new ArgumentException(String.Format("Nepoznati tip dokumenta '{0}'.", trimmed));
							}
							break;
						case 2:
							filename = trimmed;
							state = 0;
							break;
						case 3:
							outfile = trimmed;
							state = 0;
							break;
						case 4:
							histfile = trimmed;
							state = 0;
							break;
						case 5:
							confile = trimmed;
							state = 0;
							break;
						case 6:
							certname = trimmed;
							state = 0;
							break;
						case 7:
							// Upper-casing makes "cp1250" match the default spelling "CP1250".
							codepage = trimmed.ToUpper();
							state = 0;
							break;
						case 8:
							// Non-numeric text throws here; text like "-5" parses but is then
							// rejected by the minimum check.
							if (!Int32.TryParse(trimmed, out timeout))
							{
								throw new ArgumentException(String.Format("'{0}' nije isprvan zapis iznosa za timeout.", trimmed));
							}
							else
							{
								if (timeout < MinimumTimeout)
								{
									throw new ArgumentException(String.Format("{0} ms je prekratak timeout. Minimalan timeout je {1} ms.", timeout, MinimumTimeout));
								}
							}
							state = 0;
							break;
						case 9:
							short sht;
							// The value must parse as Int16 and be exactly 0 or 1, where 1 turns
							// demo on and 0 turns it off.
							if (!Int16.TryParse(trimmed, out sht))
							{
								throw new ArgumentException(string.Format("'{0}' nije ispravna oznaka za demo verziju.", trimmed));
							}
							if (sht != 0 && sht != 1)
							{
								throw new ArgumentException(string.Format("'{0}' nije ispravna oznaka za demo verziju.", trimmed));
							}
							demo = sht == 1;
							state = 0;
							break;
						default:
							// should never reach this default statement
							return;
					}
				}
				// Example: "-t 1 -i r.txt -h" moves through states 0→1→0→2→0→4 and ends in 4,
				// which counts as valid, so history uses the default log name.
				isValid = IsValidState(state);

				// check if is valid then check if it exists and if not exit with error.
				if (isValid)
				{
					if (!File.Exists(filename))
					{
						throw new ArgumentException(String.Format("Ne postoji datoteka '{0}'.", filename));
					}
				}
			}
		}
		#endregion
		#region Magic state inference

		/// <summary>
		/// States 0, 4 and 5 mean no value is pending, or a trailing -h or -c falls back to its
		/// default file. Any other pending flag, such as a trailing "-i", gives false without an
		/// exception.
		/// </summary>
		private static bool IsValidState(int state)
		{
			switch (state)
			{
				case 0:
				case 4:
				case 5:
					return true;
				default:
					return false;
			}
		}

		#endregion

		#region Properties
		/// <summary>
		/// Tip ulaznog dokumenta
		/// </summary>
		public InputFileType InputFileType
		{
			get
			{
				return this.ift;
			}
		}
		/// <summary>
		/// Naziv izlazne datoteke
		/// </summary>
		public String OutputFileName
		{
			get
			{
				return this.outfile;
			}
		}

		/// <summary>
		/// Naziv ulazne datoteke
		/// </summary>
		public String InputFileName
		{
			get
			{
				return this.filename;
			}
		}

		/// <summary>
		/// Je li ulaz ispravan?
		/// </summary>
		public bool IsValid
		{
			get
			{
				return this.isValid;
			}
		}

		/// <summary>
		/// Naziv certifikata
		/// </summary>
		public String CertificateName
		{
			get
			{
				return certname;
			}
		}

		/// <summary>
		/// Naziv kodne stranice koja se koristi u ulaznoj i izlaznoj datoteci
		/// </summary>
		public String CodePage
		{
			get
			{
				return codepage;
			}
		}
		/// <summary>
		/// Timeout u milisekundama
		/// </summary>
		public int Timeout
		{
			get
			{
				return timeout;
			}
		}

		public bool Demo
		{
			get
			{
				return demo;
			}
		}

		#endregion

		/// <summary>
		/// Naziv logfajla. Tako dugo dok se zna da takav postoji.
		/// </summary>
		public String HistoryLog
		{
			get
			{
				// Returns null unless -h appeared, which lets callers tell that history logging
				// was not requested.
				if (this.hasHist)
				{
					return this.histfile;
				}
				return null;
			}
		}
	}
}
