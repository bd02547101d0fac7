/*
 * Declares a parameterless, void-returning delegate for simple event notifications.
 */
namespace Fiskal
{
	public delegate void SimpleEventHandler();
}
