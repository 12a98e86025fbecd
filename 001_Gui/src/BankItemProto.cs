/*
 * Bank offer record bound from protocol data by property binders, holding rubins, bonus and reals
 * amounts and a playersChoice flag; getId returns the bound id.
 */
using Logic;
using Logic.ProtocolModels;
using UnityEngine;

public class BankItemProto : AbstractData
{
	[PropertyBinder("id")]          public int    id;
	[PropertyBinder("shortName")]   public string shortName;
	[PropertyBinder("rubins")]      public int rubins;
	[PropertyBinder("bonus")]       public int bonus;
	[PropertyBinder("reals")]       public double reals;
	[PropertyBinder("playersChoice")] public bool playersChoice;

	public override int getId()
	{
		return id;
	}
}
