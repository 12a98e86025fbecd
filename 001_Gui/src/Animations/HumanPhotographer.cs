using static Graphics.BatchedRender;
using Gui;
using Logic;
using System;
using System.Collections.Generic;
using Units;

namespace Animations
{
	/// <summary>
	/// Рисует GeometrySnapshot человеков
	/// </summary>
	internal class HumanPhotographer : ObjectPhotographer
	{
		/// <summary>
		/// One shared instance; it owns the two cached Human figures reused for every portrait, so
		/// portraits are drawn one after another through them.
		/// </summary>
		public static readonly HumanPhotographer Instance = new HumanPhotographer();

		/// <summary>
		/// Освобождает внутренние буфферы
		/// </summary>
		public void Clear()
		{
			// Deconstructs both cached figures; the next draw rebuilds them from scratch, so this
			// is safe to call between batches but costs a rebuild.
			humans.Clear();
		}

		/// <summary>
		/// Одинаковый размер рисовальни для всех героев
		/// </summary>
		public List<GeometrySnapshot> DrawPortraits(string sAction,
			Func<Human, Geom2d.Rect> logicRect,
			Geom2d.Size imageSize,
			List<UnitData> vUnitsInfoList,
			List<bool> vFlipInfoList)
		{
			List<Geom2d.Size> vSizes = new List<Geom2d.Size>(vUnitsInfoList.Count);

			// Order does not matter here since every entry gets the same size; only the count must
			// match vUnitsInfoList.
			for (int i = vUnitsInfoList.Count - 1; i >= 0; --i)
			{
				vSizes.Add(imageSize);
			}

			return DrawPortraits(sAction, logicRect, vSizes, vUnitsInfoList, vFlipInfoList);
		}

		public List<GeometrySnapshot> DrawPortraits(string sAction,
			Func<Human, Geom2d.Rect> logicRect,
			List<Geom2d.Size> vImageSizes,
			List<UnitData> vUnitsInfoList,
			List<bool> vFlipInfoList = null)
		{
			return DrawPortraits(sAction, logicRect, vImageSizes, vUnitsInfoList, vFlipInfoList, null);
		}

		/// <summary>
		/// vImageSizes must have at least as many entries as vUnitsInfoList; vFlipInfoList and
		/// vGrayingList may be null (treated as all false) but otherwise must be as long. A null
		/// unit list returns null, and a null unit yields a null entry at its index.
		/// </summary>
		public List<GeometrySnapshot> DrawPortraits(string sAction,
			Func<Human, Geom2d.Rect> logicRect,
			List<Geom2d.Size> vImageSizes,
			List<UnitData> vUnitsInfoList,
			List<bool> vFlipInfoList,
			List<bool> vGrayingList)
		{
			if (vUnitsInfoList == null)
			{
				return null;
			}

			int iHeroesCount = vUnitsInfoList.Count;
			List<GeometrySnapshot> vAnimsList = new List<GeometrySnapshot>(iHeroesCount);

			/// сперва заполняем весь список пустыми значениями
			for (int i = 0; i < iHeroesCount; ++i)
			{
				// Pre-filled with nulls so results are assigned by index, keeping each snapshot
				// aligned with its unit even when that unit is null.
				vAnimsList.Add(null);
			}

			for (int index = 0; index < iHeroesCount; ++index)
			{
				vAnimsList[index] = DrawPortrait(sAction, null, logicRect, vImageSizes[index], vUnitsInfoList[index], vFlipInfoList != null ? vFlipInfoList[index] : false, vGrayingList == null ? false : vGrayingList[index]);
			}

			return vAnimsList;
		}

		/// <summary>
		/// Рисует портрет 
		/// </summary>
		public GeometrySnapshot DrawPortrait(string sAction, Func<Human, Geom2d.Rect> logicRect, Geom2d.Size size, UnitData unit)
		{
			return DrawPortrait(sAction, null, logicRect, size, unit, false, false);
		}

		/// <summary>
		/// Рисует портрет 
		/// </summary>
		public GeometrySnapshot DrawPortrait(string sAction, string subAction, Func<Human, Geom2d.Rect> logicRect, Geom2d.Size size, UnitData unit, bool flip, bool gray)
		{
			return DrawPortrait(sAction, subAction, logicRect, size, unit, flip, gray, null);
		}

