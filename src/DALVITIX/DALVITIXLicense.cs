/*
 * Decides whether a license is present. It loads a certificate from a file named after the entry
 * executable, hashes the certificate's issuer name with MD5, and requires the lowercase hex digest
 * to equal a fixed value and the certificate's expiry to fall after today.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace DALVITIX
{
    class DALVITIXLicense
    {
        public static bool HaveValidLicense()
        {
            // The license sits beside the executable with only the extension swapped, so
            // Fiskal.exe looks for Fiskal.license in the same folder.
            string licensefile = Path.ChangeExtension(Assembly.GetEntryAssembly().Location, "license");
            string issuer = "";

            if (!File.Exists(licensefile))
                return false;

            X509Certificate cert = new X509Certificate(licensefile);
            
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] md5 = md5Hash.ComputeHash(Encoding.ASCII.GetBytes(cert.Issuer));
                StringBuilder sBuilder = new StringBuilder();

                foreach (byte md in md5)
                {
                    // Each byte becomes two lowercase hex digits, giving a 32-character string
                    // that is compared as text below.
                    sBuilder.Append(md.ToString("x2"));
                }

                issuer = sBuilder.ToString();
            }

            DateTime dt = DateTime.Parse(cert.GetExpirationDateString());

            return issuer == "f82905f212600a8f9a1f811a8772a4ca" && dt > DateTime.Today;
        }
    }
}
