/*
 * Checks how a reply or record is turned into typed objects. ReadMail wraps one mail's JSON in a
 * mail.mails reply, reads the reply's protocol model and parses its first message into a MailData.
 * The mail tests then assert which data and builder classes were picked and what fields they read.
 * The last test creates a battle command straight from an ability id.
 */
using BattleSerializer;
using Logic;
using Logic.ProtocolModels;
using Battle;
using Xunit;

// A mail is built by the adapter of its type, which picks the builder of its subtype; a battle
// record's command id picks the command class.
public class LogicTests
{
	private static MailData ReadMail(string mailJson)
	{
		// total is 1 and the list holds one element, so messages[0] is always the mail passed in.
		string json = "{\"_cmd\":\"mail.mails\",\"total\":1,\"lt\":0,\"list\":[" + mailJson + "]}";
		var reply = new NetworkEventResponse("mail.mails", JsonExtention.getJsonData(json));
		var mail = new MailData();
		mail.parse(reply.GetModel<MailListResponseProtocolModel>().messages[0]);
		return mail;
	}

	[Fact]
	public void EventMailGetsTheBuilderOfItsSubtype()
	{
		// Type 3 with t 35 is expected to give MailOtherData holding an AdminMessage, with tit and
		// msg copied across.
		MailData mail = ReadMail("{\"type\":3,\"tm\":5,\"desc\":{\"t\":35,\"tit\":\"Hello\",\"msg\":\"Text\"}}");

		var other = Assert.IsType<MailOtherData>(mail.data);
		Assert.Equal(MailOtherData.SUB_EVENT_ADMIN_MESSAGE, other.t);
		var admin = Assert.IsType<AdminMessage>(other.mail);
		Assert.Equal("Hello", admin.tit);
		Assert.Equal("Text", admin.msg);
	}

	[Fact]
	public void FightMailTellsTheDuelOfItsBuilder()
	{
		// at and wr both true are expected to read as FIGHT_WIN, and bid and hid come back as the
		// fight id 9 and the opponent hero id 4.
		MailData mail = ReadMail("{\"type\":1,\"tm\":5,\"desc\":{\"t\":1,\"bid\":9,\"hid\":4,\"npc\":0,\"money\":10,\"at\":true,\"wr\":true}}");

		Assert.IsType<MailFightData>(mail.data);
		Assert.IsType<Logic.Mail.Fight>(mail.data.mail);
		Assert.Equal(MailSubData.FIGHT_WIN, mail.data.getFightResult());
		Assert.Equal(9, mail.data.getFightId());
		Assert.Equal(4, mail.data.getOpponentHeroId());
	}

	[Fact]
	public void RecordedCommandIdCreatesItsCommand()
	{
		// Only the command id and its serializer are given; the other arguments are null, so the
		// command type alone picks HardRockCmd.
		BattleCommand cmd = BattleCommand.createCommand(null, SerializeHelper.ABIL_HARDROCK, null, null, new AbilitySerializer(SerializeHelper.ABIL_HARDROCK));

		Assert.IsType<HardRockCmd>(cmd);
		Assert.Equal(SerializeHelper.ABIL_HARDROCK, cmd.commandType);
	}
}
