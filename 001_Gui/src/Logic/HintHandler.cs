/*
 * Receives hint responses from the server and attaches the hint data to client-side abilities and
 * items, or passes it to the training form. The constructor binds each subcommand string to a
 * handler. Each handler that does work decodes its own protocol model and drops the event when the
 * model or its key field is missing. It then looks up the target object and, on a match, stores
 * the hints and calls notify so observers redraw. Single-ability hints use a global lookup, batch
 * hints go through one hero's data, and master-ability hints are only handed to the training form
 * while it exists.
 */
using System.Collections.Generic;

using static GameCore;

using Logic.ProtocolModels;

namespace Logic
{
	public class HintHandler : AbstractHandler
	{
		public const string SUB_GET_ITEM_HINT = "item";			// Запрос подсказки по предмету
		public const string SUB_GET_BUFF_HINT = "buff";			// Запрос подсказки по баффу
		public const string SUB_GET_ABILITY_HINT = "ability";	// Запрос подсказки по способности
		public const string SUB_GET_MASTER_ABILITY_HINT = "master_abil";
		public const string SUB_GET_ABILITIES_HINTS = "abilities";
		public const string SUB_GET_ITEMS_HINTS = "items";

		public HintHandler(Network.NetworkClient client)
			: base(client)
		{
			_registerHandler(SUB_GET_ITEM_HINT, handleItem);
			_registerHandler(SUB_GET_BUFF_HINT, handleBuff);
			_registerHandler(SUB_GET_ABILITY_HINT, handleAbility);
			_registerHandler(SUB_GET_MASTER_ABILITY_HINT, handleMasterAbility);

			_registerHandler(SUB_GET_ABILITIES_HINTS, handleAbilities);
			_registerHandler(SUB_GET_ITEMS_HINTS, handleItems);
		}
		private void handleBuff(NetworkEventResponse evt)
		{
		}

		private void handleItem(NetworkEventResponse evt)
		{
		}

		private void handleAbility(NetworkEventResponse evt)
		{
			// Проверка данных
			var command = evt.GetModel<HintAbilityResponseProtocolModel>();
			// Returning early on a missing model or ability keeps the lookups below from
			// dereferencing null.
			if (command == null || command.ability == null)
				return;

			// abilityPrototypeId is nullable (see GetValueOrDefault below), so a null id fails the
			// > 0 test. train != true lets both false and null through; only an explicit true
			// skips this update.
			if (command.ability.abilityPrototypeId > 0
				&& command.ability.hints != null
				&& command.train != true)
			{
				// Ищем способность
				Ability ab = GameData.findAbility(command.ability.abilityPrototypeId.GetValueOrDefault(), -1);
				if (ab != null)
				{
					ab.setAbilityHints(command.ability.hints);

					ab.notify();
				}
			}
		}

		private void handleItems(NetworkEventResponse evt)
		{
			// Проверка данных
			var command = evt.GetModel<HintItemsResponseProtocolModel>();
			if (command == null || command.heroId <= 0 || command.hints == null)
				return;

			// Ищем героя
			HeroData hero = GameData.getHero(command.heroId);
			if (hero == null)
				return;

			// A hint with a missing id becomes id 0, and unmatched items are skipped silently, so
			// one bad entry does not stop the rest.
			foreach (var hint in command.hints)
			{
				Item item = hero.findItem(hint.id.GetValueOrDefault());
				if (item != null)
				{
					item.parseHints(hint.hints);
					item.notify();
				}
			}
		}

		private void handleAbilities(NetworkEventResponse evt)
		{
			// Проверка данных
			var command = evt.GetModel<HintAbilitiesResponseProtocolModel>();
			if (command == null || command.heroId <= 0 || command.hints == null)
				return;

			// Ищем героя
			HeroData hero = GameData.getHero(command.heroId);
			if (hero == null)
				return;

			foreach (var effect in command.hints)
			{
				Ability ab = hero.findAbility(effect.abilityPrototypeId.GetValueOrDefault());
				if (ab != null)
				{
					ab.setAbilityHints(effect.hints);
					ab.notify();
				}
			}
		}

		private void handleMasterAbility(NetworkEventResponse evt)
		{
			// Проверка данных
			var command = evt.GetModel<HintMasterAbilityResponseProtocolModel>();
			if (command == null || command.ability == null)
				return;

			if (command.ability.abilityPrototypeId > 0 && command.ability.hints != null)
			{
				var ab = command.ability;
				// The next ability is parsed even when the training form is closed, and in that
				// case the result is discarded.
				var next = new Ability();
				next.parse(command.nextAbility);

				var form = Gui.TrainingForm.Get();
				if (form != null)
				{
					form.ParseAbilityHints(ab.abilityPrototypeId.GetValueOrDefault(), ab.hints, next);
				}
			}
		}

	}
}
