/*
 * Callback that resolves a context key, returning value and result by reference.
 */
namespace Common
{
	public delegate void ContextKeyResolver(string key, ref string value, ref bool result);
}
