using System;

namespace Fiskal
{
    internal class PoslovniProstorStructure : OutputStructure, IFileStructure  
    {
        const int PropertyCount = 13;

        #region Properties
        string oib;
        string oznposlpros;
        string radvrij;
        string pocprimj;
        string ulica;
        string kbr;
        string kbrdod;
        string pbr;
        string naselje;
        string opcina;        
        /// <summary>
        /// True when parameter 11 is non-blank. It is copied to OznakaZatvaranjaSpecified, and
        /// oznzat is only meaningful while this is true.
        /// </summary>
        bool oznzatspec;
        OznakaZatvaranjaType oznzat;
        string specnamj;
        string otips;
        #endregion

        #region Calculated
        /// <summary>
        /// Set by DetermineTip from which of the address fields and otips are filled. It selects
        /// what GetPoslovniProstor puts into AdresniPodatak.Item.
        /// </summary>
        PoslovniProstorTip tip;        
        #endregion

        public PoslovniProstorStructure(string serializedstructure, string cn)
            :base(serializedstructure, cn)
        {            
            #region Parse generalno
            // A null text skips parsing entirely, leaving every field null and tip at the enum's
            // default value.
            if (serializedstructure != null)
            {
                string generaline;
                
                // Only the first line is read, and any further lines are ignored.
                if (Lines.Length > 0)
                {
                    generaline = Lines[0].Trim();
                    GetGeneralInfo(generaline);
                }
                else
                {
                    // With no lines at all, the message reads 'učitano 0, mora biti 1'. Both
                    // history lines are written, with a null premises mark, because parsing never
                    // reached it.
                    FiskException fe = new FiskException(string.Format("Neispravan broj linija u ulaznoj datoteci (učitano {0}, mora biti {1}).",  Lines.Length, 1));
                    fe.AddError(ErrorCodes.IncorrectLineCount, string.Format("Neispravan broj linija u ulaznoj datoteci (učitano {0}, mora biti {1}).", Lines.Length, 1));
                    HistoryLog.SetFirstLine(QueryType.Shop, null);
                    HistoryLog.SetSecondLine(ResultType.InputError, fe.Message);
                    throw fe;
                }
            }
            #endregion            
        }

        #region Parsing local

        void GetGeneralInfo(string generaline)
        {
            if (generaline != null)
            {
                string[] parameters = InputReformatter.GetUnits(generaline);

                if (parameters.Length != PropertyCount)
                {
                    FiskException fe = new FiskException("Neispravan broj parametara u liniji 1.");
                    fe.AddError(ErrorCodes.InvalidData,
                    string.Format("Linija 1 ulazne datoteke za poslovni prostor mora navesti {0} parametara.", PropertyCount));
                    HistoryLog.SetFirstLine(QueryType.Shop, null);
                    HistoryLog.SetSecondLine(ResultType.InputError, fe.Message);
                    throw fe;
                }
                else
                {
                    // fieldName is updated before each read so that the catch blocks can name the
                    // parameter that failed. For example, a closing mark other than Z is reported
                    // as 'OznZat (parametar 11)'.
                    string fieldName = "";
                    try
                    {
                        fieldName = "OIB (parametar 1)";
                        oib = parameters[0].GetFiskValue();

                        fieldName = "OznPoslPros (parametar 2)";
                        oznposlpros = parameters[1].GetFiskValue();

                        fieldName = "RadVrij (parametar 3)";
                        radvrij = parameters[2].GetFiskValue();

                        fieldName = "PocPrimj (parametar 4)";
                        pocprimj = parameters[3].GetFiskValue();

                        fieldName = "Ulica (parametar 5)";
                        ulica = parameters[4].GetFiskValue();

                        fieldName = "KBR (parametar 6)";
                        kbr = parameters[5].GetFiskValue();

                        fieldName = "KBRDod (parametar 7)";
                        kbrdod = parameters[6].GetFiskValue();

                        fieldName = "PBR (parametar 8)";
                        pbr = parameters[7].GetFiskValue();

                        fieldName = "Naselje (parametar 9)";
                        naselje = parameters[8].GetFiskValue();

                        fieldName = "Opcina (parametar 10)";
                        opcina = parameters[9].GetFiskValue();

                        fieldName = "OznZat (parametar 11)";
                        // The raw unit is tested first, so a blank entry simply means no closing
                        // mark rather than a call to GetOznakaZatvaranja with null.
                        oznzatspec = !FiskStringXT.IsNullEmptyWhitespace(parameters[10]);

                        if (oznzatspec)
                        {
                            oznzat = GetOznakaZatvaranja(parameters[10].GetFiskValue());
                        }
                        
                        fieldName = "SpecNamj (parametar 12)";
                        specnamj = parameters[11].GetFiskValue();

                        fieldName = "OstaliTipoviPP (parametar 13)";
                        otips = parameters[12].GetFiskValue();
                    }
                    catch (FiskException fe)
                    {
                        // Adds a field-specific error to the exception thrown by
                        // GetOznakaZatvaranja. The bare throw then rethrows that same exception
                        // with its original stack trace.
                        fe.AddError(ErrorCodes.InvalidFieldValue,
                        string.Format("Neispravna vrijednost na polju '{0}' u retku 1.", fieldName));
                        HistoryLog.SetFirstLine(QueryType.Shop, null);
                        HistoryLog.SetSecondLine(ResultType.InputError, fe.Message);
                        throw;
                    }
                    catch (NullReferenceException ex)
                    {                        
                        // A null unit makes GetFiskValue throw NullReferenceException, which is
                        // turned into an InvalidData FiskException that names the field.
                        FiskException fe = new FiskException(ex.Message);
                        fe.AddError(ErrorCodes.InvalidData,
                        string.Format("'{0}' ne smije biti prazan.", fieldName));
                        HistoryLog.SetFirstLine(QueryType.Shop, null);
                        HistoryLog.SetSecondLine(ResultType.InputError, fe.Message);
                        throw fe;
                    }

                    // This must run after all fields are assigned, because it reads the six
                    // address parts and otips.
                    DetermineTip();

                    // The premises mark reaches the history log's first line only after parsing
                    // succeeds. Every failure path above writes that line with null.
                    HistoryLog.SetFirstLine(QueryType.Shop, oznposlpros);
                }
            }
        }

