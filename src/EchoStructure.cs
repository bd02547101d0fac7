/*
 * Handles an echo request. The raw input text is kept verbatim, both as the request body and as
 * the result Content. It is sent through XMLSigner.PosaljiEcho, and the tns:EchoResponse element
 * is unwrapped from the SOAP body of the reply. GetResponse, ResponseType and ExtractExactResponse
 * override OutputStructure members, and with RespondExact the reply node is read by
 * ExtractExactResponse. The shared HistoryLog gets its first line in the constructor and a
 * transfer-error second line when sending yields no reply at all.
 */
using System.Xml;
using DALVITIX;

namespace Fiskal
{
    internal class EchoStructure : OutputStructure, IFileStructure 
    {
        string serializedstructure;

        public EchoStructure(string serializedstructure, string cn)
            : base(serializedstructure, cn)
        {
            this.serializedstructure = serializedstructure;
            HistoryLog.SetFirstLine(QueryType.Echo, null);
        }

        #region IFileStructure Members

        public override string Content
        {
            get
            {
                return serializedstructure;
            }
            // The setter does nothing, so Content always returns the original input text, whatever
            // is assigned to it.
            protected set
            {
            }
        }

        #endregion

        #region Sign and Send

        #region Calculations

        protected override XmlNode GetResponse(string cn)
        {
            // Slanje data message-a
            // 1. Poslati request
            XMLSigner r = new XMLSigner();
            System.Xml.XmlDocument xml_response = null;
            try
            {
                xml_response = r.PosaljiEcho(this);
            }
            catch (FiskException fe)
            {
                // After a FiskException, an error reply kept by the signer in OdgovorGreska is
                // still unpacked like a normal reply. Only when no reply exists is the failure
                // logged with the timeout value and rethrown.
                xml_response = r.OdgovorGreska;
                if (xml_response == null)
                {
                    HistoryLog.SetSecondLine(ResultType.TransferError,
                        string.Format("{0} {1}", XMLSigner.Timeout, fe.Message));
                    throw;
                }
            }
            

            // A send that returns null without throwing is reported the same way as a missing
            // reply.
            if (xml_response != null)
            {
                // 3. Otpakirati response
                System.Xml.XmlNodeList body = RemoveSoapEnvelope(xml_response);
                System.Xml.XmlNode solution = GetNodeByName("soap:Body", body);
                solution = GetNodeByName("tns:EchoResponse", solution.ChildNodes);

                return solution;
            }
            else
            {
                FiskException fe = new FiskException("Server nije odgovorio.");
                fe.AddError(ErrorCodes.NoResponse, "Server nije odgovorio.");
                HistoryLog.SetSecondLine(ResultType.TransferError,
                    string.Format("{0} {1}", XMLSigner.Timeout, fe.Message));
                throw fe;
            }
        }

        internal string GetXML()
        {
            // Content is placed between the tags without escaping, so the input text must already
            // be valid XML content for the EchoRequest element.
            return string.Format(@"<tns:EchoRequest xmlns:tns=""http://www.apis-it.hr/fin/2012/types/f73"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xsi:schemaLocation=""http://www.apisit.hr/fin/2012/types/f73/FiskalizacijaSchema.xsd"">{0}</tns:EchoRequest>", Content);
        }
        #endregion

        #region Response
        public override ResponseTypes ResponseType
        {
            get
            {                
                return ResponseTypes.RespondExact;
            }
        }

        protected override string ExtractExactResponse(System.Xml.XmlNode xd)
        {
            string response = "";
            // tns:EchoResponse
            if (xd != null && xd.Name == "tns:EchoResponse")
            {
                // InnerText joins all text under the element. Any other node, or null, yields an
                // empty string.
                response = xd.InnerText;
            }

            return response;
        }
        #endregion        
        #endregion
    }
}
