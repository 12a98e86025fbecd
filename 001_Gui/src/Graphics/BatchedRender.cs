using System;
using System.Collections.Generic;

using UnityEngine;
using Animations;
using System.Diagnostics;
using Geom2d;
using Rect = Geom2d.Rect;

namespace Graphics
{
    public class BatchedRender : IBatchedRender
    {
        public interface IInternalRender
        {
            [NoUnity]
            void Prepare();
            void Draw(Rect clipRect, Matrix2D userTransform, Color userColor, RenderOptions rOptions, Matrix2D unitSquareTransform);            
        }

        private const string sFillShaderName = @"Hidden/GuiFill";
        private const string sTexturedShaderName = @"Hidden/GuiTextured";
        private const string sTextShaderName = @"Hidden/GuiText";
        private const string sClampedFillShaderName = @"Hidden/GuiFill-Clamp";
        private const string sClampedTexturedShaderName = @"Hidden/GuiTextured-Clamp";
        private const string sClampedTextShaderName = @"Hidden/GuiText-Clamp";

        private static bool bInitialized = false;

        public enum RenderOptions
        {
            NORMAL = 0,
            GEOMETRY_BORDER = 1,
            BBOX_BORDER = 2,
            INVALIDATED = 4,
            COLORIZE = 8,
            CULL_INVISIBLE = 16,
        }
        private int nFrameId = 0;
        public bool Enabled { get; set; }
        public static bool RearrangeGeometry = true;

        private IndexedList<Geometry> vGeometryList = new IndexedList<Geometry>();
        private IndexedList<Batch>    vBatchesList  = new IndexedList<Batch>();

        public BatchedRender ()
        {
            Enabled = true;
        }

        public static void Initialize()
        {
            if( !bInitialized )
            {
                Material texturedMaterial = new Material( Shader.Find( sTexturedShaderName ) );
                Material fillMaterial = new Material( Shader.Find( sFillShaderName ) );
                Material textMaterial = new Material( Shader.Find( sTextShaderName ) );
                Material clampedTexturedMaterial = new Material( Shader.Find( sClampedTexturedShaderName ) );
                Material clampedFillMaterial = new Material( Shader.Find( sClampedFillShaderName ) );
                Material clampedTextMaterial = new Material( Shader.Find( sClampedTextShaderName ) );
                
                UnityMaterialPool.RegistrateMaterial( texturedMaterial );
                UnityMaterialPool.RegistrateMaterial( fillMaterial );
                UnityMaterialPool.RegistrateMaterial( textMaterial );
                UnityMaterialPool.RegistrateMaterial( clampedTexturedMaterial );
                UnityMaterialPool.RegistrateMaterial( clampedFillMaterial );
                UnityMaterialPool.RegistrateMaterial( clampedTextMaterial );

                bInitialized = true;
            }
        }

        public int GeometriesNumber()
        {
            return vGeometryList.Count();    
        }

        public int RequestGeometryId( bool bNeedToBatch, string sDbgInfo )
        {
            Geometry newGeometry = new Geometry( vBatchesList, vGeometryList );
            int nGeometryId = vGeometryList.AddLast( newGeometry );
            newGeometry.Init( nGeometryId, bNeedToBatch, sDbgInfo );
            return nGeometryId;
        }

        public bool FreeGeometryId( int nGeometryId )
        {
            if( nGeometryId != -1 )
            {
                vGeometryList[nGeometryId].DeInit();
                vGeometryList.Remove( nGeometryId );
                return true;
            }
            return false;
        }

        public void PlaceAfter( int nGeometryId, int nPrevGeometryId )
        {
            int nCurrentPrevId = vGeometryList.Previous( nGeometryId );
            if( nCurrentPrevId != nPrevGeometryId )
            {
                vGeometryList[nGeometryId].PlaceAfter( nPrevGeometryId );
                vGeometryList.MoveAfter( nGeometryId, nPrevGeometryId );
            }
#if SELF_CHECK
            SelfCheck();
#endif
        }

        public void         SetImageRectList( int nGeometryId, List<ImageRect> theList, Rect theBBox )
        {
            List<List<ImageRect>> splittedList = SplitRectList( theList );

            // split requests
            List<MeshSource> imageGeometry = new List<MeshSource>();
            for (int index = 0, count = splittedList.Count; index < count; ++index )
            {
                imageGeometry.AddRange( ProcessRectList( splittedList[index] ) );
            }

            // keep source textures alive
            List<ITextureRect> keepAliveList = new List<ITextureRect>();
            for( int i = 0; i < theList.Count; ++i )
                if( theList[i].texture != null )
                    keepAliveList.Add( theList[i].texture.AddRef() );
                
            vGeometryList[nGeometryId].SetGeometry( imageGeometry, keepAliveList, theBBox );
#if SELF_CHECK
            SelfCheck();
#endif
        }

        public void         SetFillRect( int nGeometryId, Rect theRect, Color theColor, MaterialHolder customMaterial, Rect theBBox )
        {
            Vertex6[] vQuad = ArrayPool.Instance.Allocate<Vertex6>(4);
            vQuad[0].Set( theRect.pt00,     0, theColor, 0, 1 );
            vQuad[3].Set( theRect.Pt10 ,    0, theColor, 0, 0 );
            vQuad[2].Set( theRect.pt11 ,    0, theColor, 1, 0 );
            vQuad[1].Set( theRect.Pt01 ,    0, theColor, 1, 1 );

            MeshSource mhQuad = new MeshSource();
            mhQuad.customMaterial = customMaterial;
            mhQuad.mainColor = theColor;
            mhQuad.texture = null;
            mhQuad.vVertices = ArrayPool.Instance.Allocate<Vector3>(4);
            mhQuad.vUV = ArrayPool.Instance.Allocate<Vector2>(4);
            mhQuad.vClipCoefficients = ArrayPool.Instance.Allocate<Vector2>(4);

            for( int nVert = 0; nVert < 4; ++nVert )
            {
                mhQuad.vVertices[nVert] = new Vector3( vQuad[nVert].x, vQuad[nVert].y, vQuad[nVert].z );
                mhQuad.vUV[nVert] = new Vector2( vQuad[nVert].u0, vQuad[nVert].v0 );
                mhQuad.vClipCoefficients[nVert] = new Vector2( 1.0f / theRect.Width, 1.0f / theRect.Height);
            }

            ArrayPool.Instance.Free<Vertex6>(ref vQuad);

            List<MeshSource> vMM = new List<MeshSource>();
            vMM.Add( mhQuad );
            vGeometryList[nGeometryId].SetGeometry( vMM, null, theBBox );
#if SELF_CHECK
            SelfCheck();
#endif
        }
        
        public void         SetEmpty( int nGeometryId )
        {
            vGeometryList[nGeometryId].SetGeometry( new List<MeshSource>(), null, Rect.Empty );
#if SELF_CHECK
            SelfCheck();
#endif
        }
        
        public void         AdjustColor( int nGeometryId, Color color )
        {
            vGeometryList[nGeometryId].AdjustColor( color );
        }

        public Color GetColorModifier( int nGeometryId )
        {
            return vGeometryList[ nGeometryId ].GetAdjustedColor();
        }

        public void         SetColor( int nGeometryId, Color color )
        {
            vGeometryList[nGeometryId].SetMainColor( color );
        }

        public void         ClearTransformation( int nGeometryId )
        {
            Geometry geometry = vGeometryList[nGeometryId];
            geometry.mTransform = Matrix2D.identity;
        }

        public void         Translate( int nGeometryId, Vector shift )
        {
            Matrix2D transformMatrix = Matrix2D.Translate( shift.x, shift.y );
            ApplyTransformation( nGeometryId, ref transformMatrix  );
        }

        public void         ApplyTransformation( int nGeometryId, ref Matrix2D mTransform )
        {
            Geometry geometry = vGeometryList[nGeometryId];
            geometry.mTransform.MultByFromLeft( ref mTransform );
        }