		/// <summary>
		/// dstSnapshot non-null means redraw in place: its stored size and params win and a fresh
		/// texture is attached to it; null means a new widget is spawned.
		/// </summary>
		private GeometrySnapshot DrawPortrait(string sAction, string subAction, Func<Human, Geom2d.Rect> logicRect, Geom2d.Size size, UnitData unit, bool flip, bool gray, HumanSnapshot dstSnapshot)
		{
			int indirectionCount = 0;

			// есть юнит для рисования
			if (unit != null)
			{
				// определяем пол
				bool isMale = unit.sex == UnitData.Sex.Male;
				// The returned figure is shared per sex, so every call overwrites its action,
				// frame, outfit and position left from the previous portrait.
				Human hero = humans.GetHuman(isMale, sAction, subAction);

				// обновляем для правильного надевания
				unit.updateUnitData(hero);

				// Создаем и связываем со стопкой рисовальни виджет
				HumanSnapshot snapshot = BuildHumanSnapshot(hero, unit, subAction, logicRect, flip, gray, size, dstSnapshot);

				// рисуем с учетом серости
				ColorTransformTechique colorTransform = gray ? new ColorTransformTechique(GrayscaleTransform()) : null;

				// Counter starts at 0 so the first draw clears the target; each nested draw raises
				// it to order the render jobs.
				DrawHeroTo(hero, snapshot.Snapshot as RenderTextureRect, colorTransform, ref indirectionCount);

				return snapshot;
			}

			// нет юнита для рисования
			return null;
		}

		/// <summary>
		/// Для скетчей в drop-ах, когда размер результирующей текстуры не совпадает с размером сам изображения.
		/// </summary>
		public GeometrySnapshot DrawPortraitInDrop(string sAction, Func<Human, Geom2d.Rect> logicRect, Geom2d.Size size, UnitData unit)
		{
			return DrawPortraitInDrop(sAction, null, logicRect, size, unit, false, false, null);
		}

		/// <summary>
		/// Для скетчей в drop-ах, когда размер результирующей текстуры не совпадает с размером сам изображения.
		/// <param name="size">размер целевого виджета</param>
		/// </summary>
		private GeometrySnapshot DrawPortraitInDrop(string sAction, string subAction, Func<Human, Geom2d.Rect> logicRect, Geom2d.Size size, UnitData unit, bool flip, bool gray, HumanInDropSnapshot dstSnapshot)
		{
			int indirectionCount = 0;

			// есть юнит для рисования
			if (unit != null)
			{
				// определяем пол
				bool isMale = unit.sex == UnitData.Sex.Male;
				Human hero = humans.GetHuman(isMale, sAction, subAction);

				// обновляем для правильного надевания
				unit.updateUnitData(hero);

				// Создаем и связываем со стопкой рисовальни виджет
				HumanSnapshot snapshot = BuildHumanSnapshot(hero, unit, subAction, logicRect, flip, gray, size, dstSnapshot);

				// Intermediate texture the size of the final snapshot; the figure is drawn here
				// first and then copied through the face mask into the snapshot.
				RenderTextureRect rRectHuman = RenderManager.Instance.GetRenderTextureRect(RTClass.GeometrySnapshot, snapshot.Snapshot.Width, snapshot.Snapshot.Height, "tmp for drop");

				// рисуем с учетом серости
				ColorTransformTechique colorTransform = gray ? new ColorTransformTechique(GrayscaleTransform()) : null;

				DrawHeroTo(hero, rRectHuman, colorTransform, ref indirectionCount);

				Graphics.Image face_mask = ResourceManager.Singleton.GetImage("textures/face_mask");
				CustomDrawTechnique face_mask_tq = new CustomDrawTechnique("Hidden/GuiFaceSnapshot");
				face_mask_tq.Material.SetTexture("_FaceMask", face_mask.Texture);
				// The job copies rRectHuman into the snapshot with the mask; both the mask image
				// and the temporary texture must stay alive until this job finishes, hence the
				// release in OnFinish rather than right away.
				RenderManager.IJobHandler weaponJob = RenderManager.Instance.ScheduleImageEffect(rRectHuman, snapshot.Snapshot as RenderTextureRect, true, face_mask_tq, 123);
				weaponJob.OnFinish((bool wasRenderes) => { 
					face_mask.Release();
					rRectHuman.Release();
				});

				return snapshot;
			}

			// нет юнита для рисования
			return null;
		}

