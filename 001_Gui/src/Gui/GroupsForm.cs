/*
 * Opens GroupNewForm when the hero has no group; otherwise it opens the hero's GroupForm and sets
 * RatingForm.isWarFind first if that group is defending or attacking.
 */
using Logic;
using Logic.ProtocolModels;
using Logic.Group;
using static GameCore;

namespace Gui
{
  public sealed class GroupsForm
  {
    public static void Show()
    {
      if (GameData.hero.grId <= 0)
      {
        GroupNewForm.Spawn();
      }
      else
      {
        if (GameData.heroGroup != null)
        {
          // запрашиваем информацию о текущих сражения
          if (GameData.heroGroup.warStatus == (int)WarStatus.Defending || GameData.heroGroup.warStatus == (int)WarStatus.Attacking)
          {
            // открываем через рейтинг
            RatingForm.isWarFind = true;
          }
        }
        GroupForm.Spawn(GameData.hero.grId);
      }
    }
  }
}