        public void         SetClipping( int nGeometryId, Rect rect )
        {
            Geometry geometry = vGeometryList[nGeometryId];
            geometry.SetClipping( rect );
        }

        public int          GetSubgeometriesNumber( int nGeometryId )
        {
            return vGeometryList[nGeometryId].vBatchesLinks.Count;
        }

        public bool EligibleForBatching( int nGeometryId )
        {
            return vGeometryList[nGeometryId].CanBatch;
        }

        public void RefreshGeometry()
        {
            if( !Enabled )
                return;

            // try check replacement/merge
            int nBatchId = vBatchesList.Head();
            while( nBatchId != -1 )
            {
                nBatchId = vBatchesList[nBatchId].Refresh();
            }

            nBatchId = vBatchesList.Head();
            while( nBatchId != -1 )
            {
                vBatchesList[nBatchId].Rebuild( nFrameId );
                nBatchId = vBatchesList.Next( nBatchId );
            }

            List<IInternalRender> vPrepareList = ListPool<IInternalRender>.Instance.Allocate();
            nBatchId = vBatchesList.Head();
            while( nBatchId != -1 )
            {
                var mh = vBatchesList[nBatchId].GetFirstValidMeshSource();
                if( mh != null && mh.texture != null )
                {
                    IInternalRender render = mh.texture.QueryInterface<IInternalRender>();
                    if( render != null )
                        vPrepareList.Add( render );
                }
                
                nBatchId = vBatchesList.Next( nBatchId );
            }
            for( int i = 0; i < vPrepareList.Count; ++i )
            {
                vPrepareList[i].Prepare();
            }
            ListPool<IInternalRender>.Instance.Free(ref vPrepareList);
        }

        public void         Draw( UnityEngine.Rect userClipRect, Matrix2D userTransform, UnityEngine.Color userColor, RenderOptions rOptions )
        {
            if( !Enabled )
                return;

            UnityEngine.Rect rect = userClipRect;
            bool bClipEnabled = rect.width != 0 && rect.height != 0 && ((rect.xMin > 0) || (rect.yMin > 0) || (rect.xMax < Screen.width) || (rect.yMax < Screen.height));
            Matrix2D effectiveUserTransform = userTransform;

            if( bClipEnabled )
            {
                float cachedYMin = rect.yMin;
                float cachedYMax = rect.yMax;
                rect.yMin = Screen.height - cachedYMax;
                rect.yMax = Screen.height - cachedYMin;
                rect.xMin = Math.Max( rect.xMin, 0.0f );
                rect.yMin = Math.Max( rect.yMin, 0.0f );
                rect.xMax = Math.Min( rect.xMax, Screen.width );
                rect.yMax = Math.Min( rect.yMax, Screen.height );

                Vector2 scale = new Vector2( Screen.width / rect.width, Screen.height / rect.height );
                Matrix2D mClipTransform = Matrix2D.TranslateScale( -rect.xMin * scale.x, -( Screen.height - rect.yMax ) * scale.y, scale.x, scale.y );
                GL.Viewport( rect );
                MaterialHolder.DeactivateCurrentShader();

                effectiveUserTransform = mClipTransform.Mult( ref effectiveUserTransform );
            }

            Matrix2D mInvertedEffectiveTransform  = effectiveUserTransform.Invert;
            Matrix2D mTransform = GuiScreenInfo.GlobalCameraTransform.Mult( ref effectiveUserTransform );
            Vector2 clipMinCorner = new Vector2( 0.0f, 0.0f );
            Vector2 clipMaxCorner = new Vector2( Screen.width, Screen.height );
            clipMinCorner = mInvertedEffectiveTransform.ApplyTo( clipMinCorner );
            clipMaxCorner = mInvertedEffectiveTransform.ApplyTo( clipMaxCorner );
            
            int nBatchId = vBatchesList.Head();


            /// Rendering meshes
            while( nBatchId != -1 )
            {
                Batch batch = vBatchesList[nBatchId];
                bool bCanSkipDraw = false;
                // HACK: to prevent clamped meshes from clipping
                bool bClamped = batch.Clamped;
                if( !bClamped )
                {
                    if( ( rOptions & RenderOptions.CULL_INVISIBLE ) != 0 )
                        bCanSkipDraw = batch.CanSkipDraw( clipMinCorner, clipMaxCorner );
                }
                if( !bCanSkipDraw )
                {
                    Matrix2D currentTransform = mTransform;
                    if( !bClamped )
                    {
                        batch.ApplyFinalTransform( ref currentTransform );
                    }

                    // HACK: for text render via custom render render
                    IInternalRender render = null;
                    var mh = batch.GetFirstValidMeshSource();
                    if( mh != null && mh.texture != null )
                        render = mh.texture.QueryInterface<IInternalRender>();
                    if( render != null )
                    {
                        Vector3[] vCurrentVertices = batch.GetFirstValidMeshSource().vVertices;
                        Rect currentRect = Rect.Envelop( vCurrentVertices );
                        Matrix2D mUserTransform = userTransform;
                        batch.ApplyFinalTransform( ref mUserTransform );
                        currentRect = mUserTransform.ApplyTo( currentRect );
                        if( bClipEnabled )
                            currentRect.Intersect( (Rect)userClipRect );

                        if( bClipEnabled )
                        {
                            GL.Viewport( new UnityEngine.Rect( 0, 0, Screen.width, Screen.height ) );
                            MaterialHolder.DeactivateCurrentShader();
                        }

                         Matrix2D mat = currentTransform.Mult( Matrix2D.MapRectToRect( Geom2d.Rect.UnitSquare, Rect.Envelop( vCurrentVertices ) ) );

                        render.Draw( currentRect, userTransform, userColor, rOptions, mat );

                        if( bClipEnabled )
                        {
                            GL.Viewport( rect );
                            MaterialHolder.DeactivateCurrentShader();
                        }
                    }
                    else
                    {
                        Color orgMatColor = new Color();
                        Color orgMatBorderColor = new Color();
                        bool bChangeColor = false;

                        if( ( rOptions & RenderOptions.COLORIZE ) != 0 )
                        {
                            if( batch.material.HasProperty( @"_Color" ) )
                            {
                                orgMatColor = batch.material.color;
                                batch.material.color = orgMatColor * userColor;
                                if (batch.TextWithBorder)
                                {
                                    orgMatBorderColor = batch.material.GetColor(@"_BorderColor");
                                    var color = orgMatBorderColor * userColor;
                                    color.a *= userColor.a;
                                    batch.material.SetColor(@"_BorderColor", color );
                                }
                                bChangeColor = true;
                            }
                        }

                        if (batch.TextWithBorder)
                        {
                            batch.material.SetFloat( @"_RenderStage", 0.0f );
                            if( bClamped )
                                batch.material.SetMatrix( @"mLocalTransform", batch.GetFinalTransform().ToMatrix4D() );
                            batch.material.SetPass( 0 );
                            batch.mesh.DrawMeshNow( ref currentTransform );
                            batch.material.SetFloat( @"_RenderStage", 1.0f );
                        }
                        
                        if( bClamped )
                            batch.material.SetMatrix( @"mLocalTransform", batch.GetFinalTransform().ToMatrix4D() );
                        batch.material.SetPass( 0 );
                        batch.mesh.DrawMeshNow( ref currentTransform );
                        
                        // HACK: restore material color
                        if( bChangeColor )
                        {
                            batch.material.color = orgMatColor;
                            if (batch.TextWithBorder)
                            {
                                batch.material.SetColor(@"_BorderColor", orgMatBorderColor);
                            }
                        }
                    }
                }
                nBatchId = vBatchesList.Next(nBatchId);
            } // batch draw


            nFrameId++;
            if( ( rOptions & RenderOptions.GEOMETRY_BORDER ) != 0 )
            {            
                MaterialHolder material = UnityMaterialPool.Create( sFillShaderName );
                material.color = new Color( 0.0f, 1.0f, 0.0f, 0.75f );
                material.SetPass( 0 );
                GL.Begin( GL.LINES );
                int nGeomId = vGeometryList.Head();
                while( nGeomId != -1 )
                {
                    Geometry geometry = vGeometryList[nGeomId];
                    Matrix2D geometryTransform = mTransform;
                    geometry.ApplyTransform( ref geometryTransform );
                    for( int nMesh = 0, nMeshNum = geometry.vBatchesLinks.Count; nMesh < nMeshNum; ++nMesh )
                    {
                        MeshSource source = geometry.vBatchesLinks[nMesh].meshSource;
                        int nQuadNum = source.vVertices.Length / 4;
                        for( int nQuad = 0; nQuad < nQuadNum; ++nQuad )
                        {
                            GL.Vertex( geometryTransform.ApplyTo( source.vVertices[nQuad*4+0] ) + new Vector3(0.5f, 0.5f, 0));
                            GL.Vertex( geometryTransform.ApplyTo( source.vVertices[nQuad*4+1] ) + new Vector3(-0.5f, 0.5f, 0));
                            GL.Vertex( geometryTransform.ApplyTo( source.vVertices[nQuad*4+1] ) + new Vector3(-0.5f, 0.5f, 0));
                            GL.Vertex( geometryTransform.ApplyTo( source.vVertices[nQuad*4+2] ) + new Vector3(-0.5f, -0.5f, 0));
                            GL.Vertex( geometryTransform.ApplyTo( source.vVertices[nQuad*4+2] ) + new Vector3(-0.5f, -0.5f, 0));
                            GL.Vertex( geometryTransform.ApplyTo( source.vVertices[nQuad*4+3] ) + new Vector3(0.5f, -0.5f, 0));
                            GL.Vertex( geometryTransform.ApplyTo( source.vVertices[nQuad*4+3] ) + new Vector3(0.5f, -0.5f, 0));
                            GL.Vertex( geometryTransform.ApplyTo( source.vVertices[nQuad*4+0] ) + new Vector3(0.5f, 0.5f, 0));
                        }
                    }
                    nGeomId = vGeometryList.Next(nGeomId);
                }
                GL.End();
                material.Free();
            } // geometry border

            if( ( rOptions & RenderOptions.BBOX_BORDER ) != 0 )
            {    
                MaterialHolder material = UnityMaterialPool.Create( sFillShaderName );                
                material.color = new Color( 1.0f, 0.0f, 0.0f, 0.75f );
                material.SetPass( 0 );
                GL.Begin( GL.LINES );
                int nGeomId = vGeometryList.Head();
                while( nGeomId != -1 )
                {
                    Geometry geometry = vGeometryList[nGeomId];
                    Rect bbox = geometry.boundingBox;
                    if( !bbox.IsEmpty )
                    {
                        Vector3[] vBBoxPoints = new Vector3[]
                        {
                            mTransform.ApplyTo( new Vector3( bbox.Pt00.x, bbox.Pt00.y, 0 ) ) + new Vector3(0.5f, 0.5f, 0),
                            mTransform.ApplyTo( new Vector3( bbox.Pt01.x, bbox.Pt01.y, 0 ) ) + new Vector3(-0.5f, 0.5f, 0),
                            mTransform.ApplyTo( new Vector3( bbox.Pt11.x, bbox.Pt11.y, 0 ) ) + new Vector3(-0.5f, -0.5f, 0),
                            mTransform.ApplyTo( new Vector3( bbox.Pt10.x, bbox.Pt10.y, 0 ) ) + new Vector3(0.5f, -0.5f, 0)
                        };
                        for( int i=0; i<4; ++i )
                        {
                            GL.Vertex( vBBoxPoints[i] );
                            GL.Vertex( vBBoxPoints[(i+1) % 4] );
                        }
                    }
                    nGeomId = vGeometryList.Next(nGeomId);
                }
                GL.End();
                material.Free();
            } // bbox border

            if (bClipEnabled)
            {
                GL.Viewport(new UnityEngine.Rect(0, 0, Screen.width, Screen.height));
                MaterialHolder.DeactivateCurrentShader();
            }
        }

