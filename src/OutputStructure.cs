using System.Xml;
using System.Xml.Serialization;
using System;

namespace Fiskal
{
	/// <summary>
	/// Osnovni razred servisne komponente
	/// </summary>
	abstract class OutputStructure : IFileStructure
	{
		#region Members
		private string[] lines;
		private string cn;
		private string zc;
		#endregion
		#region Constructor
		protected OutputStructure()
		{
		}
		/// <summary>
		/// Only Content is set. Lines and the certificate name stay null.
		/// </summary>
		protected OutputStructure(String content)
		{
			this.Content = content;
		}
		protected OutputStructure(String content, String cn)
		{
			this.cn = cn;
			// Content's setter is abstract, so the derived setter runs before the derived
			// constructor body.
			this.Content = content;
			this.Lines = InputReformatter.RemoveComments(InputReformatter.CreateLogicalParts(content));
		}
		#endregion
		#region Properties
		/// <summary>
		/// Sadržaj datoteke
		/// </summary>
		public abstract String Content
		{
			get;
			protected set;
		}
		/// <summary>
		/// Sadržaj datoteke podijeljen na logičke dijelove
		/// </summary>
		protected string[] Lines
		{
			get
			{
				return this.lines;
			}
			private set
			{
				this.lines = value;
			}
		}
		/// <summary>
		/// Datoteka u obliku SOAP poruke potpisana s digitalnim certifikatom
		/// </summary>
		/// <returns>Datoteka koja sadrži SOAP poruku i digitalni potpis, odnosno zahtjev za obradu koji se može izravno poslati poslužitelju</returns>
		public IFileStructure SignAndSend()
		{
			// šalje/prima SOAP poruku i potpisuje stvari tako što dohvati dokument (SOAP poruka)
			// pročita pravodobno certifikat iza kojeg se kontrolira.
			IFileStructure output = null;
			// The request goes out before ResponseType is checked, so it is sent for every
			// response type.
			XmlNode respond = GetResponse(this.CertificateName);
			switch (ResponseType)
			{
				// The exception carries ProtectionCode so the caller can still output the
				// protection code. The history line is set before the throw.
				case ResponseTypes.RespondFull:
					if (respond == null)
					{
						FiskException e = new FiskException("Odgovor nije u očekivanom formatu. Mogući razlozi su promjena specifikacije odgovora, ili neispravan format poslane poruke. Provjerite da ulazne datoteke ne sadrže XML.", "", this.ProtectionCode);
						HistoryLog.SetSecondLine(ResultType.TransferError, "Neočekivani format odgovora");
						throw e;
					}
					output = new ResponseStructure(respond, this.ProtectionCode);
					break;
				case ResponseTypes.RespondExact:
					if (respond == null)
					{
						// No guid or protection code is attached, so OutputParameters gives only
						// the delimiter.
						FiskException e = new FiskException("Odgovor nije u očekivanom formatu. Mogući razlozi su promjena specifikacije odgovora, ili neispravan format poslane poruke. Provjerite da ulazne datoteke ne sadrže XML.");
						HistoryLog.SetSecondLine(ResultType.TransferError, "Neočekivani format odgovora");
						throw e;
					}
					output = new ResponseStructure(this.ExtractExactResponse(respond));
					break;
				// Any other response type returns null.
				default:
					break;
			}
			return output;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Ekstrakcija jednog čvora iz odgovora.
		/// </summary>
		/// <param name="xd">Odgovor iz kojeg se ekstrakt vrši.</param>
		/// <returns>Sadržaj odgovora.</returns>
		protected virtual String ExtractExactResponse(XmlNode xd)
		{
			// The base returns an empty string. Types using RespondExact need to override it.
			return "";
		}
		/// <summary>
		/// Metoda za slanje i dobivanje odgovora o upitu.
		/// </summary>
		/// <param name="cn">Naziv certifikata koji se koristi.</param>
		/// <returns>Odgovor servera.</returns>
		protected abstract XmlNode GetResponse(String cn);
		/// <summary>
		/// Da li se XmlNode može pouzdati.
		/// </summary>
		/// <param name="xmlDoc">Document instance.</param>
		/// <returns>Istina ako je potpis ispravan.</returns>
		public bool VerifyXmlDoc(XmlDocument xmlDoc)
		{
			if (xmlDoc == null)
			{
				throw new ArgumentNullException("xmlDoc", "Dokument ne može biti null.");
			}
			System.Security.Cryptography.Xml.SignedXml signedXml = new System.Security.Cryptography.Xml.SignedXml(xmlDoc);
			// The lookup is by qualified name, so "Signature" only matches an unprefixed element.
			// Only the first match is checked.
			XmlNodeList nodeList = xmlDoc.GetElementsByTagName("Signature");
			if (nodeList.Count <= 0)
			{
				FiskException fe = new FiskException("Odgovor ne sadrži potpis.", "", this.ProtectionCode);
				fe.AddError(ErrorCodes.NoSignature, "Odgovor zaprimljen od servera ne sadrži potpis.");
				throw fe;
			}
			signedXml.LoadXml((XmlElement)nodeList[0]);
			System.Security.Cryptography.X509Certificates.X509Certificate2 cert = null;
			// A later X509 clause with certificates replaces an earlier one. Only its first
			// certificate is used.
			foreach (System.Security.Cryptography.Xml.KeyInfoClause key in signedXml.KeyInfo)
			{
				if ((key is System.Security.Cryptography.Xml.KeyInfoX509Data) && ((System.Security.Cryptography.Xml.KeyInfoX509Data)key).Certificates.Count > 0)
				{
					cert = (System.Security.Cryptography.X509Certificates.X509Certificate2)((System.Security.Cryptography.Xml.KeyInfoX509Data)key).Certificates[0];
				}
			}
			if (cert == null)
			{
				throw new Exception("U primljenom XMLu nema certifikata.");
			}
			// With false, the certificate itself is validated as well as the signature.
			return signedXml.CheckSignature(cert, false);
		}
		#endregion
		/// <summary>
		/// Milliseconds, starting at ArgumentParser's 10000 ms default.
		/// </summary>
		private long timeout = Fiskal.ArgumentParser.DefaultTimeout;

		public long Timeout
		{
			get { return timeout; }
			set { timeout = value; }
		}
		/// <summary>
		/// Uklanja potpis dokumenta
		/// </summary>
		/// <param name="xn">Dokument</param>
		/// <returns>Dokument bez potpisa.</returns>
		protected XmlNode RemoveSignature(XmlNode xn)
		{
			// This expects the signature to be the last child of the first child. It changes the
			// passed node in place.
			xn.FirstChild.RemoveChild(xn.FirstChild.LastChild);
			return xn;
		}

		/// <summary>
		/// Vraća čvorove unutar SOAP omotnice.
		/// </summary>
		/// <param name="odg">Dokument s omotnicom ili bez nje</param>
		/// <returns>Kolekciju SOAP čvorova</returns>
		protected XmlNodeList RemoveSoapEnvelope(XmlDocument odg)
		{
			// DocumentElement is null for an empty document, which throws here.
			return odg.DocumentElement.ChildNodes;
		}
		#region Protected methods and properties
		protected String CertificateName
		{
			get
			{
				return this.cn;
			}
		}
		/// <summary>
		/// Sigurnosni kod. Dobiva se nakon slanja unutar izlaznog ulaznog dijela
		/// </summary>
		protected String ProtectionCode
		{
			get
			{
				return this.zc;
			}
			set
			{
				this.zc = value;
			}
		}

		/// <summary>
		/// Tip odgovora.
		/// </summary>
		public virtual ResponseTypes ResponseType
		{
			get
			{
				return ResponseTypes.RespondFull;
			}
		}

		#region Protected methods
		/// <summary>
		/// Vraća XmlNode po imenu elemeneta. 
		/// </summary>
		/// <param name="p">
		/// QName od XmlNoda čiji je instance potrebna
		/// </param>
		/// <param name="xmlNodeList">
		/// Lista prionađenih XmlNodeova
		/// </param>
		/// <returns>
		/// Prvi pojavljeni XmlNode 
		/// </returns>
		protected XmlNode GetNodeByName(string p, XmlNodeList xmlNodeList)
		{
			foreach(XmlNode xn in xmlNodeList)
			{
				// Name includes any prefix, so "ns:X" does not match "X". The first match wins and
				// null means none.
				if(xn.Name == p)
				{
					return xn;
				}
			}
			return null;
		}
		#endregion
		#endregion
	}
}
