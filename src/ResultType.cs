/*
 * Classifies operation outcomes; ResponseStructure passes Success or ServerError to the history
 * log.
 */
namespace Fiskal
{
	enum ResultType
	{
		InputError = 0,
		ServerError = 1,
		TransferError = 2,
		CertificateError = 3,
		Success = 4
	}
}
