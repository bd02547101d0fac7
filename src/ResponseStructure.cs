/*
 * Turns a CIS server response, or text passed in unchanged, into delimited text output and records
 * the outcome on the history log's second line. The node constructor stores the protection code
 * and the XML node, then parses the header, the error list and the Jir element once. Content later
 * builds its text from the fields that parsing filled. With unchanged text, Content returns that
 * text as it is and parsing never runs. GetResponse hands back the stored node.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Fiskal.Logs;
using System.Xml;

namespace Fiskal
{
	internal class ResponseStructure : OutputStructure, IFileStructure
	{
		#region Fields

		private XmlNode xd;
		/// <summary>
		/// Only the exact-content constructor sets this, and it stays null otherwise; while it is
		/// null, Content builds its text from the parsed fields.
		/// </summary>
		private string content = null;

		private string responseguid = "";
		/// <summary>
		/// Holds pairs of error code and description, or a single pair of "0" and the Jir value on
		/// success.
		/// </summary>
		private List<KeyValuePair<string, string>> erresponse = new List<KeyValuePair<string, string>>();

		#endregion

		#region Constructors

		/// <summary>
		/// 	<para>Constructor for respond exact request.</para>
		/// </summary>
		/// <param name="exactcontent"></param>
		public ResponseStructure(string exactcontent)
		{
			content = exactcontent;
			HistoryLog.SetSecondLine(ResultType.Success, null);
		}

		/// <summary>
		/// 	<para>Constructor for respond full request.</para>
		/// </summary>
		/// <param name="xn"></param>
		/// <param name="zki"></param>
		public ResponseStructure(XmlNode xn, string zki)
		{
			this.ProtectionCode = zki;
			this.xd = xn;
			ParseNode();
		}

		#endregion

		#region Properties

		public override string Content
		{
			get
			{
				if (content == null)
				{
					StringBuilder sb = new StringBuilder();
					// The first line is the message id, a delimiter and the protection code. Each
					// stored pair then follows on its own line as key, delimiter and value.
					sb.Append(responseguid);
					sb.Append(InputReformatter.FieldDelimiter);
					sb.Append(ProtectionCode);
					sb.Append(Environment.NewLine);
					foreach (KeyValuePair<string, string> kvp in erresponse)
					{
						sb.Append(kvp.Key);
						sb.Append(InputReformatter.FieldDelimiter);
						sb.Append(kvp.Value);
						sb.Append(Environment.NewLine);
					}
					return sb.ToString();
				}
				return content;
			}
			// Assigned values are discarded, so the text can only come from the constructors.
			protected set { return; }
		}
		#endregion

		#region Private methods

		private void ParseNode()
		{
			if (xd != null)
			{
				XmlNodeList nl_header = ((XmlElement)xd).GetElementsByTagName("tns:Zaglavlje");
				XmlNodeList nl_errors = ((XmlElement)xd).GetElementsByTagName("tns:Greske");
				XmlNodeList nl_jir = ((XmlElement)xd).GetElementsByTagName("tns:Jir");

				string datetimestr = "";

				if (nl_header.Count > 0)
				{
					XmlNodeList nl_responseGuid = ((XmlElement)nl_header[0]).GetElementsByTagName("tns:IdPoruke");
					if (nl_responseGuid.Count > 0)
					{
						responseguid = nl_responseGuid[0].FirstChild.Value;
					}
					XmlNodeList nl_datetimestr = ((XmlElement)nl_header[0]).GetElementsByTagName("tns:DatumVrijeme");
					if (nl_datetimestr.Count > 0)
					{
						datetimestr = nl_datetimestr[0].FirstChild.Value;
					}
				}

				// When a Greske element exists, it takes precedence over Jir. If that element
				// contains no Greska children, no pair is added and the second log line is not
				// set.
				if (nl_errors.Count > 0)
				{
					XmlNodeList nl_error = ((XmlElement)nl_errors[0]).GetElementsByTagName("tns:Greska");
					if (nl_error.Count > 0)
					{
						foreach (XmlElement xe in nl_error)
						{
							string errorcode = xe["tns:SifraGreske"].FirstChild.Value;
							string errordesc = xe["tns:PorukaGreske"].FirstChild.Value;
							erresponse.Add(new KeyValuePair<string, string>(errorcode, errordesc));
						}

						// Only the first error's code and description are written to the log.
						HistoryLog.SetSecondLine(ResultType.ServerError, string.Format("{0} {1}", erresponse[0].Key, erresponse[0].Value));

					}
				}
				else
				{
					if (nl_jir.Count > 0)
					{
						erresponse.Add(new KeyValuePair<string, string>("0", nl_jir[0].FirstChild.Value));
						HistoryLog.SetSecondLine(ResultType.Success, string.Format("{0} {1} {2}", datetimestr, this.ProtectionCode, nl_jir[0].FirstChild.Value));
					}
					else
					{
						HistoryLog.SetSecondLine(ResultType.Success, string.Format("{0}", datetimestr));
					}
				}
			}
		}

		protected override XmlNode GetResponse(string cn)
		{
			return xd;
		}
		#endregion
	}
}
