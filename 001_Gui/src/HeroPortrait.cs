/*
 * Four shared static numbers; PORTRAIT_DX and PORTRAIT_DY start at zero until assigned.
 */
using UnityEngine;

using Logic;
using Animations;
using GameUtils;

public class HeroPortrait
{
  public static double PORTRAIT_ZOOM = 0.45;
  public static int PORTRAIT_ADD = 5;
  public static double PORTRAIT_DX;
  public static double PORTRAIT_DY;
}