		/// <summary>
		/// Рисует несколько персонажей, стоящих рядом
		/// </summary>
		/// <param name="widgetSize">размер виджета результата (не активно для переиспользуемого виджета)</param>
		/// <param name="action">действие</param>
		/// <param name="subAction">субдействие для регулировки шкуры (не указывать, если не нужно)</param>
		/// <param name="units">список юнитов (не должен быть null или пуст)</param>
		/// <param name="logicRect">логические границы фигуры (не должны быть null или пустыми)</param>
		/// <param name="positions">положения (в пределах виджета)</param>
		/// <param name="heights">высоты объектов</param>
		/// <param name="flip">указывает, что оригинал зеркально перевернут (русалка), чтобы можно было вернуть его назад на снапшоте</param>
		public GeometrySnapshot DrawMultiPortrait(Geom2d.Size widgetSize, string action, string subAction, List<UnitData> units, List<string> weapons, Func<Human, int, Geom2d.Rect> logicRect, List<Geom2d.Vector> positions, List<float> heights, List<ColorTransform> colorTransforms, bool flip)
		{
			return DrawMultiPortrait(null, widgetSize, action, subAction, units, weapons, logicRect, positions, heights, colorTransforms, flip);
		}

		/// <summary>
		/// units, positions and heights must be index-aligned; weapons and colorTransforms may be
		/// null, otherwise they must be as long as units. Null units are skipped but keep their
		/// index.
		/// </summary>
		private GeometrySnapshot DrawMultiPortrait(MultiHumanSnapshot dstSnapshot, Geom2d.Size widgetSize, string action, string subAction, List<UnitData> units, List<string> weapons, Func<Human, int, Geom2d.Rect> logicRect, List<Geom2d.Vector> positions, List<float> heights, List<ColorTransform> colorTransforms, bool flip)
		{
			if (dstSnapshot != null)
			{
				// On redraw the stored widget size overrides the passed one so the new texture
				// matches the existing widget.
				widgetSize = dstSnapshot.Size;
			}

			Geom2d.Size renderSize = widgetSize;
			MultiHumanSnapshot snapshot = CreateWidget(dstSnapshot, widgetSize, renderSize);

			Dictionary<int, Geom2d.Rect> logicRects = new Dictionary<int, Geom2d.Rect>();
			int indirectionCount = 0;

			int iMax = units.Count;
			for (int i = 0; i < iMax; ++i)
			{
				UnitData unit = units[i];
				if (unit == null)
				{
					continue;
				}

				// определяем пол
				bool isMale = unit.sex == UnitData.Sex.Male;
				Human hero = humans.GetHuman(isMale, action, subAction);

				// обновляем для правильного надевания
				unit.updateUnitData(hero);

				// Without a weapon list every figure gets "t0"; the shared figure would otherwise
				// keep the weapon of the previous draw.
				hero.Weapon = weapons != null ? weapons[i] : "t0";

				if (colorTransforms != null)
				{
					ColorTransform targetTransform = colorTransforms[i];
					hero.ApplyColorEffect(targetTransform);
				}

				// Update after outfit, weapon and colour are set, before the logic rect is read,
				// so the rect callback sees the final figure.
				hero.Update();

				hero.Flip = flip;

				Geom2d.Rect rLogicRect = logicRect(hero, i);

				const float wideTrans = 1000f; // для эффектов, которые имеют большой размер, который невозможно узнать?
				// Target column is 2000 px wide centred on positions[i].x, so fitting is governed
				// by height only: with render height 200, y 0.9 and height 0.5, the figure spans y
				// 80..180.
				SetupViewRect(hero, rLogicRect, new Geom2d.Rect(positions[i].x * renderSize.width - wideTrans, (positions[i].y - heights[i]) * renderSize.height, 2 * wideTrans, heights[i] * renderSize.height));

				if (dstSnapshot == null)
				{
					// Logic rects are recorded only on first draw; a redraw reads them back
					// through the callback, so a missing index falls back to an empty rect.
					logicRects.Add(i, rLogicRect);
				}

				DrawHeroTo(hero, snapshot.Snapshot as RenderTextureRect, null, ref indirectionCount);
				// Resets the colour effect so the next figure or portrait drawn with the shared
				// figure is not tinted.
				hero.ApplyColorEffect(ColorTransform.VoidTransform);
			}

			// Zero means every unit was null and nothing drew into the texture.
			if (indirectionCount == 0)
			{
				// мы ничего не рисовали, надо зачистить текстуру, потому что в буфере снапшота может быть предыдущее состояние
				RenderManager.Instance.ScheduleClearRT(snapshot.Snapshot as RenderTextureRect, new UnityEngine.Color(0f, 0f, 0f, 0f));
			}

			if (dstSnapshot == null)
			{
				// Stored only for a new snapshot; a redraw keeps the params it already holds.
				snapshot.SetParams(action, subAction, units, weapons, logicRects, positions, heights, colorTransforms, flip);
			}

			return snapshot;
		}

