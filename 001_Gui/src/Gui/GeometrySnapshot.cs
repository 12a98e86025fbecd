/*
 * Widgets that draw one reference-counted texture rectangle as static canvas geometry, plus
 * subclasses that record what was rendered into that texture so it can be rendered again. The base
 * class adds an image quad over its transformed LocalRect whenever a texture is set. It owns one
 * reference to the texture and releases it on replacement or destruction. It listens to the core's
 * GPU-resource refresh event for its whole lifetime. The human, multi-human and clan emblem
 * subclasses respond to that event only after SetParams has stored their parameters, by asking the
 * matching photographer to redraw them.
 */
using UnityEngine;

namespace Gui
{
    [TypeName("snapshot")]
    public class GeometrySnapshot : CanvasElementWidget, IStaticGeometrySource
    {
        public Color Color = Color.white;
        
		ITextureRect _texture;

        void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer geometry, Animations.Matrix2D transform)
        {
            // Nothing is added while no texture is set, so an empty snapshot contributes no
            // geometry.
            if (_texture != null)
                geometry.AddImage(transform.ApplyTo(LocalRect), _texture, Color);
        }
        
        protected override void _OnConstructed()
        {
            base._OnConstructed();
            // Paired with the unsubscribe in _OnDestroy; without that pairing the core's event
            // would keep calling destroyed widgets.
            GameCore.Instance.onRefreshGPUResources += RefreshGPUResources;
        }
        
        protected override void _OnDestroy()
        {
            GameCore.Instance.onRefreshGPUResources -= RefreshGPUResources;

            FreeTexture();
            base._OnDestroy();
        }

        public void SetTextureRect(ITextureRect texture)
        {
            // Takes over the passed reference: the previous texture is released first, and the new
            // one is released later by FreeTexture.
            FreeTexture();
			_texture = texture;
            InvalidateView();
        }

        public ITextureRect Snapshot
        {
            get { return _texture; }
        }

        private void FreeTexture()
        {
            if (_texture != null)
            {
                // Drops this widget's reference; nulling the field prevents a second call from
                // releasing it twice.
                _texture.Release();
                _texture = null;
            }
        }
        
        public GeometrySnapshot Clone()
        {
            GeometrySnapshot result = Spawn<GeometrySnapshot>();
            // The clone takes its own reference through AddRef, so destroying either widget
            // releases only its own share of the texture.
            result._texture = _texture != null ? _texture.AddRef() : null;
            result.Color = Color;
            result.Size = Size;
            return result;
        }
        
        /// <summary>
        /// A base snapshot stores no parameters to rebuild from, so the hook does nothing here.
        /// </summary>
        protected virtual void RefreshGPUResources() { }
    }

    public class HumanSnapshot : GeometrySnapshot
    {
		public Units.UnitData HeroData;
        public string Action;
        public string SubAction;
        public Geom2d.Rect LogicRect;
        public bool Flip;
        public bool Gray;
        /// <summary>
        /// Set by SetParams; until then refresh events are ignored because there is nothing to
        /// redraw.
        /// </summary>
        protected bool isInitialized = false;
        
        public void SetParams(Units.UnitData heroData, string action, string subAction, Geom2d.Rect logicRect, bool flip, bool gray)
        {
			// Copies the unit data into a fresh object, so later changes to the caller's instance
			// do not change what a redraw renders.
			HeroData = new Units.UnitData();
			HeroData.copy(heroData);
            Action = action;
            SubAction = subAction;
            LogicRect = logicRect;
            Flip = flip;
            Gray = gray;
            isInitialized = true;
        }
        
        protected override void RefreshGPUResources()
        {
            if (isInitialized)
                Animations.HumanPhotographer.Instance.Redraw(this);
        }
    }

	public class HumanInDropSnapshot : HumanSnapshot
	{
		protected override void RefreshGPUResources()
		{
			if (isInitialized)
				Animations.HumanPhotographer.Instance.Redraw(this);
		}
	}
    
    public class MultiHumanSnapshot : GeometrySnapshot
    {
        public string Action;
        public string SubAction;
		public System.Collections.Generic.List<Units.UnitData> Units;
        public System.Collections.Generic.List<string> Weapons;
        public System.Collections.Generic.Dictionary<int, Geom2d.Rect> LogicRects;
        public System.Collections.Generic.List<Geom2d.Vector> Positions;
        public System.Collections.Generic.List<float> Heights;
        public System.Collections.Generic.List<Animations.ColorTransform> ColorTransforms;
        public bool Flip;
        private bool isInitialized = false;
        
        public void SetParams(string action, string subAction, System.Collections.Generic.List<Units.UnitData> units, System.Collections.Generic.List<string> weapons,
            System.Collections.Generic.Dictionary<int, Geom2d.Rect> logicRects, System.Collections.Generic.List<Geom2d.Vector> positions, System.Collections.Generic.List<float> heights,
            System.Collections.Generic.List<Animations.ColorTransform> colorTransforms, bool flip)
        {
            Action = action;
            SubAction = subAction;
            LogicRects = logicRects;
            Flip = flip;

            // Each list is copied into a new one (null stays null) so the caller can reuse its
            // lists; the LogicRects dictionary is kept by reference.
            this.Units = units != null ? new System.Collections.Generic.List<Units.UnitData>(units.ToArray()) : null;
            Weapons = weapons != null ? new System.Collections.Generic.List<string>(weapons.ToArray()) : null;
            Positions = positions != null ? new System.Collections.Generic.List<Geom2d.Vector>(positions.ToArray()) : null;
            Heights = heights != null ? new System.Collections.Generic.List<float>(heights.ToArray()) : null;
            ColorTransforms = colorTransforms != null ? new System.Collections.Generic.List<Animations.ColorTransform>(colorTransforms.ToArray()) : null;
            
            isInitialized = true;
        }

        protected override void RefreshGPUResources()
        {
            if (isInitialized)
                Animations.HumanPhotographer.Instance.Redraw(this);
        }
    }
    
    [TypeName("clanemblem_snapshot")]
    public class ClanEmblemSnapshot : GeometrySnapshot
    {
        public Logic.HeroStyle Style;
        public int FrontId;
        public int BackId;
        public int FrontColor;
        public int BackColor;
        bool isInitialized = false;
        
        public void SetParams(Logic.HeroStyle style, int frontId, int backId, int frontColor, int backColor)
        {
            Style = style;
            FrontId = frontId;
            BackId = backId;
            FrontColor = frontColor;
            BackColor = backColor;
            isInitialized = true;
        }

        protected override void RefreshGPUResources()
        {
            // Emblems are redrawn by their own photographer rather than the one used for human
            // figures.
            if (isInitialized)
                Animations.ClanEmblemPhotographer.Instance.RedrawImage(this);
        }
    }
}
