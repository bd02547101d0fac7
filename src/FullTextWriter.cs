/*
 * Writes a string to a file, replacing any existing content, after passing it through
 * CodePageConverter with the given code page. Null arguments and a blank path are rejected with
 * argument exceptions before the file is touched. File-system exceptions thrown while opening or
 * writing are wrapped in a FiskException that carries a matching ErrorCodes value, a message with
 * the path and the original exception as inner exception.
 */
using System;
using System.IO;
using System.Security;
using System.Text;

namespace Fiskal
{
	static class FullTextWriter
	{
		public static void Write(string path, string fileContent,string codepage)
		{
			if (path == null)
			{
				throw new ArgumentNullException(
					"path", "Parametar ne može biti null.");
			}
			if (fileContent == null)
			{
				throw new ArgumentNullException(
					"fileContent", "Parametar ne može biti null.");
			}
			if (codepage == null)
			{
				throw new ArgumentNullException(
					"codepage", "Parametar ne može biti null.");
			}
			// Trimming catches whitespace-only paths, so "   " is rejected here as well as "".
			if (path.Trim() == "")
			{
				throw new ArgumentException(
					"Parametar ne može biti prazan ili sadržavati samo whitespace.", "path");
			}

			try
			{
				// The false argument truncates an existing file instead of appending. The using
				// block disposes the writer, flushing the converted text, even when Write throws.
				using (TextWriter writer = new StreamWriter(path, false))
				{
					writer.Write(CodePageConverter.Convert(fileContent, "", codepage));
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				FiskException exc = new FiskException(
					string.Format("Pristup datoteci '{0}' nije dozvoljen.", path), ex);
				exc.AddError(ErrorCodes.UnauthorizedAccess,
					string.Format("Pristup datoteci '{0}' nije dozvoljen.",path));

				throw exc;
			}
			catch (ArgumentException ex)
			{
				FiskException exc = new FiskException(
					string.Format("Path ne može biti sistemski uređaj '{0}'.", path), ex);

				exc.AddError(ErrorCodes.InvalidPath,
					string.Format("Path ne može biti sistemski uređaj '{0}'.",path));

				throw exc;
			}
			catch (DirectoryNotFoundException ex)
			{
				FiskException exc = new FiskException(
					string.Format("Direktorij '{0}' nije pronađen.", path), ex);

				exc.AddError(ErrorCodes.DirectoryNotFound,
					string.Format("Direktorij '{0}' nije pronađen.", path));

				throw exc;
			}
			catch (PathTooLongException ex)
			{
				FiskException exc = new FiskException(
					string.Format("Putanja do datoteke je predugačka."), ex);

				exc.AddError(ErrorCodes.PathTooLong,
					string.Format("Putanja do datoteke je predugačka."));

				throw exc;
			}
			catch (IOException ex)
			{
				// DirectoryNotFoundException and PathTooLongException derive from IOException, so
				// their handlers must stay above this one; this branch gets the remaining I/O
				// failures.
				FiskException exc = new FiskException(
					string.Format("Greška kod učitavanja datoteke '{0}'.", path), ex);

				exc.AddError(ErrorCodes.IOError,
					string.Format("Greška kod učitavanja datoteke '{0}'.",path));

				throw exc;
			}
			catch (SecurityException ex)
			{
				FiskException exc = new FiskException(
					string.Format("Nema dozvole za pristup datoteci '{0}'.", path), ex);

				exc.AddError(ErrorCodes.InsufficientPermissions,
					string.Format("Nema dozvole za pristup datoteci '{0}'.",path));

				throw exc;
			}
		}
	}
}
