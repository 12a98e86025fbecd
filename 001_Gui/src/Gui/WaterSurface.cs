/*
 * Draws the water mesh with a GUI water shader that blends two scrolling textures. The textures
 * are loaded before base construction. After the mesh is set, the shared material is swapped for a
 * pooled instance of the shader and given the textures, the scale and the velocity. Both textures
 * are released on destroy.
 */
using Graphics;
using UnityEngine;

namespace Gui
{
	[TypeName("WaterSurface")]
	internal class WaterSurface : MeshWidget, IStaticGeometrySource
	{
		private Graphics.Image water1;
		private Graphics.Image water2;
		
		protected override void _OnConstructed()
		{
			water1 = ResourceManager.Singleton.GetImage("textures/water");
			water2 = ResourceManager.Singleton.GetImage("textures/water2");

			base._OnConstructed();
			
			Mesh = "water";
			
			Bounds meshBounds = Geometry.Bounds;
			
			string shaderName = "Hidden/GuiWater";
			if (!UnityMaterialPool.IsRegistrated(shaderName))
			{
				// The shader's material is registered once, and later instances reuse the
				// registered entry.
				UnityMaterialPool.RegistrateMaterial(new Material(Shader.Find(shaderName)));
			}
			Geometry.ReplaceSharedMaterial(UnityMaterialPool.Create(shaderName));

			Geometry.CustomMaterial.SetTexture("Water", water1.Texture);
			Geometry.CustomMaterial.SetTexture("Water2", water2.Texture);
			// The scale divides by the mesh bounds. For a mesh 600 wide, the X scale is 60/600 =
			// 0.1.
			Geometry.CustomMaterial.SetVector("Scale", new UnityEngine.Vector4(60.0f / meshBounds.size.x, 40.0f / meshBounds.size.y));
			Geometry.CustomMaterial.SetVector("Velocity", new UnityEngine.Vector4(-0.5f, 0.5f));
		}
		
		protected override void _OnDestroy()
		{
			base._OnDestroy();
			
			// The images are released only after the base widget has been destroyed.
			water1.Release();
			water2.Release();
		}
	}
}
