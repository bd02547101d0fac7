// Stand-in for the CIS demo service of the tax administration (not the real service): answers
// EchoRequest, RacunZahtjev and PoslovniProstorZahtjev on http://127.0.0.1:<port>/, checks the
// request's signature and Oib, and signs its replies with the stand-in certificate cis-stub.p12.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace CisStub
{
	static class Program
	{
		const string Tns = "http://www.apis-it.hr/fin/2012/types/f73";
		static X509Certificate2 cert;

		static void Main(string[] args)
		{
			cert = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cis-stub.p12"), "fiskal");
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", args[0]));
			listener.Start();
			Console.WriteLine("CIS stand-in listening on port {0}", args[0]);
			while (true)
			{
				HttpListenerContext ctx = listener.GetContext();
				int status = 200;
				string reply;
				try
				{
					XmlDocument req = new XmlDocument();
					req.PreserveWhitespace = true;
					using (StreamReader sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
					{
						req.LoadXml(sr.ReadToEnd());
					}
					reply = Answer(req, ref status);
				}
				catch (Exception e)
				{
					status = 500;
					reply = e.Message;
				}
				byte[] bytes = Encoding.UTF8.GetBytes(reply);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "text/xml; charset=utf-8";
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
		}

		static string Answer(XmlDocument req, ref int status)
		{
			XmlElement request = null;
			foreach (XmlNode n in req.DocumentElement.FirstChild.ChildNodes)
			{
				request = request ?? n as XmlElement;
			}
			XmlDocument res = new XmlDocument();
			res.LoadXml("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body/></soap:Envelope>");
			string name = request.LocalName.Replace("Zahtjev", "Odgovor");
			if (request.LocalName == "EchoRequest")
			{
				Add(res.DocumentElement.FirstChild, "EchoResponse", request.InnerText);
				return res.OuterXml;
			}
			XmlElement answer = Add(res.DocumentElement.FirstChild, name, null);
			answer.SetAttribute("Id", name);
			XmlElement header = Add(answer, "Zaglavlje", null);
			Add(header, "IdPoruke", request.GetElementsByTagName("IdPoruke", Tns)[0].InnerText);
			Add(header, "DatumVrijeme", DateTime.Now.ToString("dd.MM.yyyy'T'HH:mm:ss"));

			SignedXml signed = new SignedXml(req);
			signed.LoadXml((XmlElement)req.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
			X509Certificate2 client = null;
			foreach (KeyInfoClause clause in signed.KeyInfo)
			{
				KeyInfoX509Data data = clause as KeyInfoX509Data;
				if (data != null && data.Certificates.Count > 0)
				{
					client = (X509Certificate2)data.Certificates[0];
				}
			}
			string oib = request.GetElementsByTagName("Oib", Tns)[0].InnerText;
			if (client == null || !signed.CheckSignature(client, true))
			{
				Error(answer, "s004", "Neispravan digitalni potpis.", ref status);
			}
			else if (!client.Subject.Contains(oib))
			{
				Error(answer, "s005", "OIB iz poruke zahtjeva nije jednak OIB-u iz certifikata.", ref status);
			}
			else if (name == "RacunOdgovor")
			{
				Add(answer, "Jir", Guid.NewGuid().ToString());
			}
			Sign(res, answer);
			return res.OuterXml;
		}

		static void Error(XmlElement answer, string code, string message, ref int status)
		{
			XmlElement error = Add(Add(answer, "Greske", null), "Greska", null);
			Add(error, "SifraGreske", code);
			Add(error, "PorukaGreske", message);
			status = 500;
		}

		static XmlElement Add(XmlNode parent, string name, string text)
		{
			XmlElement e = parent.OwnerDocument.CreateElement("tns", name, Tns);
			if (text != null)
			{
				e.InnerText = text;
			}
			parent.AppendChild(e);
			return e;
		}

		static void Sign(XmlDocument doc, XmlElement answer)
		{
			SignedXml signed = new SignedXml(doc);
			signed.SigningKey = cert.PrivateKey;
			signed.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
			Reference reference = new Reference("#" + answer.GetAttribute("Id"));
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
			reference.AddTransform(new XmlDsigExcC14NTransform());
			signed.AddReference(reference);
			KeyInfo keyInfo = new KeyInfo();
			keyInfo.AddClause(new KeyInfoX509Data(cert));
			signed.KeyInfo = keyInfo;
			signed.ComputeSignature();
			answer.AppendChild(signed.GetXml());
		}
	}
}
