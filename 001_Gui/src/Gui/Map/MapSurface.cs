/*
 * Draws the region map through a shader whose lookup texture is rebuilt from region ownership,
 * turns taps on a hit map into the chosen fight region, and cuts one screen rectangle out of every
 * live map at once. Construction binds the background, mask and palette to the material, then
 * subscribes to the fight region and every region and loads the hit map. Region events update
 * mRegionLayout and mFightRegionId and invalidate the view, and OnUpdateView then rewrites the
 * palette from that state. A static list of live instances backs AddGlobalHole and
 * RemoveGlobalHole, with HoleInfo pairing each widget with its hole id.
 */
using Geom2d;
using Common;
using Animations;
using Graphics;
using Logic;
using Logic.Map;
using UnityEngine;
using Color32 = UnityEngine.Color32;
using System;
using System.Collections.Generic;

namespace Gui.Map {
	[Gui.TypeName("MapSurface")]
	internal sealed class MapSurface : HoledWidget {
		public class HoleInfo {
			public class Element {
				public HoledWidget holedWidget;
				public int holeId;
				public Element(HoledWidget holedWidget, int holeId) {
					this.holedWidget = holedWidget;
					this.holeId = holeId;
				}
			}
			public Element[] ids;
			public HoleInfo() {
            }

			/// <summary>
			/// Takes screenRect into each widget's local space, clips it to that widget's LocalRect
			/// and compares it with the stored hole. It returns true on the first mismatch, and
			/// false when ids is null or empty.
			/// </summary>
			public bool IsChanged(Geom2d.Rect screenRect) {
				for(int i = ids != null ? ids.Length : 0, j = 0; j < i; j++) {
					Matrix2D inv = ids[j].holedWidget.ScreenTransform().Invert;
					Geom2d.Rect r = inv.ApplyTo(screenRect);
					r = r.Intersect(ids[j].holedWidget.LocalRect);
					if(!Geom2d.Rect.Approximately(ids[j].holedWidget.GetHole(ids[j].holeId), r))
						return true;
				}
				return false;
			}
		}
		#region Colors
		private const int REGION_COUNT = 20;
		private static readonly Color KARAOKE_COLOR_NORMAL = RGB2Color32(0x0ec3fe);
		private static readonly Color KARAOKE_COLOR_ACTIVE = RGB2Color32(0x8ee3ff);
		private static readonly Color ROCK_COLOR_NORMAL = RGB2Color32(0xf5776e);
		private static readonly Color ROCK_COLOR_ACTIVE = RGB2Color32(0xffa19a);
		private static readonly Color URBAN_COLOR_NORMAL = RGB2Color32(0xffde00);
		private static readonly Color URBAN_COLOR_ACTIVE = RGB2Color32(0xfff39f);
		private static readonly Color CLUB_COLOR_NORMAL = RGB2Color32(0xd88efe);
		private static readonly Color CLUB_COLOR_ACTIVE = RGB2Color32(0xe7baff);
		private static readonly Color NEUTRAL_COLOR_NORMAL = new Color32(200, 200, 200, 255);
		private static readonly Color NEUTRAL_COLOR_ACTIVE = new Color32(236, 236, 236, 255);

		/// <summary>
		/// Unpacks 0xRRGGBB into bytes with full alpha: 0x102030 gives (16, 32, 48, 255).
		/// </summary>
		private static Color32 RGB2Color32(uint src) => new Color32((byte) ((src & 0xFF0000) >> 16), (byte) ((src & 0x00FF00) >> 8), (byte) ((src & 0x0000FF) >> 0), 255);
		/// <summary>
		/// Any style other than the four listed falls back to the neutral greys.
		/// </summary>
		private static Color PickColor(Logic.HeroStyle style, bool hightlight) {
			switch(style) {
				case Logic.HeroStyle.Rock: return hightlight ? ROCK_COLOR_ACTIVE : ROCK_COLOR_NORMAL;
				case Logic.HeroStyle.Karaoke: return hightlight ? KARAOKE_COLOR_ACTIVE : KARAOKE_COLOR_NORMAL;
				case Logic.HeroStyle.Urban: return hightlight ? URBAN_COLOR_ACTIVE : URBAN_COLOR_NORMAL;
				case Logic.HeroStyle.Club: return hightlight ? CLUB_COLOR_ACTIVE : CLUB_COLOR_NORMAL;
				default: return hightlight ? NEUTRAL_COLOR_ACTIVE : NEUTRAL_COLOR_NORMAL;
			}
		}
		#endregion
		private PalletteInfo mPalletteInfo;
		private UnloadableTextureProvider mPalette;
		private readonly AbstractDataChangeNotifier mDataNotifier = new AbstractDataChangeNotifier();
		/// <summary>
		/// Style per region id, filled by HandleRegionChange and read by UpdatePalette; its length
		/// is REGION_COUNT + 1 so ids 1..REGION_COUNT index it directly.
		/// </summary>
		private readonly Logic.HeroStyle[] mRegionLayout = new Logic.HeroStyle[1 + REGION_COUNT];
		[Gui.BindAttribute("bg_image")]
		private string mBgTexName = string.Empty;
		private Image mBgTexture;
		[Gui.BindAttribute("mask")]
		private string mBgMaskName = string.Empty;
		private Image mBgMask;
		private int mFightRegionId;
		[Gui.BindAttribute("hit_map")]
		private string mHitMapId = string.Empty;
		private TableTouchRegion mHitMap;
		[Gui.BindAttribute("pallette_info")]
		private string mPalletteInfoId = string.Empty;
		private bool mIsTapGesture;
		private static List<MapSurface> mInstances = new List<MapSurface>();

