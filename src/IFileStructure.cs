/*
 * Declares a contract for structures that sign and send themselves and expose their text content.
 */
namespace Fiskal
{
	interface IFileStructure
	{
		IFileStructure SignAndSend();

		string Content { get; }
	}
}
