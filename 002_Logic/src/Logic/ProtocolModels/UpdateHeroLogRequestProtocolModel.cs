/*
 * Request record that batches client log entries: data is a list of ClientLogDataProtocolModel, so
 * one request can carry several entries; it is null until assigned.
 */
using System.Collections.Generic;
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class UpdateHeroLogRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "data", true, false, false, false), global::ProtoBuf.ProtoMember(1)]
		public List<ClientLogDataProtocolModel> data;

		public UpdateHeroLogRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "UpdateHeroLogRequestProtocolModel{data=" + this.data + '}';
		}
	}
}
