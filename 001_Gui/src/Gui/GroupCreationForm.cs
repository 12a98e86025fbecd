/*
 * Drives a form that registers a new group or edits an existing one, including a two-sided emblem
 * picker. Show reuses the open form or spawns one, copies the given group into it and calls
 * _initData. _initData sets texts by mode, then fills the pattern stack, the colour stack and the
 * preview. Picking in the upper stack changes the active side's pattern and refills the lower
 * colour stack; picking a colour changes only the colour, and both redraw the preview. The action
 * button sends group.create or group.modify, and SaveChanges copies the edited group and emblem
 * back into GameData.
 */
using static GameCore;
using Logic;
using Logic.Group;
using Logic.ProtocolModels;

namespace Gui
{
    public sealed class GroupCreationForm : MainForm
    {
        public enum CreateMode
        {
            MODE_CREATE = 1,
            MODE_MODIFY
        }

        private enum EmblemMode
        {
            EMBLEM_FRONT = 1,
            EMBLEM_BACK
        }

        /// <summary>
        /// Stars needed to create a group. It is checked against hero.stars before sending and is
        /// shown by _setCreationPrice.
        /// </summary>
        private const int CREATE_COST = 600;
        /// <summary>
        /// Reals charged for changing an existing group's emblem. Description-only edits do not
        /// check any cost.
        /// </summary>
        private const int MODIFY_EMBLEM_REALS_COST = 20;

        /// <summary>
        /// Working copy of the group. Show fills it and the action button writes the inputs into
        /// it, so GameData's group changes only through SaveChanges.
        /// </summary>
        private GroupData _group = new GroupData();
        private CreateMode _mode = CreateMode.MODE_CREATE;
        /// <summary>
        /// Preview snapshot attached to _widgetPlace. This form owns it and destroys it before
        /// every redraw.
        /// </summary>
        private GeometrySnapshot _imgEmblem;
        /// <summary>
        /// Emblem being edited. fr and bg are the front and back pattern ids, and frc and bgc are
        /// their colours, as read by the stacks and the request models.
        /// </summary>
        private GroupEmblemData _emblem = new GroupEmblemData();
        private EmblemMode _emblemMode = EmblemMode.EMBLEM_FRONT;

        [BindWidget("title")]
        InfoTitleWidget _textTitle;
        [BindWidget("button_action")]
        ButtonWidget _buttonAction;
        [BindWidget("label_cost")]
        TextWidget _textCost;
        [BindWidget("editbox_group_name")]
        EditBoxWidget _editboxGroupName;
        [BindWidget("edit_group_description")]
        EditWidget _editGroupDescription;

        [BindWidget("image_status")]
        ImageWidget _imageStatus;
        [BindWidget("label_status")]
        TextWidget _labelStatus;
        [BindWidget("image_style")]
        ImageWidget _imageStyle;

        [BindWidget("place")]
        Widget _widgetPlace = null;
        [BindWidget("button_tabs")]
        ButtonGroupWidget _buttonTabs = null;

        [BindWidget("upstack")]
        EmblemScrollableStackWidget _upStack;
        [BindWidget("uparea")]
        ScrollAreaWidget _upArea;
        [BindWidget("upbar")]
        ScrollBarWidget _upScroll;

        [BindWidget("downstack")]
        EmblemScrollableStackWidget _downStack;
        [BindWidget("downarea")]
        ScrollAreaWidget _downArea;
        [BindWidget("downbar")]
        ScrollBarWidget _downScroll;

        /// <summary>
        /// Size of the large preview, separate from EmblemItemWidget.snaphotSize, which the stacks
        /// use.
        /// </summary>
        static Geom2d.Size snaphotSize = new Geom2d.Size(250, 250);

        public GroupCreationForm()
        {
        }

        /// <summary>
        /// The as cast yields null when no form of this type is found. Every static entry point
        /// checks for that.
        /// </summary>
        static GroupCreationForm Instance()
        {
            return Form.Query(form => form is GroupCreationForm) as GroupCreationForm;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Group/GroupCreationForm");
        }

        /// <summary>
        /// Each stack is bound to its own scroll area and bar: the upper one for patterns, the
        /// lower one for colours.
        /// </summary>
        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _editboxGroupName.EditWidget.changed += _editboxGroupName_changed;
            _buttonAction.pressed += _buttonAction_pressed;
            _buttonTabs.pressed += _buttonTabs_pressed;