        public void         Clear()
        {
            List<int> geometryIdList = new List<int>( vGeometryList.Capacity() );
            {
                int nGeomId = vGeometryList.Head();
                while( nGeomId != -1 )
                {
                    geometryIdList.Add( nGeomId );
                    nGeomId = vGeometryList.Next(nGeomId);
                }
            }

            for( int i = 0; i < geometryIdList.Count; ++i )
            {
                FreeGeometryId( geometryIdList[i] );
            }

            RefreshGeometry();
#if SELF_CHECK
            SelfCheck();
#endif
        }

        public string       Print()
        {
            return
                "BatchRender's LOG (Frame#" + nFrameId + ")\n" +
                "Batches:\n" + PrintBatches() + "\nGeometries:\n" + PrintGeometriess();
        }

        private static bool CanMergeRects( ImageRect r1, ImageRect r2 )
        {
            if( r1.Texture != r2.Texture || r1.TextureAChannel != r2.TextureAChannel || r1.Color != r2.Color )
                return false;
            if( (r1.Type == ImageRectType.NORMAL) != (r2.Type == ImageRectType.NORMAL) )
                return false;
            if( r1.Type == ImageRectType.NORMAL )
                return true;
            bool bBorder1 = ( ( r1.Type & ImageRectType.RENDER_BORDER ) != 0 );
            bool bBorder2 = ( ( r2.Type & ImageRectType.RENDER_BORDER ) != 0 );
            if( bBorder1 != bBorder2 )
                return false;
            if( !bBorder1 )
                return true;

            return r1.Color2 == r2.Color2;
        }

        private static List<List<ImageRect>> SplitRectList( List<ImageRect> theList )
        {
            List<List<ImageRect>> result = new List<List<ImageRect>>();

            // Don't optimize rects
            if( !RearrangeGeometry )
            {
                result.Add( theList );
                return result;
            }

            List<List<List<ImageRect>>> byOrderRects = new List<List<List<ImageRect>>>();
            for( int index = 0, count = theList.Count; index < count; ++index )
            {
                while ( byOrderRects.Count < theList[index].ZOrder + 1)
                {
                    byOrderRects.Add( new List<List<ImageRect>>() );
                }
                var currentOrderByTexture = byOrderRects[theList[index].ZOrder];

                bool bFoundAnyTexture = false;
                for( int currentTexture = 0, currentTextureCount = currentOrderByTexture.Count; currentTexture < currentTextureCount; ++currentTexture )
                {
                    if( CanMergeRects( currentOrderByTexture[currentTexture][0], theList[index] ) )
                    {
                        bFoundAnyTexture = true;
                        currentOrderByTexture[currentTexture].Add( theList[index] );
                        break;
                    }
                }
                if( !bFoundAnyTexture )
                {
                    List<ImageRect> rr = new List<ImageRect>();
                    rr.Add( theList[index] );
                    currentOrderByTexture.Add( rr );
                }
            }
            for( int currentZOrder = 0, currentZOrderLen = byOrderRects.Count; currentZOrder < currentZOrderLen; ++currentZOrder )
            {
                for( int currentTexture = 0, currentTextureCount = byOrderRects[currentZOrder].Count; currentTexture < currentTextureCount; ++currentTexture )
                {
                    result.Add( byOrderRects[currentZOrder][currentTexture] );
                }
            }
            return result;
        }

