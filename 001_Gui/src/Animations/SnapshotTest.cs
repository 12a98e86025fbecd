/*
 * Provides debug testers that draw animated objects with Unity IMGUI buttons. AnimTester holds a
 * name and a position, and GuiRect offsets every button by that position. HeroTester lays out
 * action buttons in a grid, effect toggles and a flip button, then draws the hero on repaint.
 * PetTester and HumanTester draw their own controls first. They then shift mPosition down, call
 * the base layout, and restore the position. CommonTester instantiates an animation by name and
 * draws it either directly in OnGUI or through GuiRenderPrepare and GuiRender.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Animations;
using Logic;
using Gui;
using Geom2d;
using Ionic.Zip;
using static Graphics.BatchedRender;

namespace Animations
{
	public abstract class AnimTester
	{
		public AnimTester(string name)
		{ mName = name; }

		public string Name { get { return mName; } }

		public Geom2d.Vector Position
		{
			get { return mPosition; }
			set { mPosition = value; }
		}

		public abstract void Update();
		public abstract void OnGUI(Matrix2D transform);

		#region HELPER
		protected Geom2d.Vector mPosition = Geom2d.Vector.Zero;
		private string mName;

		protected UnityEngine.Rect GuiRect(float x, float y, float w, float h)
		{ return new UnityEngine.Rect(mPosition.x + x, mPosition.y + y, w, h); }
		#endregion
	}

	public class HeroTester : AnimTester
	{
		public HeroTester(string name) : base(name) { }

		/// <summary>
		/// Subclasses call this from their constructors; Update and OnGUI require it to have run,
		/// since mHero is set only here.
		/// </summary>
		protected void Init(Hero hero)
		{
			mHero = hero;
			mHero.Construct(false);
			mHero.Action = String.Empty;
			mHero.Visible = true;
		}

		public override void Update()
		{
			mHero.Update();
		}

		public override void OnGUI(Matrix2D transform)
		{
			// The position is saved and restored at the end, so the shifts made during layout do
			// not accumulate across OnGUI calls.
			Vector position = mPosition;

			float BW = 120;
			float BH = 17;
			int BC = 8;

			LabelsList actions = mHero.ActionsLabels;
			List<Pair<int, string>> list = actions != null ? actions.ListAll : null;
			int amount = list != null ? list.Count : 0;
			// Eight buttons per row, e.g. i = 9 lands in column 1, row 1, at (120, 17).
			for (int i = 0; i < amount; ++i)
			{
				if (GUI.Button(GuiRect((i % BC) * BW, (i / BC) * BH, BW, BH), list[i].second))
					mHero.Action = list[i].second;
			}
			// Skips the grid rows plus one blank row, e.g. 10 actions give (10+7)/8 + 1 = 3 rows,
			// which is 51 px.
			mPosition.y += ((amount + BC - 1) / BC + 1) * BH;

			// The caption and the toggled effect are both picked by the same index j.
			for (int j = 0; j < 6; ++j)
			{
				string btnCaption = String.Empty;
				switch (j)
				{
					case 0:
						btnCaption = "stun";
						break;
					case 1:
						btnCaption = "sleep";
						break;
					case 2:
						btnCaption = "paralyze";
						break;
					case 3:
						btnCaption = "freeze";
						break;
					case 4:
						btnCaption = "net";
						break;
					case 5:
						btnCaption = "force_field";
						break;
				}

				if (GUI.Button(GuiRect(j * 80.0f, 0.0f, 80.0f, 17.0f), btnCaption))
				{
					switch (j)
					{
					case 0:
						mHero.StunEffect = !mHero.StunEffect;
						break;
					case 1:
						mHero.SleepEffect = !mHero.SleepEffect;
						break;
					case 2:
						mHero.ParalyzeEffect = !mHero.ParalyzeEffect;
						break;
					case 3:
						mHero.FreezeEffect = !mHero.FreezeEffect;
						break;
					case 4:
						mHero.NetEffect = !mHero.NetEffect;
						break;
					case 5:
						mHero.ForceFieldEffect = !mHero.ForceFieldEffect;
						break;
					}
				}
			}
			mPosition.y += 17;

			if (GUI.Button(GuiRect(0, 0, 80, 17), "filp"))
				mHero.Flip = !mHero.Flip;
			mPosition.y += 350;

			mPosition.x += 200;
			// OnGUI runs for several event types, and drawing happens only during repaint.
			if (UnityEngine.Event.current.type.Equals(EventType.repaint))
			{
				transform = transform * Matrix2D.Translate (mPosition.x - UnityEngine.Screen.width / 2, mPosition.y - UnityEngine.Screen.height / 2);
				mHero.PrepareGeometry(transform);
				mHero.Draw(null);
			}
			mPosition = position;
		}

		public AnimationObject Animation { get { return mHero; }}

		#region HELPER
		protected Hero mHero;
		#endregion
	}

	public class PetTester : HeroTester
	{
		public PetTester() : base("Pet")
		{
			mPet = new Pet();
			mPet.Type = "Robot";
			Init(mPet);
		}

		public override void OnGUI(Matrix2D transform)
		{
			const float H = 17;
			const float W = 100;
			for (int i = 0; i < vTypes.Length; ++i)
			{
				if (GUI.Button(GuiRect(i * W, 0, W, H), vTypes[i]))
				{
					mPet.Type = vTypes[i];
				}
			}

			if (GUI.Button(GuiRect(0, 25, W, H), "HP+"))
			{
				// Each press moves the HP bar by a third, e.g. 1.0 becomes about 0.667.
				mPet.ShowHpBar(mPet.CurrentHP + 1.0f / 3);
			}
			if (GUI.Button(GuiRect(W, 25, W, H), "HP-"))
			{
				mPet.ShowHpBar(mPet.CurrentHP - 1.0f / 3);
			}

			// Shifts the base layout 50 px down, below the type buttons at y 0 and the HP buttons
			// at y 25.
			Geom2d.Vector position = mPosition;

			mPosition.y += 50;
			base.OnGUI(transform);

			mPosition = position;
		}

		#region HELPER
		protected Pet mPet;
		protected String[] vTypes = {"Robot", "Robo_Girl", "Spider", "Bull_Terrier", "Death_Jr",
			"Poring_oil", "Zombie", "Oven", "Dracula", "Count_Dracula", "Duke_Dracula"
		};
		#endregion
	}

	public class HumanTester : HeroTester
	{
		public HumanTester() : base("Human")
		{
			mHuman = new Human();

			Init(mHuman);

			mHuman.Action = "idle";
			mHuman.Hair = "t10";
			mHuman.Cap = "t8";
			mHuman.Pants = "t5";
			mHuman.Boots = "t5";
			// Boots, pants and hair each get a two-color list, and Colorize is called after all
			// three are set.
			mHuman.SetBootsColor(new List<int>{ new Color32(1u, 0u, 0u).color_s, new Color32(0.5f, 0.5f, 0f).color_s });
			mHuman.SetPantsColor(new List<int>{ new Color32(0.2f, 0.8f, 0.4f).color_s, new Color32(1f, 0.5f, 0.7f).color_s });
			mHuman.SetHairColor(new List<int>{ new Color32(0.7f, 0.5f, 0.7f).color_s, new Color32(0.4f, 0.5f, 0.7f).color_s });
			mHuman.Colorize();

			mHuman.AddToAnimationPresenter();
		}

		public override void OnGUI(Matrix2D transform)
		{
			float BW = 120;
			float BH = 17;

			if (GUI.Button(GuiRect(0, 0, BW, BH), mHuman.IsMale ? "Male" : "Female"))
				mHuman.IsMale = !mHuman.IsMale;
			Geom2d.Vector position = mPosition;

			mPosition.x += 0;
			mPosition.y += BH;

			base.OnGUI(transform);

            mPosition = position;
		}

		protected Human mHuman;
	}

	/// <summary>
	/// Обертка для теста объектов на анимации.
	/// </summary>
	public class CommonTester : AnimTester
	{
		#region INIT

		///<param name="isSimpleDraw">испольльзовать простую модель рисования объекта</param>
		public CommonTester(string testName, bool isSimpleDraw) : base(testName)
		{
			mSimpleDraw = isSimpleDraw;

			// создаем анимацию из имеющихся в системе шаблонов
			mAnimation = AniManager.Instantiate(testName);
			mAnimation.Play((SByte)1, true);
		}

		public override void Update()
		{
			mAnimation.Tick();
		}

		public override void OnGUI(Matrix2D transform)
		{ 
			Geom2d.Vector position = mPosition;

			float BH = 17; // BUTTON HEIGHT
			position.x += 0;
			// Uses a local copy, so mPosition is unchanged; the animation is drawn 17*3 + 60 = 111
			// px below it.
			position.y += BH * 3 + 60;

			if (UnityEngine.Event.current.type.Equals(EventType.repaint))
			{
				float iZoom = 1.0f;
				transform = transform * Matrix2D.TranslateScale (position.x - UnityEngine.Screen.width / 2, position.y - UnityEngine.Screen.height / 2, iZoom, iZoom);
				mAnimation.PrepareGeometry(transform);

				if(mSimpleDraw)
				{ 	// просто рисуем в очередь
					mAnimation.Draw(null);
				}
			}
		}

		/// <summary>
		/// Does nothing when simple drawing is chosen, in which case OnGUI draws instead.
		/// </summary>
		public virtual void GuiRenderPrepare()
		{
			if(!mSimpleDraw)
			{	
				((Graphics.BatchedRender.IInternalRender)mAnimation).Prepare();
			}
		}

		public virtual void GuiRender()
		{
			if(!mSimpleDraw)
			{	
				((Graphics.BatchedRender.IInternalRender)mAnimation).Draw(Geom2d.Rect.Empty,
					Matrix2D.identity,
					UnityEngine.Color.white,
					RenderOptions.NORMAL,
					Matrix2D.identity);
			}
		}

		#endregion

		#region HELPER

		private CAnimation mAnimation;

		/// <summary>
		/// The default is replaced by the constructor argument.
		/// </summary>
		private bool mSimpleDraw = true;

		#endregion
	}
}
