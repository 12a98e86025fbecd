/*
 * Pool of render targets. GetRT hands out a provider by size and debug name, FreeRT takes one
 * back, and Clear empties the pool.
 */
using System;
using UnityEngine;

//-----------------------------------------------------------------
[ThreadSafe]
public interface IUnityRenderTargetPool
{
	[NoUnity]
	RenderTextureProvider GetRT(int width, int height, String dbgName);
	[NoUnity]
	void FreeRT(IRenderTextureProviderConrol renderTexture);
	[NoUnity]
	int RequestUniqueRTid();
	void Clear();
}
