/*
 * Icon for a task quest that shows the quest's avatar through a switch of named images. The q21
 * avatar is swapped for an image that matches the hero's class. _testRotateIcons steps the switch
 * through q1 to q24, one image every 1.5 seconds.
 */
using Logic;

namespace Gui.Map
{
	public sealed class TaskQuestIcon : QuestIconWidget
	{
		[BindWidget("avatars")]
		private SwitchWidget _avatarSwitch;

		public TaskQuestIcon()
		{
		}

		
		protected sealed override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();

			this.ApplyProto("Map/TaskQuestIcon");

		}
		
		/// <summary>
		/// Logs an error and does nothing if the avatar or the bound switch is null.
		/// </summary>
		public void SetAvatar(QuestAvatar questAvatar)
		{
			if (questAvatar == null)
			{
				Log.e("Failed to set task quest avatar: Passed QuestAvatar is null");
				return;
			}
			
			if (this._avatarSwitch == null)
			{
				Log.e("Failed to set task quest avatar: Avatars Switch is null");
				return;
			}

			string image = questAvatar.image;

			// Only q21 depends on the hero's class. Any class not listed here keeps q21.
			if (image == "q21") {
				switch ((HeroStyle) GameData.hero.classID) {
				case HeroStyle.Karaoke:
					image = "q3";
					break;
				case HeroStyle.Club:
					image = "q4";
					break;
				case HeroStyle.Rock:
					image = "q5";
					break;
				case HeroStyle.Urban:
					image = "q6";
					break;
				}
			}

			this._avatarSwitch.Switch(image);
		}

		/// <summary>
		/// The queued function always returns true, so the rotation never stops on its own. After
		/// q24 it wraps back to q1.
		/// </summary>
		private void _testRotateIcons()
		{
			float duration = 1.5f;
			float time = 0;
			int q = 0;
			ContinuousInvoke.Enqueue(delegate() { 
					time += UnityEngine.Time.smoothDeltaTime;
					bool ready = time >= duration;
					if (ready)
					{
						time = 0;
						q++;
						if (q > 24) 
						{
							q = 1;
						}
						this._avatarSwitch.Switch("q" + q);
					}
					
					return true; });
		}

	}
}
