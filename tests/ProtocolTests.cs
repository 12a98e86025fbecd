/*
 * Reads protocol data back in three ways. A JSON login reply is read through
 * NetworkEventResponse.GetModel. A model is serialized by ModelFactory into a wrapped binary
 * message and read back under its command name. A whole battle is written with writeExternal to an
 * ObjectOutput and read back from its raw bytes with readExternal. Each test asserts the fields
 * that exercise a mapping rule: inline objects, absent optional fields left null, zero values,
 * nested lists and concrete unit and command classes.
 */
using System.Collections.Generic;
using BattleSerializer;
using Logic;
using Logic.ProtocolModels;
using proto.protobuf.util;
using Xunit;

// Replies are read into protocol models from JSON (PropertyBinder) or from wrapped protobuf
// messages (ModelFactory); battles are replayed from records written by the battle serializers.
public class ProtocolTests
{
	[Fact]
	public void LoginHeroReplyReadsIntoItsModel()
	{
		// "hero" is inline in HeroDataOnLogin, and the header inline in the hero: their fields sit
		// in one object, the header's virtual id keyed "header_id". "slotp" is optional and absent.
		string json = "{\"_cmd\":\"get.hero\",\"login\":true,\"hid\":7,\"slots\":20,\"m3next\":5,\"m3payCnt\":0,\"items\":[],\"abilities\":[],\"buffs\":[]," +
			"\"hero\":{\"id\":7,\"name\":\"Guest\",\"sex\":1,\"classID\":2,\"colors\":[1,2],\"rate\":3,\"gmsgtm\":0,\"header_id\":7,\"lvl\":4,\"money\":100,\"stars\":5}}";
		// The JSON is parsed first, and the reply keeps it under its command until GetModel binds
		// it into a model.
		var reply = new NetworkEventResponse("get.hero", JsonExtention.getJsonData(json));

		var model = reply.GetModel<HeroLoginDataResponseProtocolModel>();

		Assert.Equal(7, model.heroId);
		Assert.Equal(20, model.backpackSlotCount);
		Assert.Null(model.backpackSlotPrice);
		Assert.Equal("Guest", model.hero.hero.name);
		Assert.Equal(3, model.hero.rate);
		Assert.Equal(7, model.hero.hero.header.id);
		Assert.Equal(4, model.hero.hero.header.level);
		Assert.Equal(100, model.hero.hero.header.money);
	}

	[Fact]
	public void WrappedBinaryMessageReadsBackIntoTheSameModel()
	{
		// myHeroScore is set to 0 to check that a zero survives the trip, while myGroupScore is
		// never set and must read back as null.
		var region = new RegionMapDataProtocolModel { regionId = 3, groupName = "band", myHeroScore = 0,
			regionBonuses = new List<RegionRewardProtocolModel> { new RegionRewardProtocolModel { medal = 2 } } };
		var message = ModelFactory.SerializeModel(region);
		// The command name is put on the message after serializing, and the wrapper carries it
		// back as reply.cmd.
		message.cmd = "map.get";

		// toByteArray and getMessage make the model pass through raw bytes, so what is read back
		// comes from the bytes and not from the original object.
		var wrapper = ModelFactory.MessageWrapper.getMessage(message.toByteArray());
		var reply = new NetworkEventResponse(wrapper.cmd, ModelFactory.ConstructModel(wrapper));
		var model = reply.GetModel<RegionMapDataProtocolModel>();

		Assert.Equal("map.get", reply.cmd);
		Assert.Equal(3, model.regionId);
		Assert.Equal("band", model.groupName);
		Assert.Equal(0, model.myHeroScore);
		Assert.Null(model.myGroupScore);
		Assert.Equal(2, model.regionBonuses[0].medal);
	}

	[Fact]
	public void BattleRecordWrittenReadsBack()
	{
		var battle = new BattleSerializer.BattleSerializer();
		battle.winner = BattleSerializer.BattleSerializer.TEAM_RIGHT;
		battle.arenaId = 3;
		battle.teamsName[1] = "Right";
		var hero = new HeroSerializer { Id = 0, Name = "Hero", Hp = 300, Hid = 77, Sex = 1, Equip = new short[] { 1, 500 }, Colors = new byte[] { 3 } };
		// Exp is the value 30 here, the fifth constructor argument, and it is asserted after
		// reading.
		hero.Statistic = new StatisticSerializer(10, 5, 2, 1, 30, 4, 50, 0, 6, 0);
		var npc = new NPCSerializer { Id = 1, Name = "Npc", ProtoId = 12, NameId = 5, EquipSeed = 9 };
		battle.teams.Add(new List<UnitSerializer> { hero });
		battle.teams.Add(new List<UnitSerializer> { npc });
		var hit = new HitSerializer(SerializeHelper.CMD_HIT) { owner = 0, target = 1 };
		hit.addChanges(1, 90, 0, 0, 0);
		var buffs = new BuffsCmdSerializer();
		buffs.addBuff(new BuffSerializer { buffId = 3, abilityId = 45, target = 1, turns = 2, level = 1 });
		var summon = new SummonSerializer { pet = new PetSerializer { Id = 2, ProtoId = 40, ResId = "p10" } };
		var critThrow = new ThrowSerializer { owner = 0, target = 1, wpn = 500, damage = 40, crit = true };
		// Five commands of different serializer classes, ending with a plain CMD_WIN command built
		// from its id alone.
		battle.commands.AddRange(new CommandSerializer[] { hit, buffs, summon, critThrow, new CommandSerializer(SerializeHelper.CMD_WIN) });
		var output = new ObjectOutput();
		battle.writeExternal(output);

		var input = new ObjectInput();
		// init must accept the written bytes and return true before readExternal can read
		// anything.
		Assert.True(input.init(output.getRawData(), false, 0));
		var read = new BattleSerializer.BattleSerializer();
		read.readExternal(input);

		Assert.True(read.isValid());
		Assert.Equal(battle.ver, read.ver);
		Assert.Equal(BattleSerializer.BattleSerializer.TEAM_RIGHT, read.winner);
		Assert.Equal("Right", read.teamsName[1]);
		// The casts succeed only if each unit's concrete class was written with it and rebuilt on
		// reading.
		var readHero = (HeroSerializer)read.teams[0][0];
		Assert.Equal(77, readHero.Hid);
		Assert.Equal(500, readHero.Equip[1]);
		Assert.Equal(30, readHero.Statistic.Exp);
		Assert.Equal(9, ((NPCSerializer)read.teams[1][0]).EquipSeed);
		Assert.True(((ThrowSerializer)read.commands[3]).crit);
		// Assert.Equal compares the two lists element by element with each command's own equality,
		// on top of the single fields checked above.
		Assert.Equal(battle.commands, read.commands);
	}
}
