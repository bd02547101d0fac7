using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Fiskal
{
	class FiskSecurity
	{
		/// <summary>
		/// 	<para>Finds the first certificate in the My cert store that contains common name given in the parameter and returns it.</para>
		/// </summary>
		/// <param name="cn"></param>
		/// <returns></returns>
		public static X509Certificate2 FetchCertificate(string cn)
		{
			var certificate = default(X509Certificate2);

			X509Store my = new X509Store(StoreName.My, StoreLocation.CurrentUser);

			// OpenExistingOnly makes Open throw if the CurrentUser My store does not exist.
			my.Open(OpenFlags.OpenExistingOnly);

			foreach (X509Certificate2 mc in my.Certificates)
			{
				// This is a prefix match on the whole Subject, so CN must come first, and "Ana"
				// also matches "CN=Anabel". The first match in store order wins, and null is
				// returned when nothing matches.
				if (mc.Subject.StartsWith(string.Format("CN={0}", cn)))
				{
					certificate = mc;
					break;
				}

			}

			return certificate;
		}

	}
}
