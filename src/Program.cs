/*
 * Command-line entry point. It checks the license, parses the arguments, reads the input file, has
 * the structure for the file type sign and send it, and writes the resulting Content to the output
 * file. Argument and license errors are written to jir.txt in CP1250. Empty input and exceptions
 * go to the output file named in the arguments, or to jir.txt when argument parsing failed. Every
 * failure is also printed on the console and ends in exit code 1. The text gathered in the static
 * HistoryLog is appended to the history file whenever one was named, whether or not the run
 * succeeded.
 */
using System;
using System.Diagnostics;
using DALVITIX;
using System.Reflection;
using Fiskal.Logs;
using System.IO;

namespace Fiskal
{
    static class Program
    {
        /// <summary>
        /// Passed to the ErrorLog created at the start of Main.
        /// </summary>
        const string LogFile = "FiskLog.LOG";
        static ErrorLog errLog;        

        [STAThread]
        static void Main(string[] args)
        {
            #region Parametri
            // The license state is pushed into ArgumentParser before parsing, and without a
            // license, demo mode becomes the default.
            bool haveLicense = DALVITIXLicense.HaveValidLicense();
            ArgumentParser.HaveLicense = haveLicense;
            ArgumentParser.DefaultDemo = !haveLicense;

            bool err = false;

            ArgumentParser arguments = null;
            try
            {
                // A parsing error only prints the message and sets err. arguments then stays null,
                // which the next block treats as invalid usage and reports in jir.txt.
                arguments = new ArgumentParser(args);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                err = true;
            }
            #endregion                        

            // Code page used for jir.txt whenever no parsed code page is available.
            const string CPage = "CP1250";

            try
            {
                errLog = new ErrorLog(LogFile);

                if (arguments != null && arguments.IsValid)                    
                {
                    // provjera licence
                    if (!ArgumentParser.HaveLicense && !arguments.Demo)
                    {
                        Console.WriteLine("Nedozvoljeno korištenje.");
                        // The output text is an empty first field, a line break, then
                        // '<code>;<message>' with the numeric UnauthorizedUsage code.
                        string outputLine = String.Format(";{0}{1};Nije dozvoljeno korištenje u produkcijske svrhe bez licence.", Environment.NewLine, (int)ErrorCodes.UnauthorizedUsage);
                        FullTextWriter.Write("jir.txt", outputLine, CPage);
                        err = true;
                    }


                    if (!err)
                    {
                        // Demo and Timeout are static on XMLSigner, so they are set before any
                        // structure sends a request.
                        XMLSigner.Demo = arguments.Demo;
                        XMLSigner.Timeout = arguments.Timeout;

                        // 1. Ucitati kompletan argument.InputFileName
                        FullTextReader f = new FullTextReader(arguments.InputFileName);
                        // Croatian letters are converted from arguments.CodePage into the Unicode
                        // letters before parsing.
                        string filecontents = f.ReadContent(arguments.CodePage);

                        // A file of only whitespace is reported with error code 1 in the output
                        // file instead of being parsed.
                        if (filecontents != null && filecontents.Trim() != "")
                        {
                            #region Sign and Send
                            IFileStructure fs = FileStructureFactory.Create(arguments.InputFileType, filecontents, arguments.CertificateName, arguments.Timeout);
                            // The structure returned by SignAndSend, not fs itself, supplies the
                            // Content that is written out.
                            IFileStructure result = fs.SignAndSend();
                            #endregion

                            #region Content to file                                                        
                            FullTextWriter.Write(arguments.OutputFileName, result.Content, arguments.CodePage);
                            #endregion
                        }
                        else
                        {
                            Console.WriteLine("Datoteka '{0}' je prazna.", arguments.InputFileName);
                            string outputLine = String.Format("{0}1;Datoteka '{1}' je prazna.", Environment.NewLine, arguments.InputFileName);
                            FullTextWriter.Write(arguments.OutputFileName, outputLine, arguments.CodePage);
                            err = true;
                        }

                    }
                }
                else
                {
                    Console.WriteLine("Korištenje: {0} -t [0|1] -i [naziv_datoteke]", ApplicationName);
                    string outputLine = String.Format(";{0}{1};Neispravni argumenti komandne linije.", Environment.NewLine, (int)ErrorCodes.InvalidArguments);
                    FullTextWriter.Write("jir.txt", outputLine, CPage);
                    err = true;
                }
            }
            catch (FiskException fe)
            {
                Console.WriteLine(fe.Message);
                // The text is fe.OutputParameters first, then fe.Errors and the stack trace, each
                // on its own line.
                string outputLine = string.Format("{3}{0}{1}{0}{2}",
                    Environment.NewLine, fe.Errors, fe.StackTrace, fe.OutputParameters);
                FullTextWriter.Write(arguments != null ? arguments.OutputFileName : "jir.txt", outputLine, arguments != null ? arguments.CodePage : CPage);
                err = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Gives an empty first field, then the ApplicationError code with the message,
                // then the serialized ErrLog (empty if it was never created) and the stack trace
                // on separate lines.
                string outputLine = String.Format(";{0}{4};{1}{0}{2}{0}{3}.", Environment.NewLine, 
                    e.Message, (Program.ErrLog != null ? Program.ErrLog.SerializeLog() : ""), e.StackTrace, (int)ErrorCodes.ApplicationError);
                FullTextWriter.Write(arguments != null ? arguments.OutputFileName : "jir.txt", outputLine, arguments != null ? arguments.CodePage : CPage);
                err = true;
            }            

            #region History log
            // Reached after both success and failure, so a history record is appended whenever a
            // history file was named. The StreamWriter's append flag keeps earlier records.
            if (arguments != null && arguments.HistoryLog != null)
            {
                try
                {
                    using (TextWriter tw = new StreamWriter(arguments.HistoryLog, true))
                    {
                        tw.Write(HistoryLog.OutputText);                        
                    }
                }
                catch (Exception e)
                {
                    // A failure here only prints and sets err, and the output file already written
                    // stays as it is.
                    Console.WriteLine(string.Format("Greška kod zapisivanja history loga: {0}", e.Message));
                    err = true;
                }
            }
            #endregion

            // A run without errors returns from Main normally. Any error path, including a failed
            // history write, exits with code 1.
            if (err)
                Environment.Exit(1);
        }

        static string ApplicationName
        {
            get
            {
                // CodeBase is a file URI, and Path.GetFileName keeps only the part after the last
                // separator, giving the executable's file name for the usage line.
                string assemblyName = Assembly.GetExecutingAssembly().CodeBase;
                string s = Path.GetFileName(assemblyName);
                return s;
            }
        }

        /// <summary>
        /// Read by the generic exception handler in Main, and null if the ErrorLog constructor did
        /// not complete.
        /// </summary>
        internal static ErrorLog ErrLog
        {
            get { return errLog; }
        }
    }
}