		/// <summary>
		/// Without a hit_map attribute, touches stay off. A missing resource leaves mHitMap null,
		/// which HandleTouch skips.
		/// </summary>
		private void InitializeHitMap() {
			if(!string.IsNullOrEmpty(mHitMapId)) {
				WantTouches = true;
				using(var tableRes = Resource.GetLod<TextAsset>(mHitMapId)) {
					if(tableRes != null)
						mHitMap = new TableTouchRegion(tableRes.Value().text);
				}
			}
		}
		/// <summary>
		/// The palette is one pixel high and MaxWater + PalletteSize + 1 wide: an alpha ramp of
		/// MaxWater + 1 entries, then PalletteSize mixed region colours. Any earlier palette is
		/// released before the new one is bound as _Table.
		/// </summary>
		private void InitializePalette() {
			using(var palInfoRes = Resource.GetLod<TextAsset>(mPalletteInfoId)) {
				if(palInfoRes != null)
					mPalletteInfo = PalletteInfo.FromBase64(palInfoRes.Value().text);
				else
					mPalletteInfo = new PalletteInfo(1, 1);
			}
			if(mPalette != null) {
				mPalette.Release();
				mPalette = null;
			}
			Texture2D palleteTexture = new Texture2D(mPalletteInfo.MaxWater + mPalletteInfo.PalletteSize + 1, 1, TextureFormat.ARGB32, false, false);
			palleteTexture.wrapMode = TextureWrapMode.Clamp;
			palleteTexture.filterMode = FilterMode.Point;

			mPalette = new UnloadableTextureProvider(palleteTexture, "map_palette");
			Material.SetTexture("_Table", mPalette);
		}

		private void UpdatePalette() {
			// Table given to each entry's Mix: slot 0 is transparent white, slots 1..REGION_COUNT
			// hold the region colours with the fight region highlighted, and the last slot is
			// opaque white.
			Color[] regionColors = ArrayPool.Instance.Allocate<Color>(REGION_COUNT + 2);
			regionColors[0] = new Color(1,1,1,0);
			for(int i = 1; i <= REGION_COUNT; i++)
				regionColors[i] = PickColor(mRegionLayout[i], i == mFightRegionId);
			regionColors[REGION_COUNT + 1] = new Color(1, 1, 1, 1);

			Color[] palColors = ArrayPool.Instance.Allocate<Color>(mPalletteInfo.MaxWater + mPalletteInfo.PalletteSize + 1);
			// With MaxWater 4, entry 2 is white at alpha 0.5.
			for(int i = 0; i <= mPalletteInfo.MaxWater; i++)
				palColors[i] = new Color(1,1,1,(float)i / mPalletteInfo.MaxWater);

			for(int i = 0; i < mPalletteInfo.PalletteSize; i++)
				palColors[mPalletteInfo.MaxWater + 1 + i] = mPalletteInfo.At(i).Mix(regionColors);
			mPalette.Texture2D.SetPixels(palColors);
			mPalette.Texture2D.Apply(false);
			ArrayPool.Instance.Free(ref palColors);

			// Maps a value k/255 to the centre of texel k. With W = MaxWater + PalletteSize + 1,
			// scale is 255/W and shift is 0.5/W, so W = 10 and k = 3 give 3.5/10 = 0.35.
			float start = -0.5f; float finish = mPalletteInfo.MaxWater + mPalletteInfo.PalletteSize + 0.5f;
			start /= 255;
			finish /= 255;
			float scale = 1.0f / (finish - start);
			float shift = -start * scale;
			Material.SetVector("_ScaleShift", new Vector4(scale, shift));

			RefreshMaterial();
		}

