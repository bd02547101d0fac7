/*
 * Supplies the extension-method marker attribute in its standard namespace, restricted to methods
 * and allowed only once.
 */
namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple=false, Inherited=false)]
	public class ExtensionAttribute: Attribute {}
}
