using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Fiskal
{
	class RacunStructure : OutputStructure,IFileStructure
	{
		/// <summary>
		/// Zero-based indices into Lines; LastLine is the largest of them, 4, so the input needs at
		/// least five lines.
		/// </summary>
		private const int GeneralInfoLine = 0;
		private const int PDVLine = 1;
		private const int PNPLine = 2;
		private const int OtherTaxesLine = 3;
		private const int OtherLine = 4;

		#region "internal classes"

		/// <summary>
		/// Base for tax rows of three values in the order rate, base, amount, each read with
		/// GetFiskValue and passed through ParseFiskAmount.
		/// </summary>
		private abstract class Porez : IPart
		{
			#region IPart Members

			public string Stopa { get; set; }
			public string Osnovica { get; set; }
			public string Iznos { get; set; }

			public virtual string[] Params
			{
				set
				{
					string param = "";
					// param is updated before each read so that either catch block can name the
					// field that failed.
					try
					{
						param = "Stopa";
						Stopa = value[0].GetFiskValue().ParseFiskAmount();
						param = "Osnovica";
						Osnovica = value[1].GetFiskValue().ParseFiskAmount();
						param = "Iznos";
						Iznos = value[2].GetFiskValue().ParseFiskAmount();
					}
					catch (FiskException ex)
					{
						ex.AddError(ErrorCodes.InvalidFieldValue, string.Format("Neispravna vrijednost na polju '{0}'.", param));
						HistoryLog.SetFirstLine(QueryType.Receipt, null);
						HistoryLog.SetSecondLine(ResultType.InputError, ex.Message);
						throw;
					}
					catch (NullReferenceException ex)
					{
						FiskException exc = new FiskException(ex.Message);
						exc.AddError(ErrorCodes.InvalidData, string.Format("Parametar '{0}' ne smije biti prazan.", param));
						HistoryLog.SetFirstLine(QueryType.Receipt, null);
						HistoryLog.SetSecondLine(ResultType.InputError, exc.Message);
						throw exc;
					}
				}
			}

			public virtual PorezType GetTax()
			{
				PorezType result = new PorezType();
				result.Iznos = this.Iznos;
				result.Osnovica = this.Osnovica;
				result.Stopa = this.Stopa;

				return result;
			}

			#endregion
		}

		private class PDV : Porez, IPart
		{
			/// <summary>
			/// Read by GetInfo to cut the flat value list into groups of this size.
			/// </summary>
			public static int PropertyCount
			{
				get { return 3; }
			}
		}

		private class PnP : Porez, IPart
		{
			public static int PropertyCount
			{
				get { return 3; }
			}
		}

		/// <summary>
		/// A tax row with a name in front, so it takes four values: Naziv, then the three Porez
		/// values.
		/// </summary>
		private class Ostalo : Porez, IPart
		{
			public static int PropertyCount
			{
				get { return 4; }
			}

			public string Naziv { get; set; }

			public override string[] Params
			{
				set
				{
					try
					{
						this.Naziv = value[0].GetFiskValue();
					}
					catch (FiskException ex)
					{
						ex.AddError(ErrorCodes.InvalidFieldValue, string.Format("Neispravna vrijednost na polju 'Naziv'."));
						HistoryLog.SetFirstLine(QueryType.Receipt, null);
						HistoryLog.SetSecondLine(ResultType.InputError, ex.Message);
						throw;
					}
					catch (NullReferenceException ex)
					{
						FiskException exc = new FiskException(ex.Message);
						exc.AddError(ErrorCodes.InvalidData, string.Format("Parametar 'Naziv' ne smije biti prazan."));
						HistoryLog.SetFirstLine(QueryType.Receipt, null);
						HistoryLog.SetSecondLine(ResultType.InputError, exc.Message);
						throw exc;
					}
					// Drops Naziv and hands the rest to the base setter; ["X","25","100","25"]
					// gives Naziv "X" and base values ["25","100","25"].
					string[] args = new string[value.Length - 1];
					Array.Copy(value, 1, args, 0, args.Length);

					base.Params = args;
				}
			}

			public PorezOstaloType GetOtherTaxes()
			{
				PorezOstaloType result = new PorezOstaloType();
				result.Iznos = this.Iznos;
				result.Naziv = this.Naziv;
				result.Osnovica = this.Osnovica;
				result.Stopa = this.Stopa;
				return result;
			}
		}

		/// <summary>
		/// A fee row of two values, name and amount; it is not a tax, so GetRacun reads it through
		/// GetNaknada.
		/// </summary>
		private class Naknada : IPart
		{
			public static int PropertyCount
			{
				get { return 2; }
			}

			public string Naziv { get; set; }
			public string Iznos { get; set; }

			public string[] Params
			{
				set
				{
					string param = "";
					try
					{
						param = "Naziv";
						this.Naziv = value[0].GetFiskValue();
						param = "Iznos";
						this.Iznos = value[1].GetFiskValue().ParseFiskAmount();
					}
					catch (FiskException ex)
					{
						ex.AddError(ErrorCodes.InvalidFieldValue, string.Format("Neispravna vrijednost na polju '{0}'.", param));
						HistoryLog.SetFirstLine(QueryType.Receipt, null);
						HistoryLog.SetSecondLine(ResultType.InputError, ex.Message);
						throw;
					}
					catch (NullReferenceException ex)
					{
						FiskException exc = new FiskException(ex.Message);
						exc.AddError(ErrorCodes.InvalidData, string.Format("Parametar '{0}' ne smije biti prazan.", param));
						HistoryLog.SetFirstLine(QueryType.Receipt, null);
						HistoryLog.SetSecondLine(ResultType.InputError, exc.Message);
						throw exc;
					}
				}
			}

			public PorezType GetTax()
			{
				// Satisfies IPart only; fee rows never reach GetPorez, so nothing reads this.
				return null;
			}

			public NaknadaType GetNaknada()
			{
				NaknadaType result = new NaknadaType();
				result.IznosN = this.Iznos;
				result.NazivN = this.Naziv;
				return result;
			}
		}

		#endregion

		#region nodes

		/// <summary>
		/// Filled by the constructor from Lines; they stay null when the constructor gets null
		/// input.
		/// </summary>
		private General g;
		private PDV[] pdv;
		private PnP[] pnp;
		private Ostalo[] ostalo;
		private Naknada[] naknada;

		#endregion "nodes"

		/// <summary>
		/// Set by GetRacun and read by GetResponse, which attaches it to exceptions and log
		/// entries.
		/// </summary>
		private string zki;
	
		public RacunStructure(string serializedstructure,string cn)
			: base(serializedstructure,cn)
		{
			if (serializedstructure != null)
			{
				// At least LastLine + 1 lines are required; extra lines are ignored. With four
				// lines the error reads "učitano 4, mora biti 5".
				if (this.Lines.Length > this.LastLine)
				{
					string generaliinfoline = this.Lines[GeneralInfoLine].Trim();
					string porezline = this.Lines[PDVLine].Trim();
					string pnpline = this.Lines[PNPLine].Trim();
					string ostaliporezline = this.Lines[OtherTaxesLine].Trim();
					string naknadeline = this.Lines[OtherLine].Trim();

					// General is parsed first; its constructor sets the first HistoryLog line with
					// the receipt number.
					GetGeneralInfo(generaliinfoline);
					this.pdv = GetInfo<PDV>(porezline, PDV.PropertyCount);
					this.pnp = GetInfo<PnP>(pnpline, PnP.PropertyCount);
					this.ostalo = GetInfo<Ostalo>(ostaliporezline, Ostalo.PropertyCount);
					this.naknada = GetInfo<Naknada>(naknadeline, Naknada.PropertyCount);
				}
				else
				{
					FiskException exc = new FiskException(string.Format("Neispravan broj linija u ulaznoj datoteci (učitano {0}, mora biti {1}).",
						this.Lines.Length, this.LastLine + 1));

					exc.AddError(ErrorCodes.IncorrectLineCount, string.Format("Neispravan broj linija u ulaznoj datoteci (učitano {0}, mora biti {1}).",
						this.Lines.Length, this.LastLine + 1));

					HistoryLog.SetFirstLine(QueryType.Receipt, null);
					HistoryLog.SetSecondLine(ResultType.InputError, exc.Message);

					throw exc;
				}
			}
		}

		private void GetGeneralInfo(string generaline)
		{
			g = new General(generaline);
		}

		/// <summary>
		/// Splits line with GetUnits and builds one T per group of pc values. An empty line yields
		/// an empty array, so GetRacun sends empty lists for it.
		/// </summary>
		private T[] GetInfo<T>(string line,int pc) where T : IPart,new()
		{
			if (string.IsNullOrEmpty(line))
			{
				return new T[0];
			}

			string[] res = line.GetUnits();
			int linelength = res.Length;
			Type type = typeof(T);
			T[] retval = null;

			//provjera broja parametra
			if (linelength % pc != 0)
			{
				InvalidDataException exc = new InvalidDataException(string.Format("Broj vrijednosti za {0} mora biti višekratnik broja {1}.", type.Name, pc));
				HistoryLog.SetFirstLine(QueryType.Receipt, null);
				HistoryLog.SetSecondLine(ResultType.InputError, exc.Message);
				throw exc;
			}

			// A non-empty line that GetUnits splits into zero units passes the modulo check and
			// returns null, so GetPorez returns null and GetRacun adds no list.
			if (linelength > 0)
			{
				int count = linelength / pc;

				retval = new T[count];

				for (int i = 0; i < linelength; i += pc)
				{
					string[] args = new string[pc];
					Array.Copy(res, i, args, 0, pc);

					T obj = new T();
					try
					{
						obj.Params = args;
					}
					catch (FiskException ex)
					{
						// The row number in the message is zero-based, i / pc, so the second group
						// is reported as row 1.
						ex.AddError(ErrorCodes.InvalidRowValues, string.Format("Neispravne vrijednosti za {0}({1}).", type.Name, (i / pc)));
						throw;
					}

					retval[i / pc] = obj;
				}
			}
			
			return retval;
		}

		private int LastLine
		{
			get
			{
				return Math.Max(GeneralInfoLine,Math.Max(PDVLine,Math.Max(PNPLine,Math.Max(OtherTaxesLine,OtherLine))));
			}
		}

		/// <summary>
		/// GetRacun runs as the argument of PosaljiRacun, so zki is already set when sending fails.
		/// </summary>
		protected override XmlNode GetResponse(string cn)
		{
			var signer = new XMLSigner();
			XmlDocument xmlDoc = null;
			try
			{
				xmlDoc = signer.PosaljiRacun(GetRacun(),cn);
			}
			catch (FiskException ex)
			{
				// If the signer kept an error reply, that document is verified and parsed like a
				// normal reply; only with no reply at all is the exception rethrown with the ZKI
				// attached.
				xmlDoc = signer.OdgovorGreska;
				if (xmlDoc == null)
				{
					ex.ZKI = this.zki;
					HistoryLog.SetSecondLine(ResultType.TransferError, string.Format("{0} {1} {2}", XMLSigner.Timeout, this.zki, ex.Message));
					throw;
				}
			}

			if (xmlDoc != null)
			{
				// The reply signature is checked before any node is read; a failure is logged as
				// CertificateError.
				if (!VerifyXmlDoc(xmlDoc))
				{
					FiskException exc = new FiskException("Potpis odgovora nije valjan.", "", this.zki);
					exc.AddError(ErrorCodes.InvalidSignature, "Potpis odgovora nije valjan.");
					HistoryLog.SetSecondLine(ResultType.CertificateError, this.zki);

					throw exc;
				}

				// The reply is taken from soap:Body after RemoveSoapEnvelope, then its
				// tns:RacunOdgovor child is returned.
				XmlNode nodeBody = GetNodeByName("soap:Body", RemoveSoapEnvelope(xmlDoc));
				XmlNode res = GetNodeByName("tns:RacunOdgovor", nodeBody.ChildNodes);

				return res;
			}

			// Reached when PosaljiRacun returns null without throwing.
			FiskException ex2 = new FiskException("Server nije odgovorio.", "", this.zki);
			ex2.AddError(ErrorCodes.NoResponse, "Server nije odgovorio.");
			HistoryLog.SetSecondLine(ResultType.TransferError, string.Format("{0} {1} {2}", XMLSigner.Timeout, this.zki, ex2.Message));
			throw ex2;
		}

		/// <summary>
		/// Copies General fields one to one onto RacunType. Pdv and Pnp go through GetPorez, while
		/// the other-tax and fee lists are created only for non-null arrays.
		/// </summary>
		private RacunZahtjev GetRacun()
		{
			var racun = new RacunType();
			racun.BrRac = new BrojRacunaType();
			racun.BrRac.BrOznRac = this.g.BrOznRac;
			racun.BrRac.OznNapUr = this.g.OznakaNaplatnogUredjaja;
			racun.BrRac.OznPosPr = this.g.OznakaPoslovnogProstora;
			racun.DatVrijeme = this.g.Datum.GetFiskDateTime();
			racun.IznosMarza = this.g.IznosMarze;
			racun.IznosNePodlOpor = this.g.IznosNepodlozanOporezivanju;
			racun.IznosOslobPdv = this.g.IznosOslobodjenPDVa;
			racun.IznosUkupno = this.g.IznosUkupno;
			racun.NacinPlac = this.g.NacinPlacanja;
			racun.NakDost = this.g.NaknadnaDostava;
			racun.Oib = this.g.OIB;
			racun.OibOper = this.g.OIBOperatera;
			racun.OznSlijed = this.g.OznakaSlijednosti;
			racun.ParagonBrRac = this.g.ParagonBrojRacuna;
			racun.SpecNamj = this.g.SpecijalnaNamjena;
			racun.USustPdv = this.g.USustavuPDVa;
			racun.Pdv = GetPorez(this.pdv);
			racun.Pnp = GetPorez(this.pnp);

			if (ostalo != null)
			{
				racun.OstaliPor = new List<PorezOstaloType>();
				foreach (Ostalo item in ostalo)
				{
					racun.OstaliPor.Add(item.GetOtherTaxes());
				}
			}

			if (naknada != null)
			{
				racun.Naknade = new List<NaknadaType>();
				foreach (Naknada item in naknada)
				{
					racun.Naknade.Add(item.GetNaknada());
				}
			}

			// The header uses local time as dd.MM.yyyyTHH:mm:ss and a fresh GUID, so each call
			// gets a new message id.
			DateTime d = DateTime.Now;
			ZaglavljeType header = new ZaglavljeType
			{
				DatumVrijeme = string.Format("{0:dd.MM.yyyy}T{1}",d,d.ToString("HH:mm:ss")),
				IdPoruke = System.Guid.NewGuid().ToString()
			};

			// Computed after all other fields so the code can be attached to the receipt and kept
			// for error reports.
			this.zki = this.getZastKod(g);
			racun.ZastKod = this.zki;
			
			var r = new RacunZahtjev
			{
				Id = "RacunZahtjev",
				Racun = racun,
				Zaglavlje = header
			};

			return r;
		}

		/// <summary>
		/// Concatenates OIB, Datum as "dd.MM.yyyy HH:mm:ss", BrOznRac, OznakaPoslovnogProstora,
		/// OznakaNaplatnogUredjaja and IznosUkupno with no separators. The ASCII bytes are signed
		/// with the certificate's RSA private key using SHA1, and the signature's MD5 hex becomes
		/// the code.
		/// </summary>
		private string getZastKod(General g)
		{
			string source = g.OIB;
			source += g.Datum.ToString("dd.MM.yyyy HH:mm:ss");
			source += g.BrOznRac;
			source += g.OznakaPoslovnogProstora;
			source += g.OznakaNaplatnogUredjaja;
			source += g.IznosUkupno.ToString();

			var cert = FiskSecurity.FetchCertificate(this.CertificateName);
			var key = cert.PrivateKey as RSACryptoServiceProvider;
			var data = Encoding.ASCII.GetBytes(source);
			var hashData = key.SignData(data, new SHA1CryptoServiceProvider());

			source = getMD5(hashData);
			this.ProtectionCode = source;
			return source;
		}

		/// <summary>
		/// MD5 gives 16 bytes, each written with "x2" as two lowercase hex digits, so the result is
		/// 32 characters; byte 10 becomes "0a".
		/// </summary>
		private string getMD5(byte[] sign)
		{
			MD5 md5 = MD5.Create();
			var hashbytes = md5.ComputeHash(sign);
			
			StringBuilder sb = new StringBuilder();
			for (int i = 0, len = hashbytes.Length; i < len; i++)
			{
				sb.Append(hashbytes[i].ToString("x2"));
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// Params is write-only; implementations parse and validate in the setter, and GetInfo
		/// needs new() so it can create an instance before assigning the values.
		/// </summary>
		private interface IPart
		{
			PorezType GetTax();
			string[] Params
			{
				set;
			}
		}

		/// <summary>
		/// Null in gives null out; otherwise one PorezType per item, in input order.
		/// </summary>
		private List<PorezType> GetPorez<T>(T[] porez) where T : IPart
		{
			List<PorezType> result = null;
			if (porez != null)
			{
				result = new List<PorezType>();
				foreach (T v in porez)
				{
					result.Add(v.GetTax());
				}
			}

			return result;
		}

		private class General
		{
			public string OIB;
			public bool USustavuPDVa;
			public DateTime Datum;
			public OznakaSlijednostiType OznakaSlijednosti;
			public string BrOznRac;
			public string OznakaPoslovnogProstora;
			public string OznakaNaplatnogUredjaja;
			public string IznosUkupno;
			public NacinPlacanjaType NacinPlacanja;
			public string OIBOperatera;
			public bool NaknadnaDostava;
			public string IznosOslobodjenPDVa;
			public string IznosMarze;
			public string IznosNepodlozanOporezivanju;
			public string ParagonBrojRacuna;
			public string SpecijalnaNamjena;	

			public static int PropertyCount 
			{
				get { return 16; }
			}

			public General(string generaline)
			{
				string[] res = generaline.GetUnits();
				int linelength = res.Length;
				// Fewer than 16 values throws InvalidDataException; values beyond 16 are ignored.
				if (linelength < General.PropertyCount)
				{
					HistoryLog.SetFirstLine(QueryType.Receipt, null);
					HistoryLog.SetSecondLine(ResultType.InputError, string.Format("Broj vrijednosti u prvoj liniji za račun mora biti {0}, a proslijeđeno je {1}.",General.PropertyCount,linelength));
					throw new InvalidDataException(string.Format("Broj vrijednosti u prvoj liniji za račun mora biti {0}, a proslijeđeno je {1}.",General.PropertyCount,linelength));
				}

				string param = "";
				try
				{
					param = "OIB (parametar 1)";
					this.OIB = res[0].GetFiskValue();
					param = "USustavuPDVa (parametar 2)";
					// Only the exact value "1" gives true; anything else gives false, as for
					// NaknadnaDostava.
					this.USustavuPDVa = (res[1].GetFiskValue() == "1");
					param = "Datum (parametar 3)";
					//optional!!!
					string d = res[2].GetFiskValue();
					// When the date is absent, Datum keeps default(DateTime), which is also what
					// getZastKod formats.
					if (d != null)
					{
						this.Datum = d.ParseFiskDateTime();
					}
					param = "OznakaSlijednosti (parametar 4)";
					this.OznakaSlijednosti = GetOznakaSlijednosti(res[3].GetFiskValue());
					param = "BrOznRac (parametar 5)";
					this.BrOznRac = res[4].GetFiskValue();
					param = "OznakaPoslovnogProstora (parametar 6)";
					this.OznakaPoslovnogProstora = res[5].GetFiskValue();
					param = "OznakaNaplatnogUredjaja (parametar 7)";
					this.OznakaNaplatnogUredjaja = res[6].GetFiskValue();
					param = "IznosUkupno (parametar 8)";
					this.IznosUkupno = res[7].GetFiskValue().ParseFiskAmount();
					param = "NacinPlacanja (parametar 9)";
					this.NacinPlacanja = GetNacinPlacanja(res[8].GetFiskValue());
					param = "OIBOper (parametar 10)";
					this.OIBOperatera = res[9].GetFiskValue();
					param = "NaknadnaDostava (parametar 11)";
					this.NaknadnaDostava = (res[10].GetFiskValue() == "1");
					param = "IznosOslobodjenPDVa (parametar 12)";
					this.IznosOslobodjenPDVa = res[11].GetFiskValue().ParseFiskAmount();
					param = "IznosMarze (parametar 13)";
					this.IznosMarze = res[12].GetFiskValue().ParseFiskAmount();
					param = "IznosNepodlozanOporezivanju (parametar 14)";
					this.IznosNepodlozanOporezivanju = res[13].GetFiskValue().ParseFiskAmount();
					param = "ParagonBrojRacuna (parametar 15)";
					this.ParagonBrojRacuna = res[14].GetFiskValue();
					param = "SpecijalnaNamjena (parametar 16)";
					this.SpecijalnaNamjena = res[15].GetFiskValue();
				}
				catch (FiskException ex)
				{
					ex.AddError(ErrorCodes.InvalidFieldValue,
						string.Format("Neispravna vrijednost na polju '{0}' u retku 1.",param));
					HistoryLog.SetFirstLine(QueryType.Receipt, null);
					HistoryLog.SetSecondLine(ResultType.InputError, ex.Message);
					throw;
				}
				catch (NullReferenceException ex)
				{
					FiskException exc = new FiskException(ex.Message);
					exc.AddError(ErrorCodes.InvalidData,
						string.Format("'{0}' ne smije biti prazan.",param));
					HistoryLog.SetFirstLine(QueryType.Receipt, null);
					HistoryLog.SetSecondLine(ResultType.InputError, exc.Message);
					throw exc;
				}
				//call this AFTER params are set because params can be null
				HistoryLog.SetFirstLine(QueryType.Receipt, string.Format("{0}-{1}-{2}",this.BrOznRac,this.OznakaPoslovnogProstora,this.OznakaNaplatnogUredjaja));
			}

			/// <summary>
			/// Only "N" and "P" are accepted; any other value throws, and the General constructor
			/// adds the field name to that exception.
			/// </summary>
			private OznakaSlijednostiType GetOznakaSlijednosti(string p)
			{
				switch (p)
				{
					case "N":
						return OznakaSlijednostiType.N;
					case "P":
						return OznakaSlijednostiType.P;
					default:
						FiskException exc = new FiskException(string.Format("Nepoznata oznaka slijednosti '{0}'.",p));
						exc.AddError(ErrorCodes.InvalidData, string.Format("Nepoznata oznaka slijednosti '{0}'.", p));
						throw exc;
				}
			}

			private NacinPlacanjaType GetNacinPlacanja(string p)
			{
				// Accepted payment codes are G, K, C, T and O; anything else throws as in
				// GetOznakaSlijednosti.
				switch (p)
				{
					case "G":
						return NacinPlacanjaType.G;
					case "K":
						return NacinPlacanjaType.K;
					case "C":
						return NacinPlacanjaType.C;
					case "T":
						return NacinPlacanjaType.T;
					case "O":
						return NacinPlacanjaType.O;
					default:
						FiskException exc = new FiskException(string.Format("Nepoznat način plaćanja '{0}'.", p));
						exc.AddError(ErrorCodes.InvalidData, string.Format("Nepoznat način plaćanja '{0}'.", p));
						throw exc;
				}
			}
		}

		public override string Content
		{
			get;
			protected set;
		}
	}
}