        /// <summary>
        /// Decision table: address fields only gives SAdresom, otips only gives BezAdrese, neither
        /// gives Nijedan, and both raise an InvalidRequest error. For example, a line with Ulica
        /// and PBR filled and OstaliTipoviPP blank gives SAdresom.
        /// </summary>
        void DetermineTip()
        {
            bool adrese = ImaAdrese();
            bool ostali = ImaOstalihTipova();            

            if (adrese && ostali)
            {
                FiskException fe = new FiskException("Neispravan zahtjev poslovnog prostora.");
                fe.AddError(ErrorCodes.InvalidRequest, "Dozvoljeno je navoditi samo podatke za adresu, ili samo podatak o ostalim tipovima poslovnog prostora.");
                HistoryLog.SetFirstLine(QueryType.Shop, null);
                HistoryLog.SetSecondLine(ResultType.InputError, fe.Message);
                throw fe;
            }
            else
            {
                if ((adrese && !ostali))
                {
                    tip = PoslovniProstorTip.SAdresom;
                    return;
                }
                if (!adrese && ostali)
                {
                    tip = PoslovniProstorTip.BezAdrese;
                    return;
                }
                if (!adrese && !ostali)
                {
                    tip = PoslovniProstorTip.Nijedan;
                }
            }
        }

        bool ImaAdrese()
        {
            // Any one of the six address parts being non-empty counts as an address. GetFiskValue
            // has already turned blank parts into null.
            if (String.IsNullOrEmpty(ulica) &&
                String.IsNullOrEmpty(kbr) &&
                String.IsNullOrEmpty(kbrdod) &&
                String.IsNullOrEmpty(pbr) &&
                String.IsNullOrEmpty(naselje) &&
                String.IsNullOrEmpty(opcina))
                return false;
            else
                return true;
        }

        bool ImaOstalihTipova()
        {
            return !string.IsNullOrEmpty(otips);
        }

        /// <summary>
        /// Only 'Z' is accepted. The comparison is case-sensitive, so 'z' is rejected with
        /// InvalidData.
        /// </summary>
        private OznakaZatvaranjaType GetOznakaZatvaranja(string p)
        {
            switch (p)
            {
                case "Z":   // zatvaranje
                    return OznakaZatvaranjaType.Z;
                default:
                    FiskException fe = new FiskException(String.Format("Neispravna oznaka zatvaranja '{0}'.", p));
                    fe.AddError(ErrorCodes.InvalidData, String.Format("Neispravna oznaka zatvaranja '{0}'.", p));
                    throw fe;
            }
        }
        #endregion