        private static List<MeshSource> ProcessRectList( List<ImageRect> theList )
        {
            List<MeshSource> vMeshSources = new List<MeshSource>();

            List<Vector3> vVertices = ListPool<Vector3>.Instance.Allocate();
            List<Vector2> vUV = ListPool<Vector2>.Instance.Allocate();
            Vertex6[] pTmpQuad = ArrayPool.Instance.Allocate<Vertex6>(4);

            int nRectNum = theList.Count;
            ImageRect pPreviousRect = nRectNum > 0 ? theList[0] : null;

            for( int nRect = 0; nRect < nRectNum; ++nRect )
            {
                ImageRect pRect = theList[nRect];
                if( pRect.IsEmpty )
                    continue;

                pRect.ProduceQuad( pTmpQuad );

                if( vVertices.Count > 0 && !CanMergeRects( pPreviousRect, pRect ) )
                {
                    MeshSource meshSource = new MeshSource();
                    meshSource.mainColor = pPreviousRect.Color;
                    meshSource.borderColor = pPreviousRect.Color2;
                    meshSource.texture = pPreviousRect.texture;

                    meshSource.vVertices = ArrayPool.Instance.AllocateAndCopyFrom<Vector3>( vVertices );
                    meshSource.vUV = ArrayPool.Instance.AllocateAndCopyFrom<Vector2>( vUV );
                    meshSource.customMaterial = pPreviousRect.texture != null ? pPreviousRect.texture.CustomMaterial : null;

                    vMeshSources.Add( meshSource );
                    vVertices.Clear();
                    vUV.Clear();
                }

                for( int nVert = 0; nVert < 4; ++nVert )
                {
                    vVertices.Add( new Vector3( pTmpQuad[nVert].x, pTmpQuad[nVert].y, pTmpQuad[nVert].z ) );
                    vUV.Add( new Vector2( pTmpQuad[nVert].u0, pTmpQuad[nVert].v0 ) );
                }

                pPreviousRect = pRect;
            } // fill_geometry

            if( vVertices.Count > 0 )
            {
                MeshSource meshSource = new MeshSource();
                meshSource.mainColor = pPreviousRect.Color;
                meshSource.borderColor = pPreviousRect.Color2;
                meshSource.texture = pPreviousRect.texture;
                meshSource.vVertices = ArrayPool.Instance.AllocateAndCopyFrom<Vector3>( vVertices );
                meshSource.vUV       = ArrayPool.Instance.AllocateAndCopyFrom<Vector2>( vUV );
                meshSource.customMaterial = pPreviousRect.texture != null ? pPreviousRect.texture.CustomMaterial : null;
                vMeshSources.Add( meshSource );
            }

            ArrayPool.Instance.Free<Vertex6>(ref pTmpQuad);
            
            ListPool<Vector3>.Instance.Free(ref vVertices);
            ListPool<Vector2>.Instance.Free(ref vUV);

            // tune mesh sources
            int rect_list_index = 0;
            nRectNum                  = vMeshSources.Count;
            for( int currentSource = 0; currentSource < nRectNum; ++currentSource )
            {
                MeshSource source = vMeshSources[currentSource];

                int verticesLength      = source.vVertices.Length;

                source.vClipCoefficients = ArrayPool.Instance.Allocate<Vector2>( verticesLength );
                for( int nVert = 0; nVert < verticesLength; nVert += 4 )
                {
                    Vector3 vector32 = source.vVertices[nVert+2] - source.vVertices[nVert];
                    Vector2 vector22 = source.vUV[nVert+2] - source.vUV[nVert];
                    Vector2 vector2 = new Vector2(vector22.x / vector32.x, vector22.y / vector32.y);    
                    source.vClipCoefficients[nVert] = vector2;
                    source.vClipCoefficients[nVert+1] = vector2;
                    source.vClipCoefficients[nVert+2] = vector2;
                    source.vClipCoefficients[nVert+3] = vector2;
                }

                // skip empty rects
                while( theList[rect_list_index].IsEmpty ) ++rect_list_index;
                if( theList[rect_list_index].Type != ImageRectType.NORMAL )
                {
                    int[] pVertA_Render = ArrayPool.Instance.Allocate<int>( verticesLength );
                    int rect_offset = 0;
                    for( int i = 0; i < verticesLength; ++i )
                    {
                        if( i > 0 && i % 4 == 0 )
                        {
                            // process vertex & uv
                            ++rect_offset;
                            while( theList[rect_list_index+rect_offset].IsEmpty ) ++rect_offset;
                        }

                        pVertA_Render[i] = ( ( theList[rect_list_index + rect_offset].Type & ImageRectType.RENDER_NORMAL ) != 0 ) ? 0 : 1;
                    }
                    source.vChannelIds = pVertA_Render;
                    source.renderBorderForGlyphs = ( ( theList[rect_list_index].Type & ImageRectType.RENDER_BORDER ) != 0 );
                    rect_list_index += rect_offset + 1;
                }
                else
                {
                    for( int i = 0; i < verticesLength / 4; ++i )
                    {
                        ++rect_list_index;
                        while( (rect_list_index < theList.Count) && theList[rect_list_index].IsEmpty ) ++rect_list_index;
                    }
                }
            } // tune mesh sources

            return vMeshSources;
        }

        private string PrintBatches()
        {
            int nBatchId = vBatchesList.Head();
            string sRet = string.Empty;
            while( nBatchId != -1 )
            {
                sRet += vBatchesList[nBatchId].Print();
                nBatchId = vBatchesList.Next( nBatchId );
            }
            return sRet;
        }

        private string PrintGeometriess()
        {
            int nGeomId = vGeometryList.Head();
            string sRet = string.Empty;
            while( nGeomId != -1 )
            {
                sRet += vGeometryList[nGeomId].Print();
                nGeomId = vGeometryList.Next( nGeomId );
            }
            return sRet;
        }

        [Conditional( @"SELF_CHECK" )]
        private void SelfCheck()
        {
            List<SubgeometryID> vSubgeometries = new List<SubgeometryID>();
            int nId = vBatchesList.Head();
            while( nId != -1 )
            {
                vBatchesList[nId].DumpValidGeometry( vSubgeometries );
                nId = vBatchesList.Next( nId );
            }

            int nSubgeometry = 0;
            nId = vGeometryList.Head();
            while( nId != -1 )
            {
                Geometry geometry = vGeometryList[nId];
                for( int nSub = 0, count = geometry.vBatchesLinks.Count; nSub < count; ++nSub )
                {
                    if( nSubgeometry < vSubgeometries.Count &&
                        vSubgeometries[nSubgeometry].nGeometryId == nId &&
                        vSubgeometries[nSubgeometry].nBatchInGeometryId != nSub )
                    {
                        // subgeometry order differs from batch order
                    }
                    ++nSubgeometry;
                }
                nId = vGeometryList.Next( nId );
            }
        }


        private struct SubgeometryID
        {
            public int nGeometryId;
            public int nBatchInGeometryId;

            public SubgeometryID( int nGeometryId, int nBatchInGeometryId )
            {
                this.nGeometryId = nGeometryId;
                this.nBatchInGeometryId = nBatchInGeometryId;
            }
        }


        private class Batch
        {
            private IndexedList<Batch> vBatchesRef;
            private IndexedList<Geometry> vGeometriesRef;

            public UnityMesh mesh = null;
            public MaterialHolder material = null; 
            public bool bInternalMaterial = false;
            
            private int nThisId;
            private List<SubgeometryID> listOfGeometry = new List<SubgeometryID>();

            private enum GeometryFlag
            {
                PERSIST  = 0,
                REMOVE   = 1,
                ADD      = 2,
                REFRESH  = 3
            }
            private List<GeometryFlag> listOfGeometryFlags = new List<GeometryFlag>();
            public bool bNeedToUpdate = false;
            public int nLastRebuildTime = 0;

            public Batch( IndexedList<Batch> vBatches, IndexedList<Geometry> vGeometries )
            {
                vBatchesRef = vBatches;
                vGeometriesRef = vGeometries;
            }

            public bool Clamped
            {
                get
                {
                    var source = GetFirstValidMeshSource();
                    return source != null ? !source.clipRect.IsEmpty : false;
                }
            }

            public bool TextWithBorder
            {
                get
                {
                    var source = GetFirstValidMeshSource();
                    return source != null ? source.renderBorderForGlyphs : false;
                }
            }

