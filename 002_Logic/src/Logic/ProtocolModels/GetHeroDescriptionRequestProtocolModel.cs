/*
 * Asks for one hero's description by id.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class GetHeroDescriptionRequestProtocolModel : AbstractData
	{
		/// <summary>
		/// Nullable, so null leaves the field off the wire and ToString prints heroId= with nothing
		/// after it.
		/// </summary>
		[DataModelProperty(1, "hid", true, false, false, false)]
		[ProtoMember(1)]
		public int? heroId;

		public GetHeroDescriptionRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "GetHeroDescriptionRequestProtocolModel{heroId=" + this.heroId + '}';
		}
	}
}
