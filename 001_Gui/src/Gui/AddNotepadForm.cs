/*
 * Lets the player add a chosen hero to their notes as a friend or an enemy, or put that hero's
 * name on the chat blacklist. Show spawns the form and Init stores the hero id and name, shows the
 * name and asks GameData for the hero so that HeroPortraitHanlder can fill in the portrait later.
 * The three checkboxes work as one radio group through CheckBoxHandler, with enemy selected at
 * start. The add button acts on whichever box is checked and closes the form, and the close button
 * only closes it.
 */
using Logic;
using static GameCore;
using Common;

namespace Gui
{
    public class AddNotepadForm : Form, IFancyForm
    {
        [Gui.BindWidget("label_name")] private TextWidget _lbl_name;
        [Gui.BindWidget("editbox_comment")] private EditBoxWidget _editbox_comment;
        [Gui.BindWidget("checkbox_friend")] private CheckBoxWidget _checkbox_friend;
        [Gui.BindWidget("checkbox_enemy")] private CheckBoxWidget _checkbox_enemy;
        [Gui.BindWidget("checkbox_blacklist")] private CheckBoxWidget _checkbox_blacklist;
        [Gui.BindWidget("portrait")] private HeroPortraitWidget _portrait;
        [Gui.BindWidget("button_close")] private ButtonWidget _btn_close;
        [Gui.BindWidget("button_add")] private ButtonWidget _btn_add;

        /// <summary>
        /// Set by Init and sent as friendId or enemyId by the add button.
        /// </summary>
        private int _hero_id;
        /// <summary>
        /// Kept because the blacklist call takes the hero's name rather than the id.
        /// </summary>
        private string _hero_name;

        // fancy-stuff
        System.Action<System.Action> IFancyForm.CreateAppearEffect()
        {
            // The callback is passed straight through to the kick-in effect, so it runs when that
            // effect completes it.
            return callback => Fx_KickIn(callback);
        }

        System.Action<System.Action> IFancyForm.CreateConcealEffect()
        {
            return callback => Fx_KickOut(callback);
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Notepad/AddNotepadForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // Enemy is the default choice, so pressing add without touching the boxes adds the
            // hero as an enemy.
            _checkbox_friend.SetStatus(CheckBoxWidget.Status.Unchecked);
            _checkbox_enemy.SetStatus(CheckBoxWidget.Status.Checked);
            _checkbox_blacklist.SetStatus(CheckBoxWidget.Status.Unchecked);

            _checkbox_friend.pressed += CheckBoxHandler;
            _checkbox_enemy.pressed += CheckBoxHandler;
            _checkbox_blacklist.pressed += CheckBoxHandler;

            _btn_add.pressed += ButtonHandler;
            _btn_close.pressed += ButtonHandler;
        }

        // init addnotepadform
        public static void Show(int hero_id, string hero_name)
        {
            // If Spawn returns null, Init is skipped and no form is set up.
            AddNotepadForm addForm = Spawn<AddNotepadForm>();
            if (addForm != null)
            {
                addForm.Init(hero_id, hero_name);
            }
        }

        private void Init(int hero_id,string hero_name)
        {
            _hero_id = hero_id;
            _hero_name = hero_name;
            _lbl_name.Text = hero_name;
            // The portrait stays as built until the hero data arrives through HeroPortraitHanlder.
            GameData.getHero(hero_id, HeroPortraitHanlder);
        }

        private void CheckBoxHandler(CheckBoxWidget widget)
        {
            System.Func<bool, CheckBoxWidget.Status> status = c => c ? CheckBoxWidget.Status.Checked : CheckBoxWidget.Status.Unchecked;
            // The pressed box becomes checked and the other two unchecked, even when the pressed
            // box was already checked, so exactly one choice stays selected.
            System.Action<CheckBoxWidget> setStatus = (w) => { w.SetStatus(status(w == widget)); };
            setStatus(_checkbox_friend);
            setStatus(_checkbox_enemy);
            setStatus(_checkbox_blacklist);
        }

        private void ButtonHandler(ButtonWidget button)
        {
            if (button == _btn_close)
            {
                Destroy();
            }
            else if (button == _btn_add)
            {
                // Boxes are checked in the order friend, enemy, blacklist and only the first
                // checked one acts; if none is checked, add just closes the form.
                if(_checkbox_friend.GetStatus() == CheckBoxWidget.Status.Checked)
                {
                    Logic.ProtocolModels.NoteAddFriendRequestProtocolModel request = new Logic.ProtocolModels.NoteAddFriendRequestProtocolModel();
                    request.friendId = _hero_id;
                    // The comment is trimmed before sending.
                    request.comment = Common.TextHelper.trim(_editbox_comment.EditWidget.Text);
                    NetworkClient.SendQuery("note.addf", request);
                }
                else if(_checkbox_enemy.GetStatus() == CheckBoxWidget.Status.Checked)
                {
                    Logic.ProtocolModels.NoteAddEnemyRequestProtocolModel request = new Logic.ProtocolModels.NoteAddEnemyRequestProtocolModel();
                    request.enemyId = _hero_id;
                    request.comment = Common.TextHelper.trim(_editbox_comment.EditWidget.Text);
                    NetworkClient.SendQuery("note.adde", request);
                }
                else if(_checkbox_blacklist.GetStatus() == CheckBoxWidget.Status.Checked)
                {
                    ChatClient.AddPlayerToBlackList(_hero_name);
                }

                // The form closes right after the query is sent, without waiting for a reply.
                Destroy();
            }
        }

        // get hero portrait
        private bool HeroPortraitHanlder(Logic.Event e)
        {
            // Casts the event owner to HeroData and shows its portrait at the hero's level before
            // making the portrait widget visible.
            var hero = e.owner as HeroData;
            _portrait.setPortraitData(hero, hero.lvl, false);
            _portrait.Visible = true;
            return true;
        }
    }
}
