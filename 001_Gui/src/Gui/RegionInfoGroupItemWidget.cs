/*
 * Fills one ranked row of a region listing with a position, a group name cut to fit its label, and
 * a score. For a positive group id it also requests emblem data and draws the emblem once that
 * data arrives.
 */
using System;

using Graphics;
using Common;
using Logic;

namespace Gui
{

[TypeName("region_info_group_item")]
public class RegionInfoGroupItemWidget : Widget
{
	[BindWidget("label_number")]
	private TextWidget _labelNumber;
	[BindWidget("emblem_place")]
	private Widget _emblemPlace;
	[BindWidget("label_group_name")]
	private HintedTextWidget _labelName;
	[BindWidget("label_score")]
	private TextWidget _labelScore;
	
	public RegionInfoGroupItemWidget()
	{
	}

	protected override void _ConstructHierarchy()
	{
		base._ConstructHierarchy();
		ApplyProto("RegionInfoGroupItemWidget");
	}

	public void Init(string pos, string left, string right, int groupId, Action<HintedTextWidget.HintedAction> onOpenLink)
	{
		_labelNumber.Text = pos;
		
		// The name is cut to the label's current width, so the label must already have its size
		// when Init runs.
		TextHelper.truncateTextToWidth(left, (int) _labelName.Width, _labelName);
		_labelScore.Text = right;
		
		_labelName.SetRaizeHandler(onOpenLink);
		
		if (groupId > 0)
		{
			// Ids of zero or below skip the request, and the emblem place stays empty.
			GameData.getEmblem(groupId, EmblemHandler);
		}
	}
	
	bool EmblemHandler(Event evt)
	{
		// Draws an image sized to the emblem place from the class style and the fr, bg, frc and
		// bgc values of the event's emblem data, then attaches it there.
		var emblemData = evt.owner as Logic.Group.GroupEmblemData;
		var clanEmblem = Animations.ClanEmblemPhotographer.Instance.DrawImage(_emblemPlace.Size, HeroClassData.getHeroStyleFromLabel(emblemData.cl), emblemData.fr, emblemData.bg, emblemData.frc, emblemData.bgc);
		clanEmblem.AttachTo(_emblemPlace);
		return true;
	}
}

}
