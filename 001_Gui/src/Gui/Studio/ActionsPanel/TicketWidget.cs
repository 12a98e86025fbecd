
/*
 * A ticket slot that adds a free ticket to the owned count. Using it spends the free ticket
 * through the server when one is available, and otherwise falls back to the normal item use.
 */
using Logic;
using static GameCore;

namespace Gui.Studio.ActionsPanel
{
  public sealed class TicketWidget : ItemWidgetBase
  {
    #region Constructors
    public TicketWidget():base()
    {}
    #endregion

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Studio/TicketWidget");
    }

    protected override int _GetItemCount()
    {
      // For example, two stacked tickets plus a free one show 3; a free ticket alone gives 1, so
      // the label stays hidden.
      return base._GetItemCount() + (GameData.hasFreeTicket ? 1 : 0);
    }

    protected override bool _UseItem()
    {
      // The free ticket is claimed through the server first; an owned ticket is only used when no
      // free ticket is available.
      if (GameData.hasFreeTicket)
      {
        // use ticket
        ClientMsg msg = NetworkClient.SendQuery("update.tickets");
        // The query is sent whether or not the proto is found; only processing of the result needs
        // the proto.
        var ticketProto = GameData.getItemProtoByName("ticket");
        if (ticketProto != null)
          ShopBuyMessageForm._processUseBuyResult(msg, ticketProto.id);
        Audio.SoundManager.PlaySoundCoroutine("click_plus");
        GameData.notificationData.clearNotification("ticket");
        return true;
      }
      return base._UseItem();
    }

    protected override void _ShowTooltip()
    {
      // With no owned ticket, the tooltip shows the generic ticket data without a price, at the
      // last touch position.
      if (_proto == null && _item == null)
      {
        var hintParams = new HintParams();
        hintParams.SetParam("noPrice", true);

        var hintForm = ItemHintForm.Show(GameData.ticket, null, hintParams);
        hintForm.SetHintedPos(LastTouchPos);
      }
      else
        base._ShowTooltip();
    }
  }
}