            public void Init( int nThisId )
            {
                this.nThisId = nThisId;
                this.bNeedToUpdate = true;
                this.bInternalMaterial = true;
                this.nLastRebuildTime = -1;
            }

            public void DeInit()
            {
                if( this.bInternalMaterial && this.material != null )
                {
                    this.material.Free();
                }
                this.material = null;
                if( this.mesh != null )
                {
                    this.mesh.Free();
                    this.mesh = null;
                }

                this.listOfGeometry.Clear();
                this.listOfGeometryFlags.Clear();
                this.nThisId = -1;
                this.bNeedToUpdate = false;
            }

            public void RemoveGeometry( int nGeometryId )
            {
                for( int i = 0, count = listOfGeometry.Count; i < count; ++i )
                {
                    if( listOfGeometry[i].nGeometryId == nGeometryId )
                    {
                        listOfGeometryFlags[i] = GeometryFlag.REMOVE;
                        listOfGeometry[i] = new SubgeometryID( -1, -1 );
                    }
                }
                bNeedToUpdate = true;
            }

            /// <summary>
            /// Makes new batch next to this batch.
            /// </summary>
            /// <param name="nGeometryId">Geometry id that defines new batch should batch next to</param>
            /// <returns>Batch what new batch could be pasted after.</returns>
            public int InsertBatchAfterThisGeometry( int nGeometryId )
            {
                int nCount = listOfGeometry.Count;
                if( nCount == 0 )
                {
                    // why we are here???
                    return nThisId;
                }

                int nInsertPlaceId = -1;
                for( int i = 0; i < listOfGeometry.Count; ++i )
                {
                    if( listOfGeometryFlags[i] != GeometryFlag.REMOVE )
                    {
                        if( listOfGeometry[i].nGeometryId == nGeometryId )
                        {
                            nInsertPlaceId = i;
                            break;
                        }
                    }
                }

                Batch newBatch = new Batch( vBatchesRef, vGeometriesRef );
                int nRetBatchId = vBatchesRef.AddAfter( newBatch, nThisId );
                newBatch.Init( nRetBatchId );

                // if new batch has taken all valid geometry let's push it to the new batch and create one more
                if( nInsertPlaceId >= 0 )
                {
                    if( PushValidGeometryInRangeTo( nInsertPlaceId + 1, nCount, newBatch ) > 0 )
                    {
                        newBatch = new Batch( vBatchesRef, vGeometriesRef );
                        nRetBatchId = vBatchesRef.AddAfter( newBatch, nThisId );
                        newBatch.Init( nRetBatchId );
                    }
                }

                return nRetBatchId;
            }

            public void AppendByGeometryList( List<SubgeometryID> subGeometryList )
            {
                int appendAfterBatchId = nThisId;
                vBatchesRef[appendAfterBatchId].AppendByGeometry( subGeometryList[0] );
                // if header geometry cannot be merged with anything else, we need to make one more batch for new geometries
                for( int i = 1; i < subGeometryList.Count; ++i )
                {
                    Batch newBatch = new Batch( vBatchesRef, vGeometriesRef );
                    appendAfterBatchId = vBatchesRef.AddAfter( newBatch, appendAfterBatchId );
                    newBatch.Init( appendAfterBatchId );
                    vBatchesRef[appendAfterBatchId].AppendByGeometry( subGeometryList[i] );
                }
                bNeedToUpdate = true;
            }

            public void AppendByGeometry( SubgeometryID subGeometry )
            {
                vGeometriesRef[subGeometry.nGeometryId].vBatchesLinks[subGeometry.nBatchInGeometryId].nBatchId = nThisId;
                listOfGeometry.Add( subGeometry );
                listOfGeometryFlags.Add( GeometryFlag.ADD );
                bNeedToUpdate = true;
            }

            /// <summary>
            /// Checks whether no geometry of the batch intersects the clip area.
            /// </summary>
            /// <param name="minClipCorner"></param>
            /// <param name="maxClipCorner"></param>
            /// <returns></returns>
            public bool CanSkipDraw( Vector2 minClipCorner, Vector2 maxClipCorner )
            {
                for( int i = 0; i < listOfGeometry.Count; ++i )
                {
                    Rect bbox = vGeometriesRef[ listOfGeometry[i].nGeometryId ].boundingBox;
                    if( Mathf.Max( bbox.pt00.x, minClipCorner.x ) < Mathf.Min( bbox.pt11.x, maxClipCorner.x ) &&
                        Mathf.Max( bbox.pt00.y, minClipCorner.y ) < Mathf.Min( bbox.pt11.y, maxClipCorner.y ) )
                    {
                        return false;
                    }
                }
                return true;
            }

            public void RefreshGeometry( int nGeometryId )
            {
                for( int i = 0, count = listOfGeometry.Count; i < count; ++i )
                {
                    if( listOfGeometry[i].nGeometryId == nGeometryId )
                    {
                        switch( listOfGeometryFlags[i] )
                        {
                            case GeometryFlag.PERSIST:
                                listOfGeometryFlags[i] = GeometryFlag.REFRESH; 
                                bNeedToUpdate = true;
                                return;
                            case GeometryFlag.ADD:
                            case GeometryFlag.REFRESH:
                                return;
                        }
                    }
                }
            }

            /// <returns>next batch to operate </returns>
            public int Refresh()
            {
                int nTryMerge_To = vBatchesRef.Previous( nThisId );

                if( !bNeedToUpdate )
                {
                    // Nothing to rebuild
                    // will see into Merging
                    if( nTryMerge_To != -1 )
                    {
                        Batch dstBatch = vBatchesRef[nTryMerge_To];
                        MeshSource dstMesh = dstBatch.GetFirstValidMeshSource();
                        if( dstMesh.CanMerge( GetMeshSource( listOfGeometry[0] ) ) )
                        {
                            PushValidGeometryInRangeTo( 0, listOfGeometry.Count, dstBatch );
                            vBatchesRef.Remove( nThisId );
                            DeInit();
#if SELF_CHECK
                            SelfCheck();
#endif
                            return vBatchesRef.Next( nTryMerge_To );
                        }
                    }
#if SELF_CHECK
                    SelfCheck();
#endif
                    return vBatchesRef.Next( nThisId );
                }

                {
                    int firstPushedOutGeom = 0;
                    if( nTryMerge_To != -1 )
                    {
                        var dstBatchMesh = vBatchesRef[nTryMerge_To].GetFirstValidMeshSource();
                        if( dstBatchMesh != null )
                        {
                            while( firstPushedOutGeom < listOfGeometry.Count &&
                                ( listOfGeometryFlags[firstPushedOutGeom] == GeometryFlag.REMOVE ||
                                ( dstBatchMesh.CanMerge( GetMeshSource( listOfGeometry[firstPushedOutGeom] ) ) ) ) )
                            {
                                ++firstPushedOutGeom;
                            };
                        }
                        else
                        {
                            // HACK: dstBatchMesh is null, weird
                        }
                    }
                
                    if( firstPushedOutGeom > 0 )
                    {
                        PushValidGeometryInRangeTo( 0, firstPushedOutGeom, vBatchesRef[nTryMerge_To] );
                    }
                    else
                    {
                        // skip All first removes
                        {
                            int firstValid = 0;
                            while( firstValid < listOfGeometry.Count && listOfGeometryFlags[firstValid] == GeometryFlag.REMOVE )
                                ++firstValid;
                            firstPushedOutGeom = firstValid;
                            
                            while( firstPushedOutGeom < listOfGeometry.Count && 
                                ( 
                                    listOfGeometryFlags[firstPushedOutGeom] == GeometryFlag.REMOVE || 
                                    ( GetMeshSource( listOfGeometry[firstValid] ).CanMerge( GetMeshSource( listOfGeometry[firstPushedOutGeom] ) ) )
                                ) )
                            {
                                ++firstPushedOutGeom;
                            }
                        }

                        if( firstPushedOutGeom < listOfGeometry.Count )
                        {
                            // try to create new batch
                            Batch newBatch = new Batch( vBatchesRef, vGeometriesRef );
                            int id = vBatchesRef.AddAfter( newBatch, nTryMerge_To );
                            newBatch.Init( id );
                            PushValidGeometryInRangeTo( 0, firstPushedOutGeom, newBatch );
                            return id;
                        }
                    }

                    ClearOldSubmeshesList();

                    if( listOfGeometry.Count == 0 )
                    {
                        vBatchesRef.Remove( nThisId );
                        DeInit();
#if SELF_CHECK
                        SelfCheck();
#endif
                        return nTryMerge_To != -1 ? vBatchesRef.Next( nTryMerge_To ) : vBatchesRef.Head();
                    }
                } // try merging&spliting
#if SELF_CHECK
                SelfCheck();
#endif

                return vBatchesRef.Next( nThisId );
            }

