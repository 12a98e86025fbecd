/*
 * One ammo slot in ChargeForm. InitAmmo looks up the ammo prototype and the hero's stock, then
 * sets the name, icon, count, selected and autoload states and the button caption; if the
 * prototype is not a ChargeItemProto, it hides the slot. The buttons send inv.charge queries for
 * the owning weapon: they load the ammo when the hero has some, buy it when none is held and the
 * prototype has the shop flag, or switch autoload through the checkbox. The info button opens an
 * item hint.
 */
using Common;
using static GameCore;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
   [TypeName("ChargeItemWidget")]
   public class ChargeItemWidget : AnchorWidget
   {
      /// <summary>
      /// Set by InitAmmo; every query sends this ID as the item to charge.
      /// </summary>
      private int _weaponId;
      private Logic.ChargeItem _ammo;
      private ChargeItemProto _ammoProto;

      [BindWidget("ammo_name")]
      private TextWidget _ammoName;

      [BindWidget("ammo_count")]
      private TextWidget _ammoCount;

      [BindWidget("ammo_info")]
      private ButtonWidget _ammoInfo;

      [BindWidget("ammo_image")]
      private ImageWidget _ammoImage;

      [BindWidget("ammo_charge")]
      private ButtonWidget _ammoCharge;

      [BindWidget("checkbox_autoload")]
      private CheckBoxWidget _checkboxAutoload;

      [BindWidget("autoload_text")]
      private TextWidget _autoloadText;

      [BindWidget("ammo_selected")]
      private SwitchWidget _ammoSelected;

      [BindWidget("ammo_autoload")]
      private SwitchWidget _ammoAutoload;

      public ChargeItemWidget()
      {
      }

      protected override void _ConstructHierarchy()
      {
         base._ConstructHierarchy();
         ApplyProto("ChargeItemWidget");
      }

      protected override void _OnConstructed()
      {
         base._OnConstructed();
         if(_ammoInfo != null)
         {
            _ammoInfo.pressed += _OnButtonPressed;
         }
         if (_ammoCharge != null)
         {
            _ammoCharge.pressed += _OnButtonPressed;
         }
         if (_checkboxAutoload != null)
         {
            _checkboxAutoload.pressed += _OnCheckboxPressed;
         }
      }

      private void _OnCheckboxPressed(CheckBoxWidget w)
      {
         if (w == _checkboxAutoload)
         {
            bool enabled = (w.GetStatus() == CheckBoxWidget.Status.Checked);
            if(enabled)
            {
               // The warning does not gate anything; the query below is sent either way.
               MessageForm.Warning("AUTOLOAD_WARNING");
            }
            // Turning autoload on sends the ammo ID with autoCharge set. Turning it off sends the
            // ammo ID only if the hero holds that ammo; otherwise only the weapon ID is sent.
            InventoryChargeRequestProtocolModel query = new InventoryChargeRequestProtocolModel();
            query.itemId = _weaponId;
            if (enabled)
            {
               query.chargeItemId = _ammoProto.id;
               query.autoCharge = true;
            }
            else if (GameData.hero.findItemByProto(_ammoProto.id) != null)
            {
               query.chargeItemId = _ammoProto.id;
            }
            NetworkClient.SendQuery("inv.charge", query);
         }
      }

      private void _OnButtonPressed(ButtonWidget w)
      {
         if (w == _ammoInfo)
         {
            _ShowAmmoTooltip(w);
         }
         else if (w == _ammoCharge)
         {
            // Loading from stock comes first. Buying is tried only when none is held and the
            // prototype has the shop flag.
            if (_ammo != null && _ammo.count > 0)
            {
               InventoryChargeRequestProtocolModel query = new InventoryChargeRequestProtocolModel();
               query.itemId = _weaponId;
               query.chargeItemId = _ammoProto.id;
               NetworkClient.SendQuery("inv.charge", query);
            }
            else if (_ammoProto.shop)
            {
               // The check uses twice the prototype's star price, the same amount shown on the buy
               // caption in InitAmmo; a stars value of 5 needs 10.
               if(GameData.hero.stars >= _ammoProto.stars * 2)
               {
                  BuyCharge();
               }
               else
               {
                  MessageForm.BuyStars(Strings.GetErrorTag(eErrors.SHOP_NOT_ENOUGHT_STARS));
               }
            }
            else
            {
               MessageForm.Warning("WEAPON_NO_AMMO");
            }
         }
      }

      private void BuyCharge()
      {
         InventoryChargeRequestProtocolModel query = new InventoryChargeRequestProtocolModel();
         query.itemId = _weaponId;
         query.chargeItemId = _ammoProto.id;
         // Same query as loading, with buyCharge set as well.
         query.buyCharge = true;
         NetworkClient.SendQuery("inv.charge", query);            
      }

      private void _ShowAmmoTooltip(Widget w)
      {
         if (_ammoProto != null)
         {
            ItemHintForm form = ItemHintForm.Show(_ammoProto, _ammo, null);
            form.SetHintedPos(w.ScreenPos);
         }
      }

      public void InitAmmo(int ammoProtoId, int weaponId, int ammoSelected, bool autoload)
      {
         _weaponId = weaponId;

         // A missing or non-charge prototype gives null, which hides the slot in the else branch
         // below.
         _ammoProto = GameData.getItemProto(ammoProtoId) as ChargeItemProto;
         if (_ammoProto != null)
         {
            _ammo = GameData.hero.findItemByProto(ammoProtoId) as ChargeItem;
            // Selected means this ammo is the weapon's current charge and the hero still has some;
            // matching IDs with a count of 0 are not selected.
            bool selected = ammoProtoId == ammoSelected && _ammo != null && _ammo.count > 0;

            _ammoName.TextId = _ammoProto.name;
            _ammoImage.ImageId = GameRender.GetItemIconTag(_ammoProto.resId);
            _ammoCount.Text = (_ammo != null) ? _ammo.count.ToString() : "0";
            _ammoSelected.Switch(selected.ToString());
            _ammoAutoload.Switch(_ammoProto.shop.ToString());
            // The checkbox and its text are set only for a selected ammo with the shop flag; in
            // other cases they keep their earlier state.
            if (selected)
            {
               if(_ammoProto.shop)
               {
                  _checkboxAutoload.SetStatus(autoload ? CheckBoxWidget.Status.Checked : CheckBoxWidget.Status.Unchecked);
                  _autoloadText.Text = FormattedText.getBold(TextManager.Singleton.ParseAndFormat("AMMO_AUTOLOAD", GameRender.getCost(_ammoProto.stars, GameRender.CurrencyType.STARS, GameRender.IconSize.SMALL)));

               }
            }
            else
            {
               // An unselected slot gets the buy caption with the doubled star price, coloured
               // against the hero's stars, when it has the shop flag and none is held; otherwise
               // it gets the plain charge caption.
               if (_ammoProto.shop && (_ammo == null || _ammo.count == 0))
               {
                  _ammoCharge.Text = FormattedText.getBold(TextManager.Singleton.ParseAndFormat(
                                         "WEAPON_CHARGE_BUY", GameRender.getColoredCost(_ammoProto.stars * 2, GameData.hero.stars, GameRender.CurrencyType.STARS,
                                         GameRender.IconSize.MEDIUM, true, false)));
               }
               else
               {
                  _ammoCharge.TextId = "WEAPON_CHARGE";
               }
            }
            // Visibility is set on every call, so a slot hidden earlier shows again once its
            // prototype resolves.
            Visible = true;
         }
         else
         {
            Visible = false;
         }
      }

   }
}
