/*
 * Returns a hero id together with an optional text description.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class GetHeroDescriptionResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false)]
		[ProtoMember(1)]
		public int heroId;

		/// <summary>
		/// description can be null; ToString then prints description='' because Concat treats null
		/// as empty text.
		/// </summary>
		[DataModelProperty(2, "desc", true, false, false, false)]
		[ProtoMember(2)]
		public string description;

		public GetHeroDescriptionResponseProtocolModel()
		{
		}

		/// <summary>
		/// For heroId 7 and description "x" the result is
		/// GetHeroDescriptionResponseProtocolModel{heroId=7, description='x'}.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"GetHeroDescriptionResponseProtocolModel{heroId=",
				this.heroId,
				", description='",
				this.description,
				'\'',
				'}'
			});
		}
	}
}
