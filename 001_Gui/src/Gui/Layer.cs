namespace Gui
{
  /**
   * Layer determinates the Z depth of widgets.
   * If an widget is created in some layer, it's default position
   * will be transformed to this layer's depth.
   */
  public enum Layer {
    Bottom = 0,               // background
    Main,                     // story - leftmenu - topmenu - quest
    TaskQuestPanel,           // {teaching tip doesn't overlap the quest object}
    Chat,                     // chat
    Dialog,
    Notifications,
    Tutorial,
    Message,
    Top,
    Block,                    // blocking inputs layer
    Banner,                   // banners for wallposts
    System,
    Magnifier,
    /// <summary>
    /// Code may treat Debug as the largest value, so it has to stay last.
    /// </summary>
    Debug                     // debug layer should always be the last one
  }
}
