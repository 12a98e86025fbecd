/*
 * Holds two ints, starsForRubin and cellsForRubin, under tags 1 and 2; their DataModelProperty
 * keys, "stars" and "cells", differ from the field names.
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GetCursResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "stars", false, false, false, false)]
		[ProtoBuf.ProtoMember(1)]
		public int starsForRubin;

		[ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "cells", false, false, false, false)]
		public int cellsForRubin;

		public override string ToString()
		{
			return "GetCursResponseProtocolModel{starsForRubin=" + this.starsForRubin + ", cellsForRubin=" + this.cellsForRubin + '}';
		}
	}
}