            _upStack.SetArea(_upArea);
            _upStack.SetScroll(_upScroll);
            _upStack.selected += _upStack_selected;

            _downStack.SetArea(_downArea);
            _downStack.SetScroll(_downScroll);
            _downStack.selected += _downStack_selected;
        }

        void _initData()
        {
            HeroClassData heroClassData = GameData.getClass(GameData.hero.classID);
            if (heroClassData != null)
            {
                // The flags are tested in order, so a class with several flags takes the first
                // match. Karaoke and a class with none of the four flags both get frame 0.
                _imageStyle.ImageFrame = (uint)(heroClassData.isKaraoke ? 0 : heroClassData.isClub ? 1 : heroClassData.isRock ? 2 : heroClassData.isUrban ? 3 : 0);
            }

            // Create mode starts from blank fields and shows the star price. _emblem is not reset
            // here, so it keeps whatever the form already held.
            if (_mode == CreateMode.MODE_CREATE)
            {
                _textTitle.SetTextID("GROUP_CREATE_TITLE");
                _editboxGroupName.setState(EditBoxWidget.State.ENABLED);
                _editboxGroupName.EditWidget.Text = string.Empty;
                _textCost.Visible = true;                
                _setCreationPrice(CREATE_COST);
                _buttonAction.TextId = "GROUP_REGISTER_LABEL";
                _editGroupDescription.Text = string.Empty;
            }
            else if (_mode == CreateMode.MODE_MODIFY)
            {
                // Modify mode loads the stored emblem before _initEmblem fills the stacks from it.
                // The name box is disabled and the price is hidden.
                _emblem.copy(GameData.getEmblem(_group.id));
                _textTitle.SetTextID("GROUP_MODIFY_TITLE");
                _editboxGroupName.setState(EditBoxWidget.State.DISABLED);
                _editboxGroupName.EditWidget.Text = _group.name;
                _textCost.Visible = false;
                _buttonAction.TextId = "GROUP_MODIFY_LABEL";
                _editGroupDescription.Text = _group.desc;

            }

            _initEmblem();
        }

        /// <summary>
        /// Copies the form's working group and emblem into GameData's hero group and notifies
        /// listeners. This happens only when a form is open and was editing that same group id. The
        /// emblem copy is skipped when GameData has no emblem for the id.
        /// </summary>
        public static void SaveChanges()
        {
            GroupCreationForm inst = Instance();
            if (inst != null)
            {
                GroupData group = GameData.heroGroup;
                int id = group.id;

                if (id == inst._group.id)
                {
                    if (inst._emblem != null)
                    {
                        GroupEmblemData emblem = GameData.getEmblem(id);
                        if (emblem != null)
                        {
                            emblem.copy(inst._emblem);
                            emblem.notify();
                        }

                        group.copyForModify(inst._group);
                        group.notify();
                    }
                }
            }
        }

        public static void Hide()
        {
            RestoreLast();
        }

        /// <summary>
        /// The mode is assigned only when a new form is spawned; a reused form keeps its mode. With
        /// null data, the working group keeps its previous values.
        /// </summary>
        public static void Show(CreateMode mode, GroupData data)
        {
            GroupCreationForm inst = Instance();
            if (inst == null)
            {
                inst = Spawn<GroupCreationForm>();
                inst._mode = mode;
            }

            
            if (data != null)
            {
                inst._group.copyForModify(data);
            }

            inst._initData();
        }

        /// <summary>
        /// The previous preview is destroyed first, so only one snapshot stays attached. A null
        /// result from DrawImage leaves the place empty.
        /// </summary>
        void _updateEmblem()
        {
            if (_imgEmblem != null)
            {
                _imgEmblem.Destroy();
                _imgEmblem = null;
            }

            if (_emblem != null)
            {
                _imgEmblem = Animations.ClanEmblemPhotographer.Instance.DrawImage(snaphotSize, (HeroStyle)GameData.hero.classID, _emblem.fr, _emblem.bg, _emblem.frc, _emblem.bgc);
                if (_imgEmblem != null)
                {
                    _imgEmblem.AttachTo(_widgetPlace);
                }                  
            }
        }

        void _initEmblem()
        {
            bool front = _emblemMode == EmblemMode.EMBLEM_FRONT;
            _emblem.cl = GameData.heroClass.label;
            _fillEmblems(front);
            _updateEmblem();
        }

