using Xunit;

namespace Fiskal.Tests
{
    /// <summary>
    /// Runs that end before anything is sent.
    /// </summary>
    public class InputTests
    {
        [Theory]
        [InlineData("-x")]
        [InlineData("-t", "7")]
        [InlineData("-t", "1", "-i", "nema.txt")]
        public void BadArgumentsPrintUsageAndWriteCode24(params string[] args)
        {
            FiskalRun f = new FiskalRun();
            Assert.Equal(1, f.Run(args));
            Assert.Contains("Korištenje: Fiskal.exe -t [0|1] -i [naziv_datoteke]", f.Stdout);
            Assert.Equal(";\n24;Neispravni argumenti komandne linije.", f.Read("jir.txt"));
        }

        [Fact]
        public void ProductionWithoutLicenceIsRefused()
        {
            FiskalRun f = new FiskalRun().Write("racun.txt", "x");
            Assert.Equal(1, f.Run("-t", "1", "-i", "racun.txt", "-demo", "0"));
            Assert.Equal(";\n25;Nije dozvoljeno korištenje u produkcijske svrhe bez licence.", f.Read("jir.txt"));
        }

        [Fact]
        public void EmptyInputFile()
        {
            FiskalRun f = new FiskalRun().Write("racun.txt", " \n");
            Assert.Equal(1, f.Run("-t", "1", "-i", "racun.txt", "-o", "izlaz.txt"));
            Assert.Equal("\n1;Datoteka 'racun.txt' je prazna.", f.Read("izlaz.txt"));
        }

        [Theory]
        [InlineData("1", "a;b\nc\n",
            "23;Neispravan broj linija u ulaznoj datoteci (učitano 3, mora biti 5).\n")]
        [InlineData("1", "12345678903;1;13.12.2026 10:15:00;P;1;POS1;1;10.00;X;12345678903;0;;;;;\n\n\n\n",
            "19;Nepoznat način plaćanja 'X'.\n18;Neispravna vrijednost na polju 'NacinPlacanja (parametar 9)' u retku 1.\n")]
        [InlineData("1", "12345678903;1;13.12.2026 25:15:00;P;1;POS1;1;10.00;G;12345678903;0;;;;;\n\n\n\n",
            "16;Neispravan format datuma '13.12.2026 25:15:00'.\n18;Neispravna vrijednost na polju 'Datum (parametar 3)' u retku 1.\n")]
        [InlineData("0", "12345678903;POS1;8-16\n",
            "19;Linija 1 ulazne datoteke za poslovni prostor mora navesti 13 parametara.\n")]
        [InlineData("0", "12345678903;POS1;8-16;01.01.2027;Ilica;1;;10000;Zagreb;Zagreb;;;Kiosk\n",
            "21;Dozvoljeno je navoditi samo podatke za adresu, ili samo podatak o ostalim tipovima poslovnog prostora.\n")]
        public void InputErrorsAreWrittenWithTheirCodes(string type, string input, string errors)
        {
            FiskalRun f = new FiskalRun().Write("ulaz.txt", input);
            Assert.Equal(1, f.Run("-t", type, "-i", "ulaz.txt"));
            Assert.StartsWith(";\n" + errors + "\n  at ", f.Read("jir.txt"));
        }

        [Fact]
        public void CodePageIsConvertedOnInputAndOutput()
        {
            FiskalRun f = new FiskalRun().Write("racun.txt", "12345678903;1;13.12.2026 10:15:00;P;1;POS1;1;10.00;{;12345678903;0;;;;;\n\n\n\n");
            Assert.Equal(1, f.Run("-t", "1", "-i", "racun.txt", "-enc", "CP437CRO"));
            Assert.Contains("Nepoznat način plaćanja 'š'.", f.Stdout);
            Assert.Contains("19;Nepoznat na~in pla}anja '{'.", f.Read("jir.txt"));
        }

        [Fact]
        public void HistoryLogOfFailedRun()
        {
            FiskalRun f = new FiskalRun().Write("racun.txt", "12345678903;1;32.12.2026 10:15:00;P;1;POS1;1;10.00;G;1;0;;;;;\n\n\n\n");
            Assert.Equal(1, f.Run("-t", "1", "-i", "racun.txt", "-h", "history.log"));
            Assert.Matches("^[0-9-]+ [0-9:.]+ UTC Račun\n[0-9-]+ [0-9:.]+ UTC Greška ulaza Datum '32.12.2026 10:15:00' nije u ispravnom formatu. Zahtjevani format je 'dd.MM.yyyy HH:mm:ss'.\n$",
                f.Read("history.log"));
        }
    }
}