            public void Rebuild( int nFrameId )
            {
                if( !bNeedToUpdate )
                    return;

                int nGeomNumber = listOfGeometry.Count;

                MeshSource referenceMesh = GetMeshSource( listOfGeometry[0] );

                if( bInternalMaterial && material != null )
                {
                    material.Free();
                }
                material = referenceMesh.CreateMaterial( out bInternalMaterial );
                
                int nQuadNum = 0;
                for( int i = 0; i < nGeomNumber; ++i )
                {
                    listOfGeometryFlags[i] = GeometryFlag.PERSIST;
                    referenceMesh = GetMeshSource( listOfGeometry[i] );
                    int vertexNum = referenceMesh.vVertices.Length;
                    int nAppendQuads = vertexNum / 4;
                    nQuadNum += nAppendQuads;
                }

                if( mesh == null || nQuadNum != mesh.QuadsNumber )
                {
                    if( mesh != null ) mesh.Free();
                    mesh = UnityMeshPool.Instance.AllocateMeshForNQuads( nQuadNum );                    
                }

                referenceMesh = GetMeshSource( listOfGeometry[0] );
                Rect clipRect = referenceMesh.clipRect;
                bool bHasVertexA = ( referenceMesh.vChannelIds != null );

                {
                    int vert_offset = 0;
                    Vector3[] pVertexArray  = mesh.LockVertices();
                    Vector2[] pUVarray      = mesh.LockUV();
                    Color[] pColorArray     = bHasVertexA ? mesh.LockColors() : null;
                    Vector2[] pClipCoefArray = !clipRect.IsEmpty? mesh.LockUV1() : null;
                    for( int i = 0; i < nGeomNumber; ++i )
                    {
                        referenceMesh = GetMeshSource( listOfGeometry[i] );
                        Array.Copy( referenceMesh.vVertices, 0, pVertexArray, vert_offset, referenceMesh.vVertices.Length );
                        Array.Copy( referenceMesh.vUV,       0, pUVarray, vert_offset, referenceMesh.vUV.Length );
                        if( bHasVertexA )
                        {
                            int length = referenceMesh.vVertices.Length;
                            for( int internalIndex = 0; internalIndex < length; ++internalIndex )
                            {
                                pColorArray[vert_offset + internalIndex] = new Color( 0, 0, 0, referenceMesh.vChannelIds[internalIndex] );
                            }
                        }
                        if ( pClipCoefArray != null )
                        {
                            Array.Copy( referenceMesh.vClipCoefficients, 0, pClipCoefArray, vert_offset, referenceMesh.vClipCoefficients.Length );
                        }
                        vert_offset += referenceMesh.vVertices.Length;
                    }
                    mesh.UnlockVertices( ref pVertexArray );
                    mesh.UnlockUV( ref pUVarray );
                    if( pColorArray != null ) mesh.UnlockColors( ref pColorArray );
                    if (pClipCoefArray != null ) mesh.UnlockUV1(ref pClipCoefArray);
                    mesh.LateRefresh();
                }

                bNeedToUpdate = false;
                nLastRebuildTime = nFrameId;
            }

            public bool CanMerge( Batch batch )
            {
                MeshSource VLMS = vGeometriesRef[ listOfGeometry[0].nGeometryId ].vBatchesLinks[ listOfGeometry[0].nBatchInGeometryId ].meshSource;
                MeshSource RHSMS = batch.vGeometriesRef[ batch.listOfGeometry[0].nGeometryId ].vBatchesLinks[ batch.listOfGeometry[0].nBatchInGeometryId ].meshSource;
                return VLMS.CanMerge( RHSMS );
            }

            public void ApplyFinalTransform( ref Matrix2D mTransform ) 
            {
                if( listOfGeometry.Count == 1 ) 
                {
                    Geometry geometry = vGeometriesRef[ listOfGeometry[0].nGeometryId ];
                    geometry.ApplyTransform( ref mTransform );
                }
            }

            public Matrix2D GetFinalTransform()
            {
                Matrix2D mat = Matrix2D.identity;
                if( listOfGeometry.Count == 1 ) 
                {
                    Geometry geometry = vGeometriesRef[ listOfGeometry[0].nGeometryId ];
                    geometry.ApplyTransform( ref mat );
                }
                return mat;
            }

            private int PushValidGeometryInRangeTo( int nBeginPos, int nEndPos, Batch dstBatch )
            {
                List<SubgeometryID> geometryList = new List<SubgeometryID>();
                for( int i = nBeginPos; i < nEndPos; ++i)
                {
                    switch( listOfGeometryFlags[i] )
                    {
                        case GeometryFlag.PERSIST:
                        case GeometryFlag.ADD:
                        case GeometryFlag.REFRESH:
                            geometryList.Add( listOfGeometry[i] );
                            listOfGeometryFlags[i] = GeometryFlag.REMOVE;
                            break;
                        case GeometryFlag.REMOVE: // do nothing, geometry's already cut
                        default:
                            break;
                    }
                }
                int nGeomNum = geometryList.Count;
                if( nGeomNum > 0 )
                {
                    this.bNeedToUpdate = true;
                    dstBatch.AppendByGeometryList( geometryList );
                }
                return nGeomNum;
            }

            private MeshSource GetMeshSource( SubgeometryID geometryBatchId )
            {
                return vGeometriesRef[ geometryBatchId.nGeometryId ].vBatchesLinks[ geometryBatchId.nBatchInGeometryId ].meshSource;
            }

            public MeshSource GetFirstValidMeshSource()
            {
                for( int i = 0, count=listOfGeometry.Count; i < count; ++i )
                {
                    if( listOfGeometryFlags[i] != GeometryFlag.REMOVE )
                    {
                        return GetMeshSource( listOfGeometry[i] );
                    }
                }
                return null;
            }

            private void ClearOldSubmeshesList()
            {
                int nOrdered = 0;
                int nCount = listOfGeometry.Count;
                for( int i = 0; i < nCount; ++i )
                {
                    GeometryFlag flag = listOfGeometryFlags[i];
                    if( flag != GeometryFlag.REMOVE )
                    {
                        if( nOrdered != i )
                        {
                            listOfGeometryFlags[nOrdered] = listOfGeometryFlags[i];
                            listOfGeometry[nOrdered] = listOfGeometry[i];
                        }
                        ++nOrdered;
                    }
                }

                if( nOrdered != nCount )
                {
                    listOfGeometry.RemoveRange( nOrdered, nCount - nOrdered );
                    listOfGeometryFlags.RemoveRange( nOrdered, nCount - nOrdered );
                }
            }

