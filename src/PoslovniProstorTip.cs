/*
 * Declares an internal integer-backed enum of three values numbered 0 to 2.
 */
namespace Fiskal
{
	internal enum PoslovniProstorTip
	{
		SAdresom = 0,
		BezAdrese = 1,
		Nijedan = 2
	}
}
