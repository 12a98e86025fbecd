/*
 * Same ranked row as the group version but with no emblem: Init copies position, name and score
 * into their labels untruncated and gives onOpenLink to the name label as its raise handler.
 */
using System;

using Common;

namespace Gui
{

[TypeName("region_info_item")]
public sealed class RegionInfoItemWidget : Widget
{
	[BindWidget("label_number")]
	private TextWidget _labelNumber;
	[BindWidget("label_group_name")]
	private HintedTextWidget _labelName;
	[BindWidget("label_score")]
	private TextWidget _labelScore;

	public RegionInfoItemWidget()
	{
	}
	
	protected override void _ConstructHierarchy()
	{
		base._ConstructHierarchy();
		ApplyProto("RegionInfoItemWidget");
	}

	public void Init(string pos, string left, string right, Action<HintedTextWidget.HintedAction> onOpenLink)
	{
		_labelNumber.Text = pos;
		_labelName.Text = left;
		_labelScore.Text = right;
		
		_labelName.SetRaizeHandler(onOpenLink);
	}
}

}
