/*
 * Describes one leaderboard entry of the game data: id and shortName are bound from the data,
 * while externalId is chosen per platform in _parseNode.
 */
using Common;
using System;

public class LeaderboardProto: Logic.AbstractData
{
    [Logic.PropertyBinder]
    public int id;

    [Logic.PropertyBinder]
    public string shortName;

    public string externalId;

    public LeaderboardProto()
    {}
    
    public override int getId()
    {  
        return id;
    }

    //!Child node parser.
    protected override bool _parseNode(System.Xml.XmlNode childNode)
    {
		if (childNode.Name.Equals("externalId"))
		{
			// Reads the attribute named "ios" or "android" for the running platform; when it is
			// absent externalId stays unset, yet the node still counts as handled.
			string platformName = 
				Config.Platform.iOS ? "ios" :
				Config.Platform.Android ? "android" :
				null;
			var platformExternalIdAttr = childNode.Attributes[platformName];
			if (platformExternalIdAttr != null)
            	externalId = platformExternalIdAttr.Value;
            return true;
        }
        return base._parseNode(childNode);
    }
}
