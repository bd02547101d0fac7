/*
 * Declares the query kinds, response modes and input file kinds as integer-backed enums.
 */
namespace Fiskal
{
	enum QueryType
	{
		Receipt = 0,
		Shop = 1,
		Echo = 2
	}

	enum ResponseTypes
	{
		RespondFull = 0,
		RespondExact = 1
	}

	enum InputFileType
	{
		Racun = 0,
		PoslovniProstor = 1,
		Echo = 2,
		None = 3
	}
}
