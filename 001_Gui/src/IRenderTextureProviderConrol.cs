/*
 * Handle to a render texture provider: query it, name it for debugging, activate, deactivate or
 * destroy it.
 */
using UnityEngine;
using Common;

//------------------------------------------------------------------
public interface IRenderTextureProviderConrol
{
	RenderTextureProvider QueryProvider();
	void SetName(string dbgName);
	void Destroy();

	void Activate();
	void Deactivate();
}
