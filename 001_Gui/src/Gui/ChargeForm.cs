/*
 * Dialog for loading a weapon with one of up to two ammo types. show spawns the form, and
 * InitWeapon looks the weapon up in the hero's inventory and registers UpdateWeapon with a change
 * notifier. UpdateWeapon redraws the weapon name, logo, both ChargeItemWidget slots and the
 * loaded-ammo panel, and hero updates also call it. The reload button sends an inv.charge query
 * when the weapon has a charge set, the info button opens an item hint, and the notifier's data is
 * cleared on destroy.
 */
using Common;
using static GameCore;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
   public class ChargeForm : DialogForm
   {
      [BindWidget("weapon_name")]
      private TextWidget _weaponName;
      [BindWidget("weapon_info")]
      private ButtonWidget _weaponInfo;
      [BindWidget("weapon_logo")]
      private SwitchWidget _weaponLogo;
      [BindWidget("weapon_charged")]
      private SwitchWidget _weaponCharged;

      [BindWidget("charged_ammo_name")]
      private TextWidget _chargedAmmoName;
      [BindWidget("charged_ammo_info")]
      private TextWidget _chargedAmmoInfo;
      [BindWidget("charged_ammo_image")]
      private ImageWidget _chargedAmmoImage;
      [BindWidget("button_reload")]
      private ButtonWidget _buttonReload;

      [BindWidget("ammo1")]
      private ChargeItemWidget ammo1;
      [BindWidget("ammo2")]
      private ChargeItemWidget ammo2;

      private int _weaponId;
      private Weapon _weapon;
      /// <summary>
      /// Holds the weapon subscription made in InitWeapon; _OnDestroy clears it before the base
      /// teardown.
      /// </summary>
      private readonly AbstractDataChangeNotifier _changeNofitier = new AbstractDataChangeNotifier();

      public ChargeForm()
      {
         Layer = Layer.Dialog;
      }

      protected override void _ConstructHierarchy()
      {
         base._ConstructHierarchy();
         ApplyProto("ChargeForm");
      }

      protected override void _OnConstructed()
      {
         base._OnConstructed();
         // Both buttons are optional in the prototype, so handlers are attached only to those that
         // were bound.
         if (_weaponInfo != null)
         {
            _weaponInfo.pressed += _OnButtonPressed;
         }
         if (_buttonReload != null)
         {
            _buttonReload.pressed += _OnButtonPressed;
         }

      }

      protected override void _OnDestroy()
      {
         _changeNofitier.clearAllData();
         base._OnDestroy();
      }

      private void _OnButtonPressed(ButtonWidget w)
      {
         if (w == _weaponInfo)
         {
            _ShowWeaponTooltip(w);
         }
         else if (w == _buttonReload && _weapon != null && _weapon.chrgId > 0)
         {
            // Reached only when the weapon exists and its chrgId is above zero; the query carries
            // only the weapon's item ID.
            InventoryChargeRequestProtocolModel query = new InventoryChargeRequestProtocolModel();
            query.itemId = _weapon.id;
            NetworkClient.SendQuery("inv.charge", query);
         }
      }

      protected override void _updateHero(HeroData hero)
      {
         base._updateHero(hero);
         // null is passed because UpdateWeapon does not read its event argument.
         UpdateWeapon(null);
      }

      private void _ShowWeaponTooltip(Widget w)
      {
         if (_weapon != null && _weapon.proto != null)
         {
             ItemHintForm form = ItemHintForm.Show(_weapon.proto, _weapon, null);
            form.SetHintedPos(w.ScreenPos);
         }
      }

      public void InitWeapon(int weaponId)
      {
         _weaponId = weaponId;
         // If the found item is not a Weapon, _weapon becomes null and UpdateWeapon draws nothing.
         _weapon = GameData.hero.findItem(_weaponId) as Weapon;
         _changeNofitier.addDataToListen(_weapon, UpdateWeapon, true);
      }


      public bool UpdateWeapon(Event evt)
      {
         if (_weapon != null)
         {
            WeaponProto weaponProto = _weapon.proto as WeaponProto;
            _weaponName.TextId = weaponProto.name;
            _weaponLogo.Switch(weaponProto.resId);
            // A slot with no matching entry in chargeList is hidden; with one entry, ammo1 is set
            // up and ammo2 is hidden.
            if (weaponProto.chargeList.Count > 0)
            {
               ammo1.InitAmmo(weaponProto.chargeList[0], _weaponId, _weapon.chrgId, _weapon.achrg);
            }
            else
            {
               ammo1.Visible = false;
            }
            if (weaponProto.chargeList.Count > 1)
            {
               ammo2.InitAmmo(weaponProto.chargeList[1], _weaponId, _weapon.chrgId, _weapon.achrg);
            }
            else
            {
               ammo2.Visible = false;
            }
            
            // The weapon counts as loaded only if chrgId is set and the hero still holds at least
            // one of that ammo; otherwise loaded is reset and the unloaded state is shown.
            bool loaded = _weapon.chrgId > 0;
            if (loaded)
            {
               ChargeItem charge = GameData.hero.findItemByProto(_weapon.chrgId) as ChargeItem;
               if (charge != null && charge.count > 0)
               {
                  _chargedAmmoName.TextId = charge.proto.name;
                  // Hint keys that HintHelper cannot fill become empty text, and the resolver
                  // reports success for every key.
                  _chargedAmmoInfo.Text = TextManager.Singleton.ParseAndFormat(charge.proto.shortHint, new ContextKeyResolver((string name, ref string val, ref bool res) => {
							if (HintHelper.ParseHintContext(name, null, charge.proto.Hints, false, 0, ref val))
							{
								res = true;
							}
							else
							{
								val = string.Empty;
								res = true;
							}
						}));
                  _chargedAmmoImage.ImageId = GameRender.GetItemIconTag(charge.proto.resId);
               }
               else
               {
                  loaded = false;
               }
            }
            // The switch is keyed by the bool's text, True or False.
            _weaponCharged.Switch(loaded.ToString());
         }
         // The result is false on every path.
         return false;
      }

      public static ChargeForm show(int weaponId)
      {
         // The form is spawned first, then bound to the weapon, so its widgets exist before
         // UpdateWeapon draws into them.
         ChargeForm form = Spawn<ChargeForm>();
         form.InitWeapon(weaponId);
         return form;
      }
   }
}
