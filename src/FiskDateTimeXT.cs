using System;
namespace Fiskal
{
	/// <summary>
	/// Proširenja klase DateTime vezano na metode za formatiranje vremena u Fiskal datoteci
	/// </summary>
	static class FiskDateTimeXT
	{
		/// <summary>
		/// Metoda za formatiranje vremena u Fiskal formatu
		/// </summary>
		/// <param name="dt">Datum i vrijeme koje se formatira</param>
		/// <returns>Stringovni zapis datuma i vremena</returns>
		public static string GetFiskDateTime(this DateTime dt)
		{
			// Day and month are two digits and T is literal. ':' becomes the current culture's
			// time separator.
			return dt.ToString("dd.MM.yyyy'T'HH:mm:ss");
		}
	}
}
