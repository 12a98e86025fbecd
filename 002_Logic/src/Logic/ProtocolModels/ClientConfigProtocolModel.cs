/*
 * Carries two boolean switches as one protobuf message; each field uses the same number in its
 * ProtoMember tag and its DataModelProperty attribute.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class ClientConfigProtocolModel : AbstractData
	{
		[DataModelProperty(1, "cars", false, false, false, false)]
		[ProtoMember(1)]
		public bool cars;

		[DataModelProperty(2, "achvs", false, false, false, false)]
		[ProtoMember(2)]
		public bool achievements;

		public ClientConfigProtocolModel()
		{
		}

		/// <summary>
		/// With cars true and achievements false this returns ClientConfigProtocolModel{cars=True,
		/// achievements=False}.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"ClientConfigProtocolModel{cars=",
				this.cars,
				", achievements=",
				this.achievements,
				'}'
			});
		}
	}
}
