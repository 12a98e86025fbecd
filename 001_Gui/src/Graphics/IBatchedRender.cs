/*
 * Batched geometry buffer. Callers request integer geometry IDs, fill each ID with an image rect
 * list or a fill rect, and set its color, transform and clipping. PlaceAfter sets the draw order
 * between IDs. Draw then renders the whole buffer, and FreeGeometryId releases an ID. Every member
 * except Draw carries NoUnity.
 */
using System.Collections.Generic;
using Animations;
using GameUtils;
using Logic;
using UnityEngine;
using Graphics;

namespace Graphics
{
	//
	// Provides access to batched render for the client-side.
	//
	public interface IBatchedRender
	{
		[NoUnity]
		bool Enabled { get; set; }

		/// <summary>
		/// Количество геометрий в буфере
		/// </summary>
		[NoUnity]
		int GeometriesNumber();

		/// <summary>
		/// Request geometry ID.
		/// </summary>
		/// <returns>Geometry ID.</returns>
		[NoUnity]
		int RequestGeometryId(bool bNeedToBatch, string sDbgInfo);

		[NoUnity]
		bool FreeGeometryId(int nGeometryId);

		[NoUnity]
		void PlaceAfter(int nGeometryId, int nPrevGeometryId);
		
		/// <summary>
		/// Each fill call also takes a bounding box for the geometry.
		/// </summary>
		[NoUnity]
		void SetImageRectList(int nGeometryId, List<ImageRect> theList, Geom2d.Rect theBBox);

		[NoUnity]
		void SetFillRect(int nGeometryId, Geom2d.Rect theRect, Color theColor, MaterialHolder customMaterial, Geom2d.Rect theBBox);


		[NoUnity]
		void SetEmpty(int nGeometryId);

		[NoUnity]
		void AdjustColor(int nGeometryId, Color color);

		[NoUnity]
		Color GetColorModifier(int nGeometryId);

		[NoUnity]
		void SetColor(int nGeometryId, Color color);

		[NoUnity]
		void ClearTransformation(int nGeometryId);

		[NoUnity]
		void Translate(int nGeometryId, Geom2d.Vector shift);
		/// <summary>
		/// The matrix is passed by ref; ClearTransformation resets what was applied.
		/// </summary>
		[NoUnity]
		void ApplyTransformation(int nGeometryId, ref Matrix2D mTransform);

		[NoUnity]
		void SetClipping(int nGeometryId, Geom2d.Rect rect);

		[NoUnity]
		int GetSubgeometriesNumber(int nGeometryId);
		
		[NoUnity]
		bool EligibleForBatching(int nGeometryId);

		[NoUnity]
		void RefreshGeometry();

		/// <summary>
		/// Render whole buffer.
		/// </summary>
		void Draw(Rect clipRect, Matrix2D userTransform, Color userColor, BatchedRender.RenderOptions rOptions);

		[NoUnity]
		void Clear();
	}
}
