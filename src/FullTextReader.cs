/*
 * Reads a whole input file as text and converts its Croatian letters from the given code page to
 * the Unicode letter set. The constructor rejects a null or blank path before any file access.
 * Read failures are rewrapped as FiskException with a specific ErrorCodes value and the path in
 * the message, and the original exception is kept as the inner exception.
 */
using System;
using System.Text;
using System.IO;

namespace Fiskal
{
    class FullTextReader
    {
        string path;

        public FullTextReader(string path)
        {
            if (path == null)
                throw new ArgumentException("Parametar ne može biti null.", "path");

            if (path.Trim() == "")
                throw new ArgumentException("Parametar ne može biti prazan ili sadržavati samo whitespace.", "path");

            // The path is stored trimmed, so surrounding spaces in the argument never reach the
            // file system.
            this.path = path.Trim();
        }        
        
        /// <summary>
        /// Vraća objekt inicijaliziran ulaznim tekstualnim podacima.
        /// </summary>
        /// <exception cref="IOException">Čitanje podataka</exception>
        /// <exception cref="DirectoryNotFoundException">Datoteka nije pronađena.</exception>
        /// <exception cref="OutOfMemoryException">Nedovoljno memorije.</exception>
        public string ReadContent(string codepage)
        {
            try
            {
                // StreamReader decodes the file as UTF-8 here, ignoring byte order marks, so the
                // letter translation that follows works on decoded characters, not on raw bytes.
                using (TextReader tr = new StreamReader(path, false))
                {
                    // The empty target name selects the Unicode letter table in CodePageConverter.
                    return CodePageConverter.Convert(tr.ReadToEnd(), codepage, "");
                }
            }
            catch (ArgumentOutOfRangeException ax)
            {
                // The format places Int32.MaxValue in {0} and the path in {1}. The same text goes
                // both into the message and into the error list.
                FiskException fe = new FiskException(String.Format("Broj znakova u liniji datoteke '{1}' je veći od maksimuma, {0}.", Int32.MaxValue, path), ax);
                fe.AddError(ErrorCodes.LineTooLong, String.Format("Broj znakova u liniji datoteke '{1}' je veći od maksimuma, {0}.", Int32.MaxValue, path));
                throw fe;
            }
            catch (DirectoryNotFoundException dnf)
            {
                FiskException fe = new FiskException(String.Format("Direktorij '{0}' nije pronađen.", path), dnf);
                fe.AddError(ErrorCodes.DirectoryNotFound, String.Format("Direktorij '{0}' nije pronađen.", path));
                throw fe;
            }
            catch (FileNotFoundException fnf)
            {
                FiskException fe = new FiskException(String.Format("Datoteka '{0}' nije pronađena.", path), fnf);
                fe.AddError(ErrorCodes.FileNotFound, String.Format("Datoteka '{0}' nije pronađena.", path));
                throw fe;
            }
            catch (IOException io)
            {
                // Reached only by IOException types other than the two not-found cases above.
                // Those derive from IOException and are caught first, so they keep their own error
                // codes.
                FiskException fe = new FiskException(String.Format("Greška kod učitavanja datoteke '{0}'.", path), io);
                fe.AddError(ErrorCodes.IOError, String.Format("Greška kod učitavanja datoteke '{0}'.", path));
                throw fe;
            }
            catch (OutOfMemoryException oom)
            {
                FiskException fe = new FiskException(String.Format("Nedovoljno memorije za učitavanje datoteke '{0}'.", path), oom);
                fe.AddError(ErrorCodes.OutOfMemory, String.Format("Nedovoljno memorije za učitavanje datoteke '{0}'.", path));
                throw fe;
            }
        }
    }
}
