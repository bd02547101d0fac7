/*
 * Lists numbered error codes from 0 for no error up to 26, covering file and path access, server
 * communication, signatures and certificates, input parsing, arguments and usage.
 */
namespace Fiskal
{
	enum ErrorCodes
	{
		NoError = 0,
		LineTooLong = 1,
		DirectoryNotFound = 2,
		FileNotFound = 3,
		IOError = 4,
		OutOfMemory = 5,
		UnauthorizedAccess = 6,
		InvalidPath = 7,
		PathTooLong = 8,
		InsufficientPermissions = 9,
		CommunicationFault = 10,
		ServerError = 11,
		NoSignature = 12,
		NoCertificate = 13,
		InvalidSignature = 14,
		NoResponse = 15,
		InvalidDateFormat = 16,
		InvalidNumberFormat = 17,
		InvalidFieldValue = 18,
		InvalidData = 19,
		InvalidRowValues = 20,
		InvalidRequest = 21,
		Other = 22,
		IncorrectLineCount = 23,
		InvalidArguments = 24,
		UnauthorizedUsage = 25,
		ApplicationError = 26
	}
}