		/// <summary>
		/// An owner of 0 falls back to the start owner, so the region shows its starting style.
		/// </summary>
		private bool HandleRegionChange(Logic.Event evt) {
			RegionData data = evt.owner as RegionData;
			Logic.HeroStyle curOwner = (Logic.HeroStyle)data.owner;
			if(curOwner == 0)
				curOwner = (Logic.HeroStyle)data.startOwner;
			mRegionLayout[data.id] = curOwner;
			InvalidateView();
			return false;
		}
		private bool HandleFightRegionChange(Logic.Event evt) {
			FightRegionData data = evt.owner as FightRegionData;
			mFightRegionId = data.RegionId;
			InvalidateView();
			return false;
		}

		/// <summary>
		/// Ids outside 1..REGION_COUNT are ignored. A valid id is stored and notified, which
		/// reaches HandleFightRegionChange through the listener added at construction.
		/// </summary>
		private void HandleRegionTap(int id) {
			if(id > 0 && id < 1 + REGION_COUNT) {
				GameData.curFightRegion.RegionId = id;
				GameData.curFightRegion.Store();
				GameData.curFightRegion.notify();
				Audio.SoundManager.PlaySoundCoroutine("click_search");
			}
		}

		protected override void _OnConstructed() {
			mInstances.Add(this);
			MaterialName = "Hidden/GuiMapRegions";
			base._OnConstructed();
			InitializePalette();
			mBgTexture = ResourceManager.Singleton.GetImage(mBgTexName);
			mBgMask = ResourceManager.Singleton.GetImage(mBgMaskName);
			Material.SetTexture("_MainTex", mBgTexture.Texture);
			Material.SetTexture("_MainTexAChannel", mBgMask.Texture);
			RefreshMaterial();
			// Listeners are added only after InitializePalette, so the redraws their events
			// trigger find the palette that UpdatePalette needs.
			mDataNotifier.addDataToListen(Logic.GameData.curFightRegion, HandleFightRegionChange);
			foreach(var region in Logic.GameData.getRegions().Values)
				mDataNotifier.addDataToListen(region, HandleRegionChange);
			InitializeHitMap();
		}
		/// <summary>
		/// Normalises by widget size and flips y: local (width / 2, 0) gives UV (0.5, 1).
		/// </summary>
		protected override Func<Vector3, Vector2> GetUVProducer() {
			float widthScale = 1.0f / Size.width;
			float heightScale = 1.0f / Size.height;
			return (pos) => new Vector2(pos.x * widthScale, 1 - pos.y * heightScale);
		}
		protected override void _OnDestroy() {
			mInstances.Remove(this);
			mDataNotifier.clearAllData();
			if(mBgTexture != null) {
				mBgTexture.Release();
				mBgTexture = null;
			}
			if(mBgMask != null) {
				mBgMask.Release();
				mBgMask = null;
			}
			base._OnDestroy();
		}
		public override void OnUpdateView() {
			base.OnUpdateView();
			UpdatePalette();
		}
		/// <summary>
		/// A tap must begin with extent below 1 and see only Hold updates before End; any other
		/// update type clears the flag.
		/// </summary>
		public override void HandleTouch(Touch touch) {
			base.HandleTouch(touch);
			if(touch.type == TouchType.Begin) {
				mIsTapGesture = touch.extent < 1;
			} else if(touch.type == TouchType.End) {
				if(mIsTapGesture && mHitMap != null) {
					Geom2d.Vector pt = touch.position;
					pt.x /= Width;
					pt.y /= Height;
					// The 0..1 position samples the hit map, and (hit - 98) / 5 in integer
					// division gives the region: 103 to 107 yield 1, and 198 yields 20.
					// HandleRegionTap drops anything outside 1..REGION_COUNT.
					int hit = mHitMap.ValueAt01(pt);
					int regMag = (hit - 98) / 5;
					HandleRegionTap(regMag);
				}
			} else {
				mIsTapGesture &= touch.type == TouchType.Hold;
			}
		}
		public static MapSurface.HoleInfo AddGlobalHole(Geom2d.Rect screenRect) {
			HoleInfo result = new HoleInfo();
			result.ids = new HoleInfo.Element[mInstances.Count];
			for(int i = 0; i < result.ids.Length; i++) {
				// screenRect goes into each live map's local space through the inverse of that
				// map's screen transform.
				Matrix2D inv = mInstances[i].ScreenTransform().Invert;
				result.ids[i] = new HoleInfo.Element(mInstances[i], mInstances[i].AddHole(inv.ApplyTo(screenRect)));
			}
			return result;
		}
		/// <summary>
		/// Widgets no longer in the Constructed age are skipped. Clearing ids makes a second call
		/// do nothing.
		/// </summary>
		public static void RemoveGlobalHole(MapSurface.HoleInfo info) {
			if(info != null && info.ids != null) {
				for(int i = 0; i < info.ids.Length; i++)
					if(info.ids[i].holedWidget != null && info.ids[i].holedWidget.GetAge() == Widget.Age.Constructed)
						info.ids[i].holedWidget.RemoveHole(info.ids[i].holeId);
				info.ids = null;
			}
		}
	}
}
