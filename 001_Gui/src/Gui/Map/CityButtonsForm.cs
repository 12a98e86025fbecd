/*
 * City menu form that slides five wing panels in on construction, routes every button to one press
 * handler, and shows lock images for roulette and genetics while the hero level is below their
 * minimums. Each unlocked button spawns its target form and destroys this one, while a locked one
 * shows a message with the required level instead. Any touch, or a task quest button click, plays
 * the closing animations, and when a closing animation completes the form destroys itself one
 * frame later. A task quest button for the City screen is created and refreshed through
 * QuestManager.
 */
using System.Collections.Generic;
using Gui.Animation;
using Logic;
using Logic.Roulette;
using Gui.TaskQuests;

using GameplayStatics = Gameplay.GameplayStatics;

namespace Gui.Map
{

public class CityButtonsForm : Form, QuestAvatarFormInterface {
    [BindWidget("wing_bg_left")]
    private AnimableWidget _wing_bg_left;
    [BindWidget("wing_buttons_left")]
    private AnimableWidget _wing_buttons_left;
    [BindWidget("wing_bg_right")]
    private AnimableWidget _wing_bg_right;
    [BindWidget("wing_buttons_right")]
    private AnimableWidget _wing_buttons_right;
    [BindWidget("wing_bg_bottom")]
    private AnimableWidget _wing_bg_bottom;
    [BindWidget("btn_roulette")]
    private ButtonWidget _btn_roulette;
    [BindWidget("btn_genetic")]
    private ButtonWidget _btn_genetic;
	[BindWidget("btn_laboratory")]
    private ButtonWidget _btn_laboratory;
	[BindWidget("btn_shop")]
    private ButtonWidget _btn_shop;
	[BindWidget("btn_clubs")]
    private ButtonWidget _btn_clubs;
    [BindWidget("btn_masters")]
    private ButtonWidget _btn_masters;
    [BindWidget("btn_group")]
    private ButtonWidget _btn_group;
    [BindWidget("btn_salon")]
    private ButtonWidget _btn_salon; 
    [BindWidget("roulette_lock")]
    private ImageWidget _rouletteLock;
    [BindWidget("genetics_lock")]
    private ImageWidget _geneticsLock;
    [BindWidget("qbutton")]
    private Widget _questButton;

    /// <summary>
    /// Task quest buttons placed on this form; QuestManager may create or replace the list through
    /// the ref argument.
    /// </summary>
    private List<QuestButtonWidget> _questsPlaces;

    /// <summary>
    /// Set by the first closing animation that completes, so the five wings schedule only one
    /// destroy.
    /// </summary>
    private bool _destroying = false;

    /// <summary>
    /// Screen key under which QuestManager looks up task quest buttons for this form.
    /// </summary>
    public static readonly string SCREEN_CITY = "City";

    protected override void _ConstructHierarchy() {
        base._ConstructHierarchy();

        ApplyProto("Map/CityButtonsForm");
    }

    protected override void _OnConstructed() {
        base._OnConstructed();
        
        // Every descendant button is subscribed, and buttons that match no case in _OnBtbPress do
        // nothing when pressed.
        foreach (var b in SelectDescendantsByType<ButtonWidget>()) {
            b.pressed += _OnBtbPress;
        }
        _rouletteLock.Visible = GameData.hero.lvl < RouletteModel.MinHeroLevel;
        _geneticsLock.Visible = GameData.hero.lvl < HeroData.GENETIC_REQUIRED_LEVEL;
        _showCityButtons(true);
        showQuestAvatar(null);
    }

    private void _OnQuestClick(QuestButtonWidget btn) {
        _showCityButtons(false);
    }

