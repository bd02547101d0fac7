using System.Collections.Generic;
using System.Text;

namespace Fiskal
{
	/// <summary>
	/// Transformira ulaz koji nema znanja o strukturi u ulaz oblika Dictionary&lt;string, string[]&gt;
	/// </summary>
	internal static class InputReformatter
	{
		#region Members
		private const string CommentMark = "#";
		private const char FirstLevelSplitter = '\n';
		private const char SecondLevelSplitter = ';';
		private const char EscapeCharacter = '\\';
		public const string RequiredDateTimeFormat = "dd.MM.yyyy HH:mm:ss";
		#endregion

		#region Comments handling
		/// <summary>
		/// Uklanja komentare iz ulazne datoteke
		/// </summary>
		/// <param name="fullfile">Ulazna datoteka</param>
		/// <returns>Inputfile bez komentara</returns>
		public static string[] RemoveComments(string[] fullfile)
		{
			// The first pass counts comments so the result array is sized exactly.
			int commentsQuantity = 0;
			foreach (string line in fullfile)
			{
				if (IsComment(line))
				{
					++commentsQuantity;
				}
			}
			int arrayCapacity = fullfile.Length - commentsQuantity;
			string[] retVal = new string[arrayCapacity];
			int index = 0;
			foreach (string line in fullfile)
			{
				if (!IsComment(line))
				{
					retVal[index++] = line;
				}
			}
			return retVal;
		}
		/// <summary>
		/// Pršla li reda s komentarom?
		/// </summary>
		/// <param name="line">Redak koji se ispituje</param>
		/// <returns>Istina ako je redak komentar</returns>
		private static bool IsComment(string line)
		{
			// Leading whitespace is ignored, so "  # x" counts as a comment.
			return line.Trim().StartsWith(CommentMark);
		}
		#endregion

		#region InputReformating
		/// <summary>
		/// Raščlanjuje ulaz u zasebne redove
		/// </summary>
		/// <param name="serializedstructure">Cjelokupan ulaz</param>
		/// <returns>Redovi inputa</returns>
		internal static string[] CreateLogicalParts(string serializedstructure)
		{
			// Only '\n' splits lines, so with "\r\n" input every line keeps a trailing '\r'. A
			// final newline yields an empty last element.
			return serializedstructure.Split(FirstLevelSplitter);
		}
		/// <summary>
		/// Sastavlja jedinice iz polja po elementima koji se odnose na istu
		/// </summary>
		/// <param name="logicalPart">Logički dio unutar jednog reda</param>
		/// <returns>Cijelokupan odgovarajući red inputa</returns>
		internal static string[] GetUnits(this string logicalPart)
		{
			List<string> result = new List<string>();
			// State 0 copies characters and splits on ';'. State 1 follows a backslash.
			int state = 0;
			StringBuilder currentField = new StringBuilder();
			foreach (char chr in logicalPart)
			{
				switch (state)
				{
					case 0:
						if (chr == EscapeCharacter)
						{
							state = 1;
							break;
						}
						if (chr == SecondLevelSplitter)
						{
							result.Add(currentField.ToString());
							currentField = new StringBuilder();
							break;
						}
						currentField.Append(chr);
						break;
					case 1:
						if (chr == EscapeCharacter)
						{
							currentField.Append(EscapeCharacter);
						}
						else
						{
							if (chr == SecondLevelSplitter)
							{
								currentField.Append(SecondLevelSplitter);
							}
							else
							{
								// An unknown escape keeps both characters, so "a\b" stays "a\b".
								// "\;" gives ';' and "\\" gives '\'.
								currentField.Append(EscapeCharacter);
								currentField.Append(chr);
							}
						}
						state = 0;
						break;
				}
			}
			// The last field is always added: "a;b;" gives ["a","b",""] and "" gives [""]. A lone
			// trailing backslash is dropped.
			result.Add(currentField.ToString());
			return result.ToArray();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Separator polja u logičkom dijelu ulaznog dokumenta
		/// </summary>
		internal static char FieldDelimiter
		{
			get
			{
				return SecondLevelSplitter;
			}
		}

		/// <summary>
		/// Escape znak nad separatorom polja
		/// </summary>
		internal static char EscapeChar
		{
			get
			{
				return EscapeCharacter;
			}
		}
		#endregion
	}
}
