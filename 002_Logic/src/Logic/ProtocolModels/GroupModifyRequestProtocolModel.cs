/*
 * Holds a group-modification request: three text fields and four nullable visual settings, each
 * under its own tag from 1 to 7, with matching data-model positions.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Group entity modification.
	/// Request: client sends properties list to modify. 
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupModifyRequestProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "web", r: true)]
		[ProtoMember(1)]
		public string web;

		[DataModelProperty(p: 2, n: "desc", r: true)]
		[ProtoMember(2)]
		public string description;

		[DataModelProperty(p: 3, n: "slogan", r: true)]
		[ProtoMember(3)]
		public string slogan;

		/// <summary>
		/// The four visual fields use d: -1, where the rank and skip models use 0.
		/// </summary>
		[DataModelProperty(p: 4, n: "fr", r: true, d: "-1")]
		[ProtoMember(4)]
		public int? emblem;

		[DataModelProperty(p: 5, n: "bg", r: true, d: "-1")]
		[ProtoMember(5)]
		public int? emblemBack;

		/// <summary>
		/// sbyte? keeps -1 in range, and these colors hold only -128 to 127, so a value such as 200
		/// does not fit.
		/// </summary>
		[DataModelProperty(p: 6, n: "color1", r: true, d: "-1")]
		[ProtoMember(6)]
		public sbyte? color1;

		[DataModelProperty(p: 7, n: "color2", r: true, d: "-1")]
		[ProtoMember(7)]
		public sbyte? color2;

		#endregion

		public override string ToString()
		{
			return
				"GroupModifyRequestProtocolModel{web='" + web + '\'' + ", description='" + description + '\'' + ", slogan='" +
				slogan +
				'\'' + ", emblem=" + emblem + ", emblemBack=" + emblemBack + ", color1=" + color1 + ", color2=" + color2 + '}';
		}
	}
}