            public string Print()
            {
                string sRet = "-Mesh#" + nThisId + "\n";

                string sQuad = "null";
                if( mesh != null )
                {
                    sQuad = "Vert" + mesh.VertexCount + "|Tri" + mesh.TriangleCount;
                }
                string sMaterial = "null";
                if( material != null )
                {
                    string sTex = "|Texture:" + ( ( material.HasProperty( "_MainTex" ) ) ? material.mainTexture.ToString() : "null" );
                    string sColor = "|Color:" + ( ( material.HasProperty( "_Color" ) ) ? material.color.ToString() : "null" );
                    sMaterial = sTex + sColor;
                }

                sRet += "[mesh:" + sQuad + " | material:" + sMaterial + "]\n";


                // evaluate bounds
                if( mesh != null && mesh.VertexCount == 4 )
                {
                    Vector3 v = mesh.VertexAt( 0 );
                    Vector2 vMin = new Vector2( v.x, v.y );
                    Vector2 vMax = new Vector2( v.x, v.y );
                    for( int i = 1; i < 4; ++i )
                    {
                        v = mesh.VertexAt( i );
                        vMin.x = Mathf.Min( vMin.x, v.x );
                        vMin.y = Mathf.Min( vMin.y, v.y );
                        vMax.x = Mathf.Max( vMax.x, v.x );
                        vMax.y = Mathf.Max( vMax.y, v.y );
                    }

                    sRet += "[" + vMin.x + ";" + vMin.y + ";" + ( vMax.x - vMin.x ) + ";" + ( vMax.y - vMin.y ) + "]\n";
                }

                for( int i = 0; i < listOfGeometry.Count; ++i )
                {
                    sRet += listOfGeometryFlags[i].ToString() + " - (" + listOfGeometry[i].nGeometryId + "," + listOfGeometry[i].nBatchInGeometryId + ")";
                    if( listOfGeometryFlags[i] != GeometryFlag.REMOVE )
                    {
                        MeshSource mesh = GetMeshSource( listOfGeometry[i] );

                        sRet += "CustomMaterial:" + ( mesh.customMaterial != null ) + " Texture:" + ( ( mesh.texture != null ) ? mesh.texture.ToString() : "null" ) + " Color:" + mesh.MainColor + " BorderColor:" + mesh.BorderColor;
                        sRet += " DBG_STR=\"" + vGeometriesRef[listOfGeometry[i].nGeometryId].DebugString + "\"\n";
                    }
                }

                return sRet;
            }

            [Conditional( @"SELF_CHECK" )]
            public void SelfCheck()
            {
                // check previous mesh
                int nPreviousBatch = vBatchesRef.Previous( nThisId );
                if( nPreviousBatch != -1 )
                {
                    MeshSource currentMesh = GetMeshSource( listOfGeometry[0] );
                    MeshSource prevoudMesh = vBatchesRef[nPreviousBatch].GetMeshSource( vBatchesRef[nPreviousBatch].listOfGeometry[0] );
                }

                bool bModifiedGeomFound = false;
                for( int i = 0; i < listOfGeometryFlags.Count; ++i )
                {
                    if( listOfGeometryFlags[i] != GeometryFlag.PERSIST )
                    {
                        bModifiedGeomFound = true;                        
                    }
                }
            }

            [Conditional( @"SELF_CHECK" )]
            public void DumpValidGeometry( List<SubgeometryID> vDst )
            {
                for( int i = 0; i < listOfGeometry.Count; ++i )
                {
                    if( listOfGeometryFlags[i] != GeometryFlag.REMOVE )
                    {
                        vDst.Add( listOfGeometry[i] );
                    }
                }
            }
        }

        private class MeshSource
        {
            public Vector3[] vVertices;
            public Vector2[] vUV;
            public Vector2[] vClipCoefficients;
            public int[] vChannelIds; // alpha (0) or border (1) channel on textureId=0
            public ITextureRect texture;
            public bool renderBorderForGlyphs;
            public MaterialHolder customMaterial;
            public Rect clipRect = Rect.Empty;

            public Color mainColor = Color.white;
            public Color borderColor = Color.black;
            public Color adjustColor = Color.white;

            public bool isMergePossible = true;

            public MeshSource()
            {
            }

            public Color MainColor { get { return mainColor*adjustColor; } }
            public Color BorderColor { get { return borderColor * adjustColor; } }

            public bool CanMerge( MeshSource mesh )
            {
                if( isMergePossible && mesh.isMergePossible &&
                   ( ( texture == null && mesh.texture == null ) || ( texture != null && texture.CanMerge( mesh.texture ) ) ) &&
                   ( ( MainColor == mesh.MainColor ) && ( BorderColor == mesh.BorderColor ) ) && 
                     ( customMaterial == mesh.customMaterial ) &&
                     ( clipRect == mesh.clipRect ) && 
                     ( ( vChannelIds == null ) == ( mesh.vChannelIds == null ) ) &&
                     ( vChannelIds == null || renderBorderForGlyphs == mesh.renderBorderForGlyphs )) 
                    return true;
                return this == mesh;
            }

            public void Clear()
            {
                ArrayPool.Instance.Free<Vector3>(ref vVertices);
                ArrayPool.Instance.Free<Vector2>(ref vUV);
                ArrayPool.Instance.Free<Vector2>(ref vClipCoefficients);
                ArrayPool.Instance.Free<int>(ref vChannelIds);
            }

            public ITextureProvider Texture {
                get
                {
                    return texture != null ? texture.Texture : null;
                }
            }

            public ITextureProvider TextureAChannel {
                get 
                {
                    return texture != null ? texture.TextureAChannel : null;
                }
            }


            public MaterialHolder CreateMaterial( out bool bInternalMaterial )
            {
                if( customMaterial != null )
                {
                    bInternalMaterial = false;
                    return customMaterial;
                }

                bInternalMaterial = true;
                MaterialHolder material = null;

                if( texture != null )
                {
                    if( vChannelIds == null )
                    {
                        material = clipRect.IsEmpty ? UnityMaterialPool.Create( sTexturedShaderName ) : UnityMaterialPool.Create(sClampedTexturedShaderName); 

                        material.SetupMaterialAlpha( texture );
                        var channelTexture = TextureAChannel;
                        if (channelTexture == null)
                            channelTexture = Texture;
                        material.SetTexture( @"_MainTexAChannel", channelTexture );
                    }
                    else
                    {
                        material = clipRect.IsEmpty ? UnityMaterialPool.Create( sTextShaderName ) : UnityMaterialPool.Create(sClampedTextShaderName); 
                        
                        material.SetFloat( "_RenderStage", 1.0f );
                        material.SetColor( "_BorderColor", BorderColor );
                    }
                    material.mainTexture = Texture;
                }
                else
                {
                    material = clipRect.IsEmpty ? UnityMaterialPool.Create( sFillShaderName ) : UnityMaterialPool.Create(sClampedFillShaderName);
                }
                material.color = MainColor;

                if( ! clipRect.IsEmpty )
                {
                    material.SetVector( @"LT", new Vector4(clipRect.pt00.x, clipRect.pt00.y, 0, 0) );
                    material.SetVector( @"RB", new Vector4(clipRect.pt11.x, clipRect.pt11.y, 0, 0) );
                }

                return material;
            }
        }



        // Geometry/SubGeometry/SubGeometry==Batch

        private class Geometry
        {
            public class SubGeometry
            {
                public MeshSource meshSource = null;
                public int nBatchId = -1;

                public SubGeometry()
                {
                }
                
                public void Clear()
                {
                    meshSource.Clear();
                }
            }

            private IndexedList<Batch> vBatchesRef;
            private IndexedList<Geometry> vGeometriesRef;

            private int nThisId;
            private bool bNeedToBatch;
            private string dbgInfo = string.Empty;

            public List<SubGeometry> vBatchesLinks = new List<SubGeometry>();
            public List<ITextureRect> mSourceTextures = null;
            public Matrix2D mTransform = Matrix2D.identity;
            public Rect boundingBox;
            public Rect clipRect;
            public Color adjustedColorModifier;

            private bool bInitialized = false;
            public bool bNeedUpdate;

            public Geometry( IndexedList<Batch> vBatches, IndexedList<Geometry> vGeometries )
            {
                this.vBatchesRef = vBatches;
                this.vGeometriesRef = vGeometries;
            }
            
            public string DebugString{ get { return dbgInfo; } }
            public bool CanBatch { get { return bNeedToBatch; } }

