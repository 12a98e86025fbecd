/*
 * Unity entry point for the animation test scene. Start sets the static Instance, creates
 * GameCore, and reads resources, atlases and fonts, with an hd or sd suffix on three of the fonts.
 * It then queues two LoadResourcesTask items. The first carries a LoadAnimationsTask, and the
 * second carries a CustomTask that builds the tester list and sets isLoaded. FixedUpdate ticks
 * tweens, runs tasks and updates the current tester. OnPreRender begins the render, and the
 * repaint pass of OnGUI ends it after drawing the selected tester.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;
using Event = UnityEngine.Event;

namespace Animations
{
	public class AnimTaskManager:TaskManager
	{
		public AnimTaskManager()
		{
		}
	}
	public class AnimationPlayer:MonoBehaviour
	{
		public static AnimationPlayer Instance = null;
		private bool isLoaded = false;
		
		AnimTaskManager taskManager = new AnimTaskManager();
		
		int nFrameId;
		float k = 0.99f;
		float fps;
		
		/// <summary>
		/// Starting at 2 while the list is empty makes the FixedUpdate bounds check skip tester
		/// updates until loading resets it to 0.
		/// </summary>
		int testStage = 2;
		List<AnimTester> mTesters = new List<AnimTester>();
		
		void Start () 
		{
			
			Instance = this;
			Log.d("START");
			GameCore.Instance = new GameCore();
			GameCore.Instance.showAnimationTrees = true;

			LoadResourcesTask task = null;
			
			Gui.ResourceManager.Singleton.Read("config/resources");
			Gui.ResourceManager.Singleton.ReadAtlases("atlases");
			string prefix = GuiScreenInfo.IsHd() ? "(hd)" : "(sd)";
			Gui.ResourceManager.Singleton.ReadFonts("fonts/european_small" + prefix);
			Gui.ResourceManager.Singleton.ReadFonts("fonts/european_medium" + prefix);
			Gui.ResourceManager.Singleton.ReadFonts("fonts/european_large" + prefix);
			Gui.ResourceManager.Singleton.ReadFonts("fonts/european_huge");
			Shader.SetGlobalColor("_Tone", Color.white);
			task = new LoadResourcesTask(null);
			
			taskManager.addTask(task);
			task.taskManager.addTask(new LoadAnimationsTask());
			
			task = new LoadResourcesTask(null);
			taskManager.addTask(task);
			task.taskManager.addTask(new CustomTask(
				delegate { return true; }, 
				delegate 
				{ 
					isLoaded = true;
					// If any tester constructor throws, isLoaded is cleared so OnGUI draws
					// nothing. Testers added before the throw stay in the list.
					try
					{
						PetTester petTest = new PetTester();
						petTest.Position = new Geom2d.Vector(10, 50);
						mTesters.Add(petTest);
						
						HumanTester humanTest = new HumanTester();
						humanTest.Position = new Geom2d.Vector(10, 50);
						mTesters.Add(humanTest);
						
						MinigameTester minigameTest = new MinigameTester();
						minigameTest.Position = new Geom2d.Vector(50, 100);
						mTesters.Add(minigameTest);
						
						CommonTester commonTest = new CommonTester("test_mask", true);
						commonTest.Position = new Geom2d.Vector(400, 100);
						mTesters.Add(commonTest);
						
						commonTest = new CommonTester("minigame_progress", false);
						commonTest.Position = new Geom2d.Vector(400, 100);
						mTesters.Add(commonTest);
						
						BattleActionGridTester baTest = new BattleActionGridTester();
						baTest.Position = new Geom2d.Vector(150, 200);
						mTesters.Add(baTest);
						
						commonTest = new CommonTester("gui_torn_anim", false);
						commonTest.Position = new Geom2d.Vector(400, 400);
						mTesters.Add(commonTest);
						
						commonTest = new CommonTester("fireworks", false);
						commonTest.Position = new Geom2d.Vector(400, 400);
						mTesters.Add(commonTest);
						
						commonTest = new CommonTester("progress_hp_pet", false);
						commonTest.Position = new Geom2d.Vector(400, 400);
						mTesters.Add(commonTest);
						testStage = 0;
					}
					catch(System.Exception e)
					{
						Log.wtf("Loading faield: ", e);
						isLoaded = false;
					}
					if (isLoaded)
						Log.d("Loaded");
				},
			"Init AnimationPlayer"));
		}
		
		public void FixedUpdate()
		{
			TweenManagerAccessor.Tick(Time.deltaTime);
			taskManager.proceedTasks();
			if (testStage < mTesters.Count)
				mTesters[testStage].Update();
			
		}
		
		// Update is called once per frame
		void Update () {
			
		}
		
		void OnPreRender()
		{
			DeferredWorkCollector.Run();
			RenderManager.Instance.BeginRender();
			RenderManager.Instance.RenderOffscreenJobs();
		}

		void OnGUI () 
		{
			if (!isLoaded){
				return;
			}
			
			GUILayout.Label("FPS: " + 1.0f/(fps/(k/(1-k))));
			GUILayout.Label(nFrameId.ToString());
			Matrix4x4 transform = Camera.main.cameraToWorldMatrix * 
				Matrix4x4.TRS(new Vector3(Screen.width*0.5f, Screen.height*0.5f, 0), Quaternion.identity, Vector3.one);
			// Forces the z scale to 1 and the z translation to 0 before the matrix is turned into
			// a Matrix2D.
			transform.m22 = 1f;
			transform.m23 = 0;

		    // The label names the next tester, and the modulo wraps from the last index back to 0.
		    if(GUI.Button(new Rect(10,10,100,20), mTesters[(testStage+1) % mTesters.Count].Name))
			{
				testStage = (testStage + 1) % mTesters.Count;
			}
			
			mTesters[testStage].OnGUI(new Matrix2D(transform));
			
			// Render order matters: the common tester prepares, deferred work runs, onscreen jobs
			// render, and the common tester renders. EndRender then closes the BeginRender from
			// OnPreRender, so nFrameId counts repaints.
			if (Event.current.type.Equals (EventType.Repaint)) {
				CommonTester commonTest = mTesters[testStage] as CommonTester;
				if (commonTest != null)
					commonTest.GuiRenderPrepare();
				DeferredWorkCollector.Run();
				RenderManager.Instance.RenderOnscreenJobs();
				if (commonTest != null)
					commonTest.GuiRender();
				RenderManager.Instance.EndRender();
				nFrameId++;
			}
		}
	}
}
