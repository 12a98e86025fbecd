/*
 * Protocol-bound record that pairs an id and shortName with a storeId string; getId returns the
 * bound id.
 */
using Logic;
using Logic.ProtocolModels;
using UnityEngine;

public class InAppItemProto : AbstractData
{
	[PropertyBinder("id")] public int    id;
	[PropertyBinder("shortName")] public string shortName;
	[PropertyBinder("storeId")] public string storeId;

	public override int getId()
	{
		return id;
	}
}
