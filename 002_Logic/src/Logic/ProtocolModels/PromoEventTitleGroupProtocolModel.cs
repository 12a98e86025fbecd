/*
 * Promo title group record with an int id and an int ttl, plus protection and busy flags.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PromoEventTitleGroupProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int id;

		[DataModelProperty(2, "ttl", false, false, false, false), ProtoMember(2)]
		public int ttl;

		/// <summary>
		/// Both flags are plain bools, so a missing flag reads as false. ttl is an int, and its
		/// unit is not stated in this class.
		/// </summary>
		[DataModelProperty(3, "protection", false, false, false, false), ProtoMember(3)]
		public bool protection;

		[DataModelProperty(4, "busy", false, false, false, false), ProtoMember(4)]
		public bool busy;

		public override string ToString()
		{
			return "PromoEventTitleGroupProtocolModel{id=" + id + ", ttl=" + ttl + ", protection=" + protection + ", busy=" + busy + "}";
		}
	}
}
