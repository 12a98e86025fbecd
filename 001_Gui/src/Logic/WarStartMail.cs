/*
 * Mail about a war start. buildMsg turns st into a local date and time string, then picks a
 * template: the initiator text when the current hero is hid, otherwise the attacker or defender
 * text depending on at. The mail has no items and no images.
 */
using System;
using System.Collections.Generic;

using Common;
using static GameCore;
using GameUtils;
using UnityEngine;

namespace Logic
{
	public class WarStartMail : AbstractData, IMailBuilder
	{		
		[PropertyBinder]		public bool at;
		[PropertyBinder]		public int hid;
		[PropertyBinder]		public String name;
		[PropertyBinder]		public int gid;
		[PropertyBinder]		public String gn;
		[PropertyBinder]		public int st;
		[PropertyBinder]		public int end;
					
		public WarStartMail()
		{
		}
		
		public string buildMsg()
		{
			// st is scaled by 1000 before UnixTimeToDateTime converts it and the result is shifted
			// to local time.
			var dt =  LogicSession.UnixTimeToDateTime( st * 1000.0 ).ToLocalTime();
			var hour = dt.Hour;
			var min = dt.Minute;
			string text = TextHelper.formatDate( dt, "dd.MM.yyyy" );
			
			text += " " + TextHelper.MakeTime( hour,min, -1 );
			
			String res;
			// The initiator's text gets only the group link and time, while the other two
			// templates also get a link to hero hid.
			if( GameData.hero.id == hid )
			{
				res = TextManager.Singleton.ParseAndFormat( "MAIL_WAR_START_INITIATOR", Strings.BuildGroupLink( gn, gid ), text );
			}
			else
			{
				res = TextManager.Singleton.ParseAndFormat( at ? "MAIL_WAR_START_ATTACKER" : "MAIL_WAR_START_DEFENDER",
				                                          Strings.BuildHeroLink(name, hid, 0), 
				                                          Strings.BuildGroupLink( gn, gid ), 
				                                          text
				                                          );
			}
			
			return res;
		}
		
		public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
		{
			return null;
		}
		
		public bool hasImages()
		{
			return false;
		}
	}
}
