/*
 * Darkens the screen with centered 8192-unit color-fill quads that fade in over 0.2 s and fade out
 * after Undim. In OnUpdate, each plane pushes itself onto a shared static stack, and the first
 * plane to update in a frame clears that stack beforehand. In OnLateUpdate, the first plane to run
 * pops the last-pushed plane as master, then pops the rest as slaves. A dimmed slave's state is
 * one minus the master's, so it fades out as the master fades in. This relies on every OnUpdate of
 * a frame running before any OnLateUpdate.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Gui
{
	[TypeName("DimPlane")]
	public sealed class DimPlane : MaterialDrawer
	{
		#region Attribute
		public static readonly string MATERIAL = "Hidden/CustomColorFill";
		public static readonly string MATERIAL_COLOR = "color";
		public static readonly string MATERIAL_SCALE = "scale";
		public static readonly float TRANSITION_DURATION = 0.2f;
		public static readonly float SIZE = 8192.0f;
		public static readonly float ALPHA = 0.7f;
		
		public static readonly Color COLOR = new Color(0.0f, 0.0f, 0.0f, ALPHA);

		private static readonly Stack<DimPlane> dimPlanes = new Stack<DimPlane>();
		
		private static bool perFrameUpdateToggle = true;
		#endregion
		
		#region Utility
		private static float ComputeDimStateDelta()
		{
			return (Time.deltaTime / TRANSITION_DURATION);
		}

		private void SetMaterialOpacity(float opacity)
		{
			Color resultantColor = COLOR;
			resultantColor.a *= opacity;
			mMaterial.SetColor(MATERIAL_COLOR, resultantColor);

			// Convert.ToSingle on a bool gives 1 or 0, so the scale drops to 0 once opacity
			// reaches 0.
			float scale = Convert.ToSingle(opacity > 0.0f);
			mMaterial.SetFloat(MATERIAL_SCALE, scale);
		}

		private float TickMasterDimState()
		{
			var delta = ComputeDimStateDelta();
			
			if (dimmed)
			{
				dimState = Mathf.Clamp01(dimState + delta);
			}
			else
			{
				dimState = Mathf.Clamp01(dimState - delta);
			}

			// For example, at dimState 0.5 the opacity is 0.5/(1 - 0.35) ≈ 0.77, which is a final
			// alpha of about 0.54; dimState values of 0 and 1 map to 0 and 1.
			var opacity = dimState / (1.0f + (dimState - 1.0f) * ALPHA);
			SetMaterialOpacity(opacity);
			
			return dimState;
		}

		private void TickSlaveDimState(float masterDimState)
		{
			if (dimmed)
			{
				dimState = 1.0f - Mathf.Clamp01(masterDimState);
			}
			else
			{
				var delta = ComputeDimStateDelta();
				dimState = Mathf.Clamp01(dimState - delta);
			}

			var opacity = dimState;
			SetMaterialOpacity(opacity);
		}
		#endregion

		#region Dispatch
		private void OnPerInstanceUpdate()
		{
			dimPlanes.Push(this);
		}
		
		private void OnPerInstanceLateUpdate()
		{

		}

		private static void OnPerFrameUpdate()
		{
			if (dimPlanes.Count > 0)
			{
				dimPlanes.Clear();
			}
		}
		
		private static void OnPerFrameLateUpdate()
		{
			if (dimPlanes.Count > 0)
			{
				float masterDimState = dimPlanes.Pop().TickMasterDimState();

				while (dimPlanes.Count > 0)
				{
					dimPlanes.Pop().TickSlaveDimState(masterDimState);
				}
			}
		}
		#endregion

		#region Implementation
		protected override void _OnConstructed()
		{
			mShaderName = MATERIAL;
			
			base._OnConstructed();

			VertAnchor = WidgetVertAnchor.Center;
			HorzAnchor = WidgetHorzAnchor.Center;
			
			Width = SIZE;
			Height = SIZE;
		}

		public override void OnUpdate(float deltaTime)
		{
			base.OnUpdate(deltaTime);
			
			if (perFrameUpdateToggle)
			{
				// The static toggle lets the per-frame step run once per frame, for whichever
				// plane updates first.
				perFrameUpdateToggle = false;
				OnPerFrameUpdate();
			}

			OnPerInstanceUpdate();
		}

		public override void OnLateUpdate()
		{
			base.OnLateUpdate();
			
			if (!perFrameUpdateToggle)
			{
				perFrameUpdateToggle = true;
				OnPerFrameLateUpdate();
			}

			OnPerInstanceLateUpdate();
		}
		#endregion

		#region Methods
		public void Undim()
		{
			dimmed = false;
		}
		#endregion

		#region Fields
		private float dimState;
		private bool dimmed = true;
		#endregion
	}
}
