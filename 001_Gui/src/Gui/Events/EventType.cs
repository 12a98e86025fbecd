/*
 * Enumerates event kinds; None is zero, so it is the default value.
 */
namespace Gui.Events
{
  public enum EventType {
    None,
    Winter,
    Summer,
    MutantInvasion,
    ZombieMusic,
    Nigtmare,
    PatrikDay,
    MayEaster,
  }
}
