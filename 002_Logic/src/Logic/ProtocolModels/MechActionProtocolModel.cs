/*
 * Mech command subtype that adds an action id, an optional owner, an animation time, child
 * actions, change records, an applied flag and a payload. protobuf-net nests these fields under
 * include tag 1001 of MechCommandProtocolModel, so memberId, type, actionId and targets come from
 * that base.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel(1)]
	public sealed class MechActionProtocolModel : MechCommandProtocolModel
	{
		public MechActionProtocolModel()
		{
		}

		[DataModelProperty(100, "id", false, false, false, false)]
		[ProtoMember(100)]
		public int id;

		[DataModelProperty(101, "ownerId", true, false, false, false)]
		[ProtoMember(101)]
		public int? ownerId;

		[DataModelProperty(102, "antm", true, false, false, false)]
		[ProtoMember(102)]
		public long? animationTime;

		/// <summary>
		/// The element type is this same class, so actions can nest as a tree.
		/// </summary>
		[DataModelProperty(103, "acts", true, false, false, false)]
		[ProtoMember(103)]
		public List<MechActionProtocolModel> actions;

		[DataModelProperty(104, "ch", true, false, false, false)]
		[ProtoMember(104)]
		public List<MechChangeProtocolModel> changes;

		[DataModelProperty(105, "apl", true, false, false, false)]
		[ProtoMember(105)]
		public bool? applied;

		/// <summary>
		/// Declared as the base payload type, so an instance of any of its three included subtypes
		/// can arrive here.
		/// </summary>
		[ProtoMember(110)]
		[DataModelProperty(110, "data", true, false, false, false)]
		public MechActionDataProtocolModel data;

		public override string ToString()
		{
			// The base fields print after "} " through base.ToString; lists and the targets array
			// print as type names.
			return string.Concat(new object[]
			{
				"MechActionProtocolModel{id=",
				this.id,
				", ownerId=",
				this.ownerId,
				", animationTime=",
				this.animationTime,
				", actions=",
				this.actions,
				", changes=",
				this.changes,
				", applied=",
				this.applied,
				", data=",
				this.data,
				"} ",
				base.ToString()
			});
		}
	}
}