        /// <summary>
        /// Refills the patterns for one side with that side's current pattern selected, then
        /// refills the colours, because the colour snapshots depend on the chosen pattern.
        /// </summary>
        void _fillEmblems(bool front)
        {
            _upStack.SetEmblems(front, front ? _emblem.fr : _emblem.bg);
            _fillColors(front);
        }

        void _fillColors(bool front)
        {
            // Example: on the back side with bg 3 and bgc 5, the lower stack shows pattern 3's
            // colours with colour 5 selected.
            int id = front ? _emblem.fr : _emblem.bg;
            _downStack.SetColors(front, id, front ? _emblem.frc : _emblem.bgc);
        }

        /// <summary>
        /// In create mode, each change sends group.check with the trimmed name. Modify mode sends
        /// nothing, since the name is fixed there.
        /// </summary>
        void _editboxGroupName_changed(EditWidget widget)
        {
            if (_mode != CreateMode.MODE_MODIFY)
            {
                GroupCheckRequestProtocolModel model = new GroupCheckRequestProtocolModel();
                model.groupName = Common.TextHelper.trim(widget.Text);
                NetworkClient.SendQuery("group.check", model);
            }
        }

        void _buttonAction_pressed(ButtonWidget widget)
        {
            // The inputs are written into _group first, so both branches compare or send the
            // edited values. The web field is always cleared.
            _group.name = Common.TextHelper.trim(_editboxGroupName.EditWidget.Text);
            _group.web = string.Empty;
            _group.desc = _editGroupDescription.Text;

            if (_mode == CreateMode.MODE_CREATE)
            {
                // With too few stars, the buy-stars prompt opens and nothing is sent.
                if (GameData.hero.stars < CREATE_COST)
                {
                    MessageForm.BuyStars(Common.Strings.GetErrorTag(eErrors.GROUP_NOT_ENOUGH_STARS));
                }
                else
                {
                    GroupCreateRequestProtocolModel protocol = new GroupCreateRequestProtocolModel();
                    protocol.web = _group.web;
                    protocol.description = _group.desc;
                    protocol.color1 = (sbyte)_emblem.frc;
                    protocol.color2 = (sbyte)_emblem.bgc;
                    protocol.emblem = _emblem.fr;
                    protocol.emblemBack = _emblem.bg;
                    protocol.name = _group.name;

                    GameData.storedHeroData.setUpdateFlags(eHeroUpdateFlags.NONE);

                    NetworkClient.SendQuery("group.create", protocol, true, 20.0D);
                }
            }
            else if (_mode == CreateMode.MODE_MODIFY)
            {
                GroupData group = GameData.heroGroup;
                GroupEmblemData emblem = GameData.getEmblem(group.id);

                bool update = false;
                bool emblemUpdate = false;
                GroupModifyRequestProtocolModel protocol = new GroupModifyRequestProtocolModel();

                // The four emblem fields stay -1 unless the emblem differs from the stored one, so
                // a description-only change sends -1 for all of them.
                protocol.color1 = -1;
                protocol.color2 = -1;
                protocol.emblem = -1;
                protocol.emblemBack = -1;

                // Web was cleared above, so this counts as a change whenever the stored web is
                // non-empty.
                if (group.web != _group.web)
                {
                    protocol.web = _group.web;
                    update = true;    
                }

                if (group.desc != _group.desc)
                {
                    protocol.description = _group.desc;
                    update = true;    
                }

                // If GameData has no stored emblem, no emblem change is detected, whatever the
                // user picked.
                if (emblem != null && !emblem.equal(_emblem))
                {
                    update = true;

                    emblemUpdate = true;
                    protocol.color1 = (sbyte)_emblem.frc;
                    protocol.color2 = (sbyte)_emblem.bgc;
                    protocol.emblem = _emblem.fr;
                    protocol.emblemBack = _emblem.bg;
                }

                // An emblem change needs at least 20 reals and a confirmation, and the captured
                // protocol is sent only if the warning returns true. Other changes are sent
                // directly. With nothing changed, the form closes and the group form opens.
                if (emblemUpdate)
                {
                    if (GameData.hero.reals < MODIFY_EMBLEM_REALS_COST)
                    {
                        MessageForm.BuyReals("GROUP_EMBLEM_NOT_ENOUGH_REALS");    
                    }
                    else
                    {
                        MessageForm.Warning().setMessageText("GROUP_EMBLEM_CHANGE_QUESTION",MODIFY_EMBLEM_REALS_COST).setAction(result => 
                        {
                            if (result)
                            {
                                NetworkClient.SendQuery("group.modify", protocol, true, 20.0D);
                            }
                        }, "GROUP_MODIFY_LABEL");    
                    }                    
                }
                else if (update)
                {
                    NetworkClient.SendQuery("group.modify", protocol, true, 20.0D);
                }
                else
                {
                    Hide();
                    GroupForm.Get();
                }
            }
        }