            public void Init( int nGeometryId, bool bNeedToBatch, string sDbgInfo )
            {
                bInitialized = true;
                nThisId = nGeometryId;
                this.bNeedToBatch = bNeedToBatch;
                dbgInfo = sDbgInfo;
                clipRect = Rect.Empty;
                adjustedColorModifier = Color.white;
                bNeedUpdate = false;
            }

            public void DeInit()
            {
                int count = vBatchesLinks.Count;
                for( int i = 0; i < count; ++i )
                {
                    vBatchesRef[vBatchesLinks[i].nBatchId].RemoveGeometry( nThisId );
                    vBatchesLinks[i].Clear();
                }
                vBatchesLinks.Clear();
                adjustedColorModifier = Color.white;

                count = (mSourceTextures != null) ? mSourceTextures.Count : 0;
                for( int index = 0; index < count; ++index ) 
                    mSourceTextures[index].Release();
                mSourceTextures = null;

                nThisId = -1;
                bInitialized = false;
                bNeedUpdate = false;
            }

            public bool Initialized() { return bInitialized; }

            public void ApplyTransform( ref Matrix2D transform ) 
            {
                if( !CanBatch )
                {
                    transform.MultBy( ref mTransform );
                }
            }

            public int GetLastBatchId()
            {
                if( vBatchesLinks.Count == 0 )
                {
                    int nPrevGeometryId = vGeometriesRef.Previous( nThisId );
                    if( nPrevGeometryId == -1 )
                        return -1;
                    else
                        return vGeometriesRef[nPrevGeometryId].GetLastBatchId();
                }
                else
                {
                    return vBatchesLinks[ vBatchesLinks.Count - 1 ].nBatchId;
                }
            }

            public void PlaceAfter( int nAfterGeometyId )
            {
                RemoveCurrentGeometryFromBatches();
                List<SubgeometryID> vMeshHolders = new List<SubgeometryID>();
                for( int i = 0; i < vBatchesLinks.Count; ++i ) 
                {
                    vMeshHolders.Add( new SubgeometryID( nThisId, i ) );
                }
                PlaceGeometryAfter( nAfterGeometyId, vMeshHolders );
            }


            public void SetGeometry( List<MeshSource> theGeometry, List<ITextureRect> srcTextures, Rect theBBox )
            {
                // 1) invalidate current geometry and existing geometry of previous one.
                // 2) fill geometry holder with new data

                RemoveCurrentGeometryFromBatches();

                for( int i = 0; i < vBatchesLinks.Count; ++i )
                {
                    vBatchesLinks[i].Clear();
                }
                vBatchesLinks.Clear();
                adjustedColorModifier = Color.white;

                int count = ( mSourceTextures != null ) ? mSourceTextures.Count : 0;
                for( int i = 0; i < count; ++i ) mSourceTextures[i].Release();
                
                this.mSourceTextures = srcTextures;

                List<SubgeometryID> vMeshHolders = new List<SubgeometryID>();
                for( int i = 0; i < theGeometry.Count; ++i )
                {
                    SubGeometry s = new SubGeometry();
                    s.meshSource = theGeometry[i];
                    s.meshSource.isMergePossible = CanBatch;
                    s.meshSource.clipRect = clipRect;
                    vBatchesLinks.Add( s );
                    vMeshHolders.Add( new SubgeometryID( nThisId, i ) );
                }

                boundingBox = theBBox;
                boundingBox.Normalize();

                int nPrevGeometryId = vGeometriesRef.Previous( nThisId );
                PlaceGeometryAfter( nPrevGeometryId, vMeshHolders );
            }

            public void SetMainColor( Color color )
            {
                for( int i = 0, count = vBatchesLinks.Count; i < count; ++i )
                {
                    vBatchesLinks[i].meshSource.mainColor = color;
                    vBatchesRef[vBatchesLinks[i].nBatchId].RefreshGeometry( nThisId );
                }
            }

            public void SetBorderColor( Color color )
            {
                for( int i = 0, count = vBatchesLinks.Count; i < count; ++i )
                {
                    vBatchesLinks[i].meshSource.borderColor = color;
                    vBatchesRef[vBatchesLinks[i].nBatchId].RefreshGeometry( nThisId );
                }
            }

            public void AdjustColor( Color color )
            {
                adjustedColorModifier = color;
                for( int i = 0, count = vBatchesLinks.Count; i < count; ++i )
                {
                    vBatchesLinks[i].meshSource.adjustColor = color;
                    vBatchesRef[vBatchesLinks[i].nBatchId].RefreshGeometry( nThisId );
                }
            }

            public Color GetAdjustedColor()
            {
                return adjustedColorModifier;
            }

            public void SetClipping( Rect rect ) 
            {
                if( clipRect != rect )
                {
                    int count = vBatchesLinks.Count;
                    if( (!clipRect.IsEmpty) && (!rect.IsEmpty) )
                    {
                        for( int i = 0; i < count; ++i ) 
                        {
                            Batch batch = vBatchesRef[ vBatchesLinks[i].nBatchId ];
                            if( !batch.bNeedToUpdate )
                            {
                                batch.material.SetVector( @"LT", new Vector4(rect.pt00.x, rect.pt00.y, 0, 0) );
                                batch.material.SetVector( @"RB", new Vector4(rect.pt11.x, rect.pt11.y, 0, 0) );
                            }
                        }
                    }
                    else
                    {
                        for( int i = 0; i < count; ++i ) 
                        {
                            Batch batch = vBatchesRef[ vBatchesLinks[i].nBatchId ];
                            batch.bNeedToUpdate = true;
                        }
                    }

                    clipRect = rect;
                    for( int i = 0; i < count; ++i ) 
                    {
                        vBatchesLinks[i].meshSource.clipRect = rect;
                    }
                }
            }

            private void RemoveCurrentGeometryFromBatches()
            {
                for( int i = 0; i < vBatchesLinks.Count; ++i )
                {
                    if( vBatchesLinks[i].nBatchId != -1 )
                    {
                        vBatchesRef[vBatchesLinks[i].nBatchId].RemoveGeometry( nThisId );
                    }
                }
                bNeedUpdate = true;
            }

            private void PlaceGeometryAfter( int nAfterGeometryId, List<SubgeometryID> vMeshHolders )
            {
                if( vMeshHolders.Count > 0 )
                {
                    while( nAfterGeometryId != -1 && vGeometriesRef[nAfterGeometryId].vBatchesLinks.Count == 0 )
                        nAfterGeometryId = vGeometriesRef.Previous( nAfterGeometryId );

                    int appendToBatchId;
                    if( nAfterGeometryId == -1 ) // we should insert at head
                    {
                        Batch batch = new Batch( vBatchesRef, vGeometriesRef );
                        appendToBatchId = vBatchesRef.AddFirst( batch );
                        batch.Init( appendToBatchId );
                    }
                    else
                    {
                        int nLastBatchId = vGeometriesRef[nAfterGeometryId].GetLastBatchId();
                        if( nLastBatchId == -1 )
                        {
                            Batch batch = new Batch( vBatchesRef, vGeometriesRef );
                            appendToBatchId = vBatchesRef.AddFirst( batch );
                            batch.Init( appendToBatchId );
                        }
                        else
                        {
                            appendToBatchId = vBatchesRef[nLastBatchId].InsertBatchAfterThisGeometry( /* geom next to insert */ nAfterGeometryId );
                        }
                    }
                    vBatchesRef[appendToBatchId].AppendByGeometryList( vMeshHolders );
                }
                bNeedUpdate = true;
            }


            public string Print()
            {
                string sRet = "-Geometry#" + nThisId + "   \"" + DebugString + "\"\n";
                for( int i = 0; i < vBatchesLinks.Count; ++i )
                {
                    sRet += "(" + vBatchesLinks[i].nBatchId + ")";
                    sRet += vBatchesLinks[i].meshSource.vVertices.Length;
                }
                sRet += "\n";

                return sRet;
            }
        }
    }
}
