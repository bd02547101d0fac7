using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Fiskal.Logs;

namespace Fiskal
{
	/// <summary>
	/// 	<para>Component that handles secure communication and validation of XML documents.</para>
	/// </summary>
	internal class XMLSigner
	{
		#region Properties

		/// <summary>
		/// 	<para>Request timeout in miliseconds.</para>
		/// </summary>
		public static int Timeout
		{
			get { return timeout; }
			set { timeout = value; }
		}

		/// <summary>
		/// 	<para>When true, requests are sent to the demo (test) CIS service. When false, requests are sent
		/// to the production CIS service.</para>
		/// </summary>
		public static bool Demo { get; set; }

		/// <summary>
		/// 	<para>Last error response.</para>
		/// </summary>
		public XmlDocument OdgovorGreska { get; set; }

		#endregion

		#region Constants

		/// <summary>
		/// 	<para>URL of the production CIS server.</para>
		/// </summary>
		private const string cisUrl = "https://cis.porezna-uprava.hr:8449/FiskalizacijaService";
		#endregion

		#region Private fields

		/// <summary>
		/// 	<para>Request timeout in miliseconds.</para>
		/// </summary>
		private static int timeout = ArgumentParser.DefaultTimeout;

		private string ServerUrl
		{
			// Demo is static, so switching it changes the target server for every instance.
			get { return Demo ? Properties.Settings.Default.CisDemoUrl : cisUrl; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// 	<para>Sends RacunZahtjev type message to the CIS server, waits for a response and returns it.</para>
		/// </summary>
		/// <param name="rt">RacunZahtjev object that represents an input.</param>
		/// <param name="cn">Certificate name of authorized user to get certificate for input sign.</param>
		/// <returns></returns>
		internal XmlDocument PosaljiRacun(RacunZahtjev rt, string cn)
		{
			string inputxml = "";
			try
			{
				inputxml = rt.Serialize();
				// The serializer writes empty tax groups as self-closing elements, and these are
				// removed as text in both prefixed and unprefixed form. This must happen before
				// signing, because editing the XML after the digest is computed would invalidate
				// the signature.
				inputxml = inputxml.Replace("<tns:Pdv />", "");
				inputxml = inputxml.Replace("<Pdv />", "");
				inputxml = inputxml.Replace("<tns:Pnp />", "");
				inputxml = inputxml.Replace("<Pnp />", "");
				inputxml = inputxml.Replace("<tns:OstaliPor />", "");
				inputxml = inputxml.Replace("<OstaliPor />", "");
				inputxml = inputxml.Replace("<tns:Naknade />", "");
				inputxml = inputxml.Replace("<Naknade />", "");
			}
			catch (Exception)
			{
				throw;
			}

			XmlDocument x = new XmlDocument();
			XmlDocument result = null;

			// An empty or malformed serialization makes LoadXml throw XmlException, and nothing
			// here catches it.
			x.LoadXml(inputxml);

			if (!string.IsNullOrEmpty(x.InnerXml))
			{
				// If no certificate matches cn, nothing is signed or sent and null is returned.
				var cert = FiskSecurity.FetchCertificate(cn);
				if (cert != null)
				{
					// Sign returns the signed request already wrapped in the SOAP envelope, so
					// Send must only ever receive its output.
					x = Sign(x, cert);
					result = Send(x);
				}
			}
			return result;
		}

		/// <summary>
		/// 	<para>Send given document to the CIS server and returns response. Document must be signed.</para>
		/// </summary>
		/// <param name="req">Signed XmlDocument.</param>
		/// <returns></returns>
		private XmlDocument Send(XmlDocument req)
		{
			XmlDocument res = null;
			// Cleared on every send so that a previous call's error body is never read as this
			// call's.
			OdgovorGreska = null;
			try
			{
				Uri u = new Uri(ServerUrl);

				HttpWebRequest httpWReq = WebRequest.Create(u) as HttpWebRequest;

				httpWReq.Proxy = WebRequest.DefaultWebProxy;
				httpWReq.Proxy.Credentials = CredentialCache.DefaultCredentials;

				// The timeout is in milliseconds; the default of 10000 means 10 seconds.
				httpWReq.Timeout = Timeout;

				if (httpWReq != null)
				{
					httpWReq.ContentType = "text/xml";
					httpWReq.Method = "POST";

					// ContentLength must count UTF-8 bytes, not characters; for example, "č" is
					// one character but two bytes.
					byte[] bytes = System.Text.Encoding.UTF8.GetBytes(req.InnerXml);
					httpWReq.ProtocolVersion = HttpVersion.Version11;
					httpWReq.ContentLength = bytes.Length;

					using (Stream stream = httpWReq.GetRequestStream())
					{
						stream.Write(bytes, 0, bytes.Length);
					}

					HttpWebResponse httpWRes = httpWReq.GetResponse() as HttpWebResponse;
					if (httpWRes != null)
					{
						Stream stream = httpWRes.GetResponseStream();
						Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");
						StreamReader streamReader = new StreamReader(stream, encoding);
						string strResponse = streamReader.ReadToEnd();

						res = new XmlDocument();
						res.PreserveWhitespace = true;
						res.LoadXml(strResponse);
					}
				}
			}
			catch (WebException wex)
			{
				Fiskal.FiskException fiskException = new FiskException("Greška u komunikaciji sa serverom.");
				fiskException.AddError(ErrorCodes.ServerError, wex.Message);
				try
				{
					// A WebException with no response, such as a timeout or a failed connection,
					// has no body to read. Throwing here lands in the handler below, which adds a
					// CommunicationFault entry first.
					WebResponse wr = wex.Response;
					if (wr == null)
					{
						throw fiskException;
					}

					// An error status from the server still carries a SOAP body, and it is kept in
					// OdgovorGreska for the caller.
					using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
					{
						OdgovorGreska = new XmlDocument();
						OdgovorGreska.PreserveWhitespace = true;
						OdgovorGreska.Load(sr);
					}
				}
				catch (Exception ex)
				{
					// An error body that could not be read is not handed to the caller.
					OdgovorGreska = null;
					fiskException.AddError(ErrorCodes.CommunicationFault, ex.Message);
					throw fiskException;
				}

				System.Diagnostics.Trace.TraceError(string.Format("Greška kod slanja SOAP poruke, odgovor primljen: {0}", wex.Message));

				// The exception is always thrown, even after the error body was read; callers must
				// catch it to inspect OdgovorGreska.
				throw fiskException;
			}
			return res;
		}

		/// <summary>
		/// 	<para>Signs given document in the manner used by Porezna Uprava RH. Returns signed XmlDocument.</para>
		/// </summary>
		/// <param name="doc">XmlDocument that is to be sent to CIS server or verified if signed.</param>
		/// <param name="cer">X509Certificate2 used for signing document.</param>
		/// <returns></returns>
		private XmlDocument Sign(XmlDocument doc, System.Security.Cryptography.X509Certificates.X509Certificate2 cer)
		{
			// Only a key exposed as RSACryptoServiceProvider can sign here; any other key type
			// leaves key null and ComputeSignature throws.
			System.Security.Cryptography.RSACryptoServiceProvider key = cer.PrivateKey as System.Security.Cryptography.RSACryptoServiceProvider;

			SignedXml signedXml = null;

			try
			{
				signedXml = new SignedXml(doc);

				signedXml.SigningKey = key;

				// Exclusive canonicalization keeps the digest independent of ancestor namespaces,
				// so the signature survives being moved into the SOAP body.
				signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";

				KeyInfo keyInfo = new KeyInfo();
				KeyInfoX509Data keyInfoData = new KeyInfoX509Data();

				keyInfoData.AddCertificate(cer);

				// KeyInfo carries both the full certificate and its issuer and serial pair.
				keyInfoData.AddIssuerSerial(cer.Issuer, cer.GetSerialNumberString());

				keyInfo.AddClause(keyInfoData);

				signedXml.KeyInfo = keyInfo;

				Reference reference = new Reference("");

				// The enveloped transform leaves the Signature element out of the digest, because
				// it is appended inside the element it signs.
				reference.AddTransform(new XmlDsigEnvelopedSignatureTransform(false));
				reference.AddTransform(new XmlDsigExcC14NTransform(false));
				// The signed element is found by an Id attribute equal to RacunZahtjev; if no
				// element has it, ComputeSignature throws.
				reference.Uri = "#RacunZahtjev";

				signedXml.AddReference(reference);

				signedXml.ComputeSignature();

				XmlElement xmlDigitalSignature = signedXml.GetXml();

				doc.DocumentElement.AppendChild(xmlDigitalSignature);

			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.TraceError(string.Format("Greška kod potpisivanja XML dokumenta: {0}", e.Message));
				throw;
			}

			if (doc != null && !string.IsNullOrEmpty(doc.InnerXml) && doc.DocumentElement != null)
			{
				StringBuilder body = new StringBuilder();

				body.Append("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchemainstance\">");
				body.Append("<soapenv:Body>");

				// The root element is rebuilt with all its attributes so that its namespace
				// declarations and Id stay inside the envelope.
				body.Append(string.Format("<{0}", doc.DocumentElement.Name));

				for (int i = 0; i < doc.DocumentElement.Attributes.Count; i++)
				{
					body.Append(string.Format(" {0}=\"{1}\"", doc.DocumentElement.Attributes[i].Name, doc.DocumentElement.Attributes[i].Value));
				}

				body.Append(">");

				body.Append(doc.DocumentElement.InnerXml);

				body.Append(string.Format("</{0}>", doc.DocumentElement.Name));

				body.Append("</soapenv:Body>");
				body.Append("</soapenv:Envelope>");

				string soapBody = body.ToString();
				// This runs after signing, so the digest stays valid only if an ancestor binds tns
				// to the same namespace. Exclusive canonicalization re-emits the prefix wherever
				// it is used.
				soapBody = soapBody.Replace("<tns:Zaglavlje xmlns:tns=\"http://www.apis-it.hr/fin/2012/types/f73\">", "<tns:Zaglavlje>");
				soapBody = soapBody.Replace("<tns:Racun xmlns:tns=\"http://www.apis-it.hr/fin/2012/types/f73\">", "<tns:Racun>");
				try
				{
					// The same XmlDocument instance is reloaded with the envelope and returned.
					doc.LoadXml(soapBody);
				}
				catch (Exception e)
				{
					System.Diagnostics.Trace.TraceError(string.Format("Greška kod dodavanja SOAP envelop-a: {0}", e.Message));
					throw;
				}
			}

			return doc;
		}

		/// <summary>
		/// 	<para>Sends PoslovniProstorZahtjev type message to the CIS server, waits for a response and returns it.</para>
		/// </summary>
		/// <param name="ppt">PoslovniProstorZahtjev object that represents an input.</param>
		/// <param name="cn">Certificate name of authorized user to get certificate for input sign.</param>
		/// <returns></returns>
		internal XmlDocument PosaljiPoslovniProstor(PoslovniProstorZahtjev ppt, string cn)
		{
			string inputxml = "";
			try
			{
				inputxml = ppt.Serialize();
				// Unlike PosaljiRacun, only the prefixed empty elements are removed here.
				inputxml = inputxml.Replace("<tns:Pdv />", "");
				inputxml = inputxml.Replace("<tns:Pnp />", "");
				inputxml = inputxml.Replace("<tns:OstaliPor />", "");
				inputxml = inputxml.Replace("<tns:Naknade />", "");
			}
			catch (Exception)
			{
				throw;
			}

			XmlDocument x = new XmlDocument();
			XmlDocument result = null;

			x.LoadXml(inputxml);

			if (!string.IsNullOrEmpty(x.InnerXml))
			{
				var cert = FiskSecurity.FetchCertificate(cn);
				if (cert != null)
				{
					x = Sign(x, cert);
					result = Send(x);
				}
			}
			return result;
		}

		/// <summary>
		/// 	<para>Sends EchoStructure type message to the CIS server, waits for a response and returns it.</para>
		/// </summary>
		/// <param name="es">EchoStructure object that represents an input.</param>
		internal XmlDocument PosaljiEcho(EchoStructure es)
		{
			string inputxml = "";
			try
			{
				inputxml = es.GetXML();
				inputxml = inputxml.Replace("<tns:Pdv />", "");
				inputxml = inputxml.Replace("<tns:Pnp />", "");
				inputxml = inputxml.Replace("<tns:OstaliPor />", "");
				inputxml = inputxml.Replace("<tns:Naknade />", "");
			}
			catch (Exception)
			{
				throw;
			}

			XmlDocument x = new XmlDocument();
			XmlDocument result = null;

			x.LoadXml(inputxml);
			// Echo requests are wrapped in the envelope but never signed.
			AddSoapEnvelope(ref x);

			if (!string.IsNullOrEmpty(x.InnerXml))
			{
				result = Send(x);
			}
			return result;
		}

		/// <summary>
		/// 	<para>Add SOAP envelope to the input message.</para>
		/// </summary>
		/// <param name="req">XmlDocument that is to be sent to CIS server or verified if signed.</param>
		private void AddSoapEnvelope(ref XmlDocument req)
		{
			// A null or empty document is left unchanged.
			if (req != null && !string.IsNullOrEmpty(req.InnerXml) && req.DocumentElement != null)
			{
				StringBuilder body = new StringBuilder();

				body.Append("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchemainstance\">");
				body.Append("<soapenv:Body>");

				body.Append(string.Format("<{0}", req.DocumentElement.Name));

				for (int i = 0; i < req.DocumentElement.Attributes.Count; i++)
				{
					body.Append(string.Format(" {0}=\"{1}\"", req.DocumentElement.Attributes[i].Name, req.DocumentElement.Attributes[i].Value));
				}

				body.Append(">");

				body.Append(req.DocumentElement.InnerXml);

				body.Append(string.Format("</{0}>", req.DocumentElement.Name));

				body.Append("</soapenv:Body>");
				body.Append("</soapenv:Envelope>");

				string soapBody = body.ToString();
				soapBody = soapBody.Replace("<tns:Zaglavlje xmlns:tns=\"http://www.apis-it.hr/fin/2012/types/f73\">", "<tns:Zaglavlje>");
				soapBody = soapBody.Replace("<tns:Racun xmlns:tns=\"http://www.apis-it.hr/fin/2012/types/f73\">", "<tns:Racun>");
				try
				{
					req.LoadXml(soapBody);
				}
				catch (Exception e)
				{
					System.Diagnostics.Trace.TraceError(string.Format("Greška kod dodavanja SOAP envelop-a: {0}", e.Message));
					throw;
				}
			}
		}
		#endregion
	}
}