    private void _OnBtbPress(ButtonWidget button) {
        if (button == _btn_roulette) {
            // Uses the same level test as the lock image, so a locked button explains the
            // requirement instead of opening the feature.
            if (GameData.hero.lvl < RouletteModel.MinHeroLevel) {
                var msgForm = MessageForm.Wait("ROULETTE_REQ_LEVEL_TEXT");
                msgForm.setMessageTextParams(RouletteModel.MinHeroLevel);
            } else {
                GameplayStatics.Roulette.Display();
                Destroy();
            }
        } else if (button == _btn_genetic) {
            if (GameData.hero.lvl < HeroData.GENETIC_REQUIRED_LEVEL) {
                var msgForm = MessageForm.WaitGenetics("GENETIC_REQ_LEVEL_TEXT");
                msgForm.setMessageTextParams(HeroData.GENETIC_REQUIRED_LEVEL);
            } else {
                GeneticsForm.Spawn();
                Destroy();    
            }
        } else if (button == _btn_laboratory) {
            LabForm.Spawn();
            Destroy();
        } else if (button == _btn_shop) {
            Widget.Spawn<CityShopForm>();
            Destroy();
        } else if (button == _btn_clubs) {
            GroupClubForm.Spawn();
            Destroy();
        } else if (button == _btn_masters) {
            TrainingForm.Spawn(); 
            Destroy();
        } else if (button == _btn_group) {
            GroupsForm.Show();
            Destroy();
        } else if (button == _btn_salon) {
            Widget.Spawn<BoutiqueForm>();
            Destroy();
        }
    }

    public override void HandleTouch(global::Touch touch) {
        // Closing starts before base handling, and turning touches off afterwards keeps later
        // touches from restarting the animations during the close.
        _showCityButtons(false);
		base.HandleTouch(touch);
        WantTouches = false;
    }
        
    private void _showCityButtons(bool expand) {
        if (expand) {
            _startAnimation(_wing_bg_left, "CityButton_BgOn_Left", true);
            _startAnimation(_wing_buttons_left, "CityButton_ButtonsOn_Left", true);
            _startAnimation(_wing_bg_right, "CityButton_BgOn_Right", true);
            _startAnimation(_wing_buttons_right, "CityButton_ButtonsOn_Right", true);
            _startAnimation(_wing_bg_bottom, "CityButton_BgOn_Bottom", true);
        } else {
            _startAnimation(_wing_bg_left, "CityButton_BgOff_Left", false);
            _startAnimation(_wing_buttons_left, "CityButton_ButtonsOff_Left", false);
            _startAnimation(_wing_bg_right, "CityButton_BgOff_Right", false);
            _startAnimation(_wing_buttons_right, "CityButton_ButtonsOff_Right", false);
            _startAnimation(_wing_bg_bottom, "CityButton_BgOff_Bottom", false);

            Audio.SoundManager.PlaySoundCoroutine("city_click_out");
        }
    }

    private void _startAnimation(AnimableWidget animable, string animProto, bool on) {
        // Stopping first lets a new direction interrupt an animation that is already running.
        animable.StopAnimation();
        animable.SetAnimation(animProto);
		animable.animationStarted += (w) => {
			_setVisibleState(w, true, on);
		};
		animable.animationCompleted += (w) => {
			_setVisibleState(w, false, on);
		};
        animable.StartAnimation();
    }

    private void _setVisibleState(AnimableWidget w, bool isStart, bool on) {
         // While any animation runs, the wing is visible and its buttons ignore touches; at
         // completion it stays visible only for an opening animation, and its buttons accept
         // touches again. Example: closing gives Visible true at the start and false at
         // completion.
         w.Visible = isStart || on;

         foreach (var b in w.SelectDescendantsByType<ButtonWidget>()) {
             b.WantTouches = !isStart;
         }

         // Only a completed closing animation leads to destruction.
         if (!isStart && !on && !_destroying) {
             _destroying = true;
             global::GameCore.Instance.StartCoroutine(_destroy());
         }
    }

    private System.Collections.IEnumerator _destroy() {
        // Waiting one frame keeps Destroy out of the animation completion callback.
        yield return null;
        Destroy();
    }

	public void showQuestAvatar(QuestAvatar questAvatar) {
        // The button is added only when QuestManager reports that one is needed; afterwards all
        // task buttons are refreshed for the City screen.
        if (QuestManager.needCreateTaskButton(SCREEN_CITY, _questButton.Name, _questsPlaces)) {
            QuestManager.addTaskQuestButton(_questButton, ref _questsPlaces, _OnQuestClick);
        }
        QuestManager.updateTaskQuestButtonsOnForm(_questsPlaces, SCREEN_CITY, true);
	}

	public void clickQuestButton(TaskQuestData questData) {
        QuestManager.doClickTaskQuestButton(questData, _questsPlaces);
	}
}

}