        #region Sign and Send
        protected override System.Xml.XmlNode GetResponse(string cn)
        {
            // Slanje data message-a
            // 1. Poslati request
            XMLSigner r = new XMLSigner();
            System.Xml.XmlDocument xml_response = null;
            try
            {
                // The request object is built from the parsed fields at send time, not in the
                // constructor.
                xml_response = r.PosaljiPoslovniProstor(GetPoslovniProstor(), cn);
            }
            catch (FiskException fe)
            {
                // If the signer kept an error reply, that reply goes through the same signature
                // check and unpacking as a normal one. Only a missing reply is logged as a
                // transfer error and rethrown.
                xml_response = r.OdgovorGreska;
                if (xml_response == null)
                {
                    HistoryLog.SetSecondLine(ResultType.TransferError,
                        string.Format("{0} {1}", XMLSigner.Timeout, fe.Message));
                    throw;
                }                
            }
                                    

            if (xml_response != null)
            {
                // 2. Dohvatiti response, uključivo
                //      - provjeru potpisa
                if (!VerifyXmlDoc(xml_response))
                {
                    FiskException fe = new FiskException("Potpis odgovora nije valjan.", "", "");
                    fe.AddError(ErrorCodes.InvalidSignature, "Potpis odgovora nije valjan.");
                    HistoryLog.SetSecondLine(ResultType.CertificateError, null);
                    throw fe;
                }
                
                // 3. Otpakirati response
                System.Xml.XmlNode solution = GetNodeByName("soap:Body", RemoveSoapEnvelope(xml_response));
                // The reply element sits inside soap:Body, and the PoslovniProstorOdgovor node is
                // returned to the caller.
                solution = GetNodeByName("tns:PoslovniProstorOdgovor", solution.ChildNodes);

                return solution;
            }
            else
            {
                FiskException fe = new FiskException("Server nije odgovorio.", "", "");
                fe.AddError(ErrorCodes.NoResponse, "Server nije odgovorio.");
                HistoryLog.SetSecondLine(ResultType.TransferError, 
                    string.Format("{0} {1}", XMLSigner.Timeout, fe.Message));
                throw fe;
            }
        }

        private PoslovniProstorZahtjev GetPoslovniProstor()
        {
            // AdresniPodatak is always created. For Nijedan its Item stays null.
            PoslovniProstorType posp = new PoslovniProstorType();
            posp.AdresniPodatak = new AdresniPodatakType();

            object adresa = null;
            // kao item moze biti AdresaType ili string
            switch (tip)
            {
                // The address case copies all six address parts, and any of them may be null when
                // not given.
                case PoslovniProstorTip.SAdresom:
                    AdresaType a = new AdresaType();
                    a.BrojPoste = pbr;
                    a.KucniBroj = kbr;
                    a.KucniBrojDodatak = kbrdod;
                    a.Naselje = naselje;
                    a.Opcina = opcina;
                    a.Ulica = ulica;
                    adresa = a;
                    break;

                // Without an address, Item holds the otips string instead of an AdresaType.
                case PoslovniProstorTip.BezAdrese:
                    adresa = otips;
                    break;                

                default:
                    break;
            }
            posp.AdresniPodatak.Item = adresa;

            
            posp.DatumPocetkaPrimjene = pocprimj;
            posp.Oib = oib;            
            // The flag is copied even when it is false. OznakaZatvaranja is assigned only when a
            // mark was given.
            posp.OznakaZatvaranjaSpecified = oznzatspec;
            if (oznzatspec)
            {
                posp.OznakaZatvaranja = oznzat;
            }
            posp.OznPoslProstora = oznposlpros;
            posp.RadnoVrijeme = radvrij;
            posp.SpecNamj = specnamj;
            
            DateTime dt = DateTime.Now;
            ZaglavljeType z = new ZaglavljeType();
            // The header stamp uses local time in the form dd.MM.yyyyTHH:mm:ss. For example, day
            // 07, month 03 at 14:05:09 gives '07.03.yyyyT14:05:09', with the hour on a 24-hour
            // clock.
            z.DatumVrijeme = string.Format("{0:dd.MM.yyyy}T{1}", dt,
                dt.ToString("HH:mm:ss"));
            // A new GUID for each request gives every message its own IdPoruke.
            z.IdPoruke = Guid.NewGuid().ToString();
            
            PoslovniProstorZahtjev pz = new PoslovniProstorZahtjev();
            pz.Id = "RacunZahtjev";
            pz.PoslovniProstor = posp;
            pz.Zaglavlje = z;
            return pz;
        }
        #endregion

        #region IFileStructure Members
        
        /// <summary>
        /// This class never assigns Content.
        /// </summary>
        public override string Content
        {
            get;
            protected set;
        }        

        #endregion
    }
}