		#region redraw

		/// <summary>
		/// Перерисовывает указанный снапшот
		/// </summary>
		/// <param name="snapshot"></param>
		public void Redraw(HumanSnapshot snapshot)
		{
			if (snapshot != null)
			{
				DrawPortrait(
					snapshot.Action,
					snapshot.SubAction,
					hero => snapshot.LogicRect,
					snapshot.Size,
					snapshot.HeroData,
					snapshot.Flip,
					snapshot.Gray,
					snapshot);
			}
		}

		/// <summary>
		/// Перерисовывает указанный снапшот
		/// </summary>
		/// <param name="snapshot"></param>
		public void Redraw(HumanInDropSnapshot snapshot)
		{
			if (snapshot != null)
			{
				DrawPortraitInDrop(
					snapshot.Action,
					snapshot.SubAction,
					hero => snapshot.LogicRect,
					snapshot.Size,
					snapshot.HeroData,
					snapshot.Flip,
					snapshot.Gray,
					snapshot);
			}
		}

		/// <summary>
		/// Перерисовывает указанный снапшот
		/// </summary>
		/// <param name="snapshot"></param>
		public void Redraw(MultiHumanSnapshot snapshot)
		{
			// Unlike the other overloads this one has no null check; snapshot must not be null.
			DrawMultiPortrait(snapshot,
			snapshot.Size,
			snapshot.Action,
			snapshot.SubAction,
			snapshot.Units,
			snapshot.Weapons,
			(hero, i) =>
			{
				Geom2d.Rect rect = Geom2d.Rect.Empty;
				snapshot.LogicRects.TryGetValue(i, out rect);
				return rect;
			},
			snapshot.Positions,
			snapshot.Heights,
			snapshot.ColorTransforms,
			snapshot.Flip);
		}
		#endregion

		/// <summary>
		/// Устанавливает положение, масштаб и прочие условности для рисования юнита
		/// </summary>
		private static void SetupViewRect(Human hero, Geom2d.Rect logicRect, Geom2d.Rect imagePos)
		{
			// позиционируем так, чтобы в картинку попало выбранное логическое окно
			UnityEngine.Vector2 rButtomLeftPointInImage = logicRect.Center.ToVector2();

			// нам нужно, чтобы логическая рамка была вписана в изображение без обрезания (возможно, будут поля по одной из осей)
			float iZoom = System.Math.Min(imagePos.Width / logicRect.Width, imagePos.Height / logicRect.Height);

			rButtomLeftPointInImage *= iZoom;

			hero.Zoom = iZoom;

			// Shifts the figure so the scaled logic-rect centre lands on the centre of imagePos.
			hero.X = -(rButtomLeftPointInImage.x - imagePos.Center.x);
			hero.Y = -(rButtomLeftPointInImage.y - imagePos.Center.y);
		}

		/// <summary>
		/// Создает буфер нужного размера, нарисовывает туда изображение, создает снапшот, связывает их, указывает параметры отрисовки
		/// </summary>
		private HumanSnapshot BuildHumanSnapshot<THumanSnapshot>(Human hero, UnitData unit,
			string subAction,
			Func<Human, Geom2d.Rect> logicRectProc,
			bool flip,
			bool bGraying,
			Geom2d.Size imageSize,
			THumanSnapshot snapshot)
			where THumanSnapshot : HumanSnapshot, new()
		{
			if (snapshot != null)
			{
				imageSize = snapshot.Size;
			}

			bool isReused = snapshot != null;

			Geom2d.Size iRenderSize = imageSize * 1.25f;

			HumanSnapshot resultSnapshot = (HumanSnapshot)CreateWidget(snapshot, imageSize, iRenderSize);

			hero.Update();
			hero.Flip = flip;

			Geom2d.Rect logicRect = logicRectProc(hero);

			SetupViewRect(hero, logicRect, new Geom2d.Rect(0f, 0f, iRenderSize.width, iRenderSize.height));
			hero.PrepareGeometry(Matrix2D.identity);

			if (!isReused)
			{
				resultSnapshot.SetParams(unit,
					hero.Action,
					subAction,
					logicRect,
					flip,
					bGraying);
			}

			return resultSnapshot;
		}