        /// <summary>
        /// Enabled gives frame 0 and the available text. Otherwise frame 1 is shown, with code 0
        /// giving the disabled text and any other code the invalid text.
        /// </summary>
        public static void SetGroupNameState(bool enable, int code)
        {
            GroupCreationForm inst = Instance();
            if (inst != null)
            {
                inst._imageStatus.ImageFrame = (uint)(enable ? 0 : 1);
                inst._imageStatus.Visible = true;

                inst._labelStatus.TextId = enable ? "GROUP_NAME_STATUS_AVAILABLE" : (code == 0 ? "GROUP_NAME_STATUS_DISABLE" : "GROUP_NAME_STATUS_INVALID");
                inst._labelStatus.Visible = true;
            }            
        }

        void _setCreationPrice(int price)
        {
            // The price and the stars icon are joined into one string before formatting, so the
            // template gets a single argument.
            _textCost.Text = Common.TextManager.Singleton.ParseAndFormat("GROUP_CREATE_COST", price + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.MEDIUM));
        }

        /// <summary>
        /// Shows or hides the emblem fee. The text is rewritten either way.
        /// </summary>
        void _showModifyPrice(bool show)
        {
            _textCost.Visible = show;
            
            _textCost.Text = Common.TextManager.Singleton.ParseAndFormat("GROUP_EMBLEM_MODIFY_COST", MODIFY_EMBLEM_REALS_COST + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM));    
        }

        /// <summary>
        /// A new pattern resets that side's colour to 0 and refills the colour stack, because the
        /// old colour list was drawn for the previous pattern. Reselecting the current pattern
        /// skips the redraw but still refreshes the fee.
        /// </summary>
        void _upStack_selected(EmblemItemData data)
        {
            if (data != null)
            {
                bool front = _emblemMode == EmblemMode.EMBLEM_FRONT;

                if (data.index != _emblem.getType(front))
                {
                    _emblem.setType(front, data.index);
                    _emblem.setColor(front, 0);

                    _fillColors(front);
                    _updateEmblem();
                }
                
                // In modify mode the fee shows only while the edit differs from the stored emblem,
                // so going back to the original hides it again.
                if (_mode == CreateMode.MODE_MODIFY)
                {
                    GroupEmblemData emblem = GameData.getEmblem(_group.id);
                    _showModifyPrice(emblem != null && !emblem.equal(_emblem));
                }
            }
        }

        void _downStack_selected(EmblemItemData data)
        {
            if (data != null)
            {
                bool front = _emblemMode == EmblemMode.EMBLEM_FRONT;
                
                // A colour pick changes only that side's colour. The pattern stack and the colour
                // list stay as they are.
                _emblem.setColor(front, data.index);
                _updateEmblem();
                
                if (_mode == CreateMode.MODE_MODIFY)
                {
                    GroupEmblemData emblem = GameData.getEmblem(_group.id);
                    _showModifyPrice(emblem != null && !emblem.equal(_emblem));
                }
            }
        }

        /// <summary>
        /// Pressing the tab that is already active does nothing. Switching sides refills both
        /// stacks for the new side but leaves the preview alone, since it is already drawn from
        /// both sides' values.
        /// </summary>
        void _buttonTabs_pressed(ButtonWidget button)
        {
            if (_buttonTabs.PressedButtonTag == "front")
            {
                if (_emblemMode != EmblemMode.EMBLEM_FRONT)
                {
                    _emblemMode = EmblemMode.EMBLEM_FRONT;
                    _fillEmblems(true);
                }
            }
            else if (_buttonTabs.PressedButtonTag == "back")
            {
                if (_emblemMode != EmblemMode.EMBLEM_BACK)
                {
                    _emblemMode = EmblemMode.EMBLEM_BACK;
                    _fillEmblems(false);
                }
            }
        }
    }
}
