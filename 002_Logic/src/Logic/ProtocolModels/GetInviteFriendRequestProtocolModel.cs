/*
 * Sends a friend id and a type string for a friend invite, both as text.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class GetInviteFriendRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "fid", true, false, false, false)]
		public string friendId;

		[ProtoMember(2)]
		[DataModelProperty(2, "type", true, false, false, false)]
		public string type;

		public GetInviteFriendRequestProtocolModel()
		{
		}

		/// <summary>
		/// Each string is wrapped in single quotes, so a null prints as '' and an empty string
		/// prints the same.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"GetInviteFriendRequestProtocolModel{friendId='",
				this.friendId,
				'\'',
				", type='",
				this.type,
				'\'',
				'}'
			});
		}
	}
}