		/// <summary>
		/// Создает снапшот и текстуру под рисование
		/// </summary>
		private TSnapshot CreateWidget<TSnapshot>(TSnapshot snapshot, Geom2d.Size imageSize, Geom2d.Size textureSize)
			where TSnapshot : GeometrySnapshot, new()
		{
			RenderTextureRect renderTexture = RenderManager.Instance.GetRenderTextureRect(RTClass.GeometrySnapshot, (int)(textureSize.width + 0.5f), (int)(textureSize.height + 0.5f), typeof(TSnapshot).ToString());

			if (snapshot == null)
			{
				snapshot = Widget.Spawn<TSnapshot>();
				snapshot.Rect = new Geom2d.Rect(Geom2d.Vector.Empty, imageSize);
			}

			snapshot.SetTextureRect(renderTexture);

			return snapshot;
		}

		/// <summary>
		/// indirection orders the render jobs; only the first call (0) clears rTarget, later calls
		/// draw over it, which lets several figures share one texture.
		/// </summary>
		private void DrawHeroTo(Human hero, RenderTextureRect rTarget, ColorTransformTechique colorTransform, ref int indirection)
		{
			bool firstTime = (indirection == 0);
			hero.PrepareGeometry(Matrix2D.identity);

			// вдруг нам надо применить преобразование цвета
			if (colorTransform != null)
			{
				// рисуем во временный буффер
				RenderManager.IJobHandler jHeroJob = hero.DrawTemporary(indirection++, null, true, new Geom2d.Size(rTarget.Width, rTarget.Height));

				if (jHeroJob != null && jHeroJob.Target != null)
				{
					// копируем его с преобразованием цвета
					RenderManager.Instance.ScheduleImageEffect(jHeroJob.Target, rTarget, firstTime, colorTransform, indirection++);
					// The temporary target is released right after scheduling the copy; the copy
					// job relies on the render manager keeping it usable until then.
					jHeroJob.Target.Release();
				}
			}
			else
			{
				hero.DrawTemporary(indirection++, rTarget, firstTime, Geom2d.Size.Empty);
			}
		}

		/// <summary>
		/// Caches one Human per sex (index 0 male, 1 female), built lazily and reused for every
		/// portrait.
		/// </summary>
		private class Humans
		{
			private string[] actions = {
				"idle",
				"stand",
				"equip_hair",
				"equip_top",
				"equip_pants",
				"equip_boots",
				"equip_misc",
				"equip_face",
				"equip_skin"
			};

			private Human[] man_girl = new Human[2];

			public Human GetHuman(bool isMale, string action, string subAction)
			{
				int iSexIndex = isMale ? 0 : 1;

				// первый раз дергаем
				if (man_girl[iSexIndex] == null)
				{
					man_girl[iSexIndex] = new Human();
					man_girl[iSexIndex].Visible = true;
					man_girl[iSexIndex].IsMale = isMale;
					man_girl[iSexIndex].Construct(actions, false);
					man_girl[iSexIndex].Name = "PHOTO-" + (isMale ? "M" : "F");
					man_girl[iSexIndex].IsPlaying = false;
					man_girl[iSexIndex].Update();
				}

				// выбираем тот экземпляр, который сейчас нужно показать
				if (man_girl[iSexIndex].Action != action)
				{
					man_girl[iSexIndex].Action = action;
				}

				// A named sub-action selects a frame by label; otherwise frame 1, so a reused
				// figure never keeps a frame from a previous call.
				if (!String.IsNullOrEmpty(subAction))
				{
					man_girl[iSexIndex].GoToFrame(subAction);
				}
				else
				{
					man_girl[iSexIndex].GoToFrame(1);
				}

				return man_girl[iSexIndex];
			}

			public void Clear()
			{
				for (int i = 0; i < 2; ++i)
				{
					if (man_girl[i] != null)
					{
						man_girl[i].Deconstruct();
						man_girl[i] = null;
					}
				}
			}
		}

		private Humans humans = new Humans();
	}
}
