/*
 * Renders heroes into snapshots through HumanPhotographer using the "stand" pose. Each method
 * passes a crop callback that takes a bounding box, passes gender-specific amounts to Inflate and
 * moves Y. Three methods crop to the "anims.head.face" child, and DrawHeroFull crops to the whole
 * "anims" box. DrawHeroPortrait wraps one unit into one-element lists and returns the first
 * snapshot.
 */
using System.Collections.Generic;
using Animations;
using Logic;
using UnityEngine;
using Common;

namespace Gui
{
    public class HeroPortraitHelper
    {
        /// <summary>
        /// AM and BM go to Inflate for male units, and DM shifts their Y.
        /// </summary>
        const int AM = 11;
        const int BM = 15;
        const int CM = 0;
        const int DM = -9;

        /// <summary>
        /// AF and BF go to Inflate for female units, and DF shifts their Y.
        /// </summary>
        const int AF = 19;
        const int BF = 13;
        const int CF = 0;
        const int DF = -10;

        public static GeometrySnapshot DrawHeroPortrait(Geom2d.Size snapshotSize, Units.UnitData unitData, bool unitFlip = false)
        {
            GeometrySnapshot result = null;

            List<Units.UnitData> units = new List<Units.UnitData>() {unitData};
            List<bool> flips = new List<bool>() {unitFlip};

            // Calls the overload taking a single size shared by all units.
            List<GeometrySnapshot> snapshots = DrawHeroPortraits(snapshotSize, units, flips);

            // A null or empty result list makes this return null.
            if (snapshots != null && snapshots.Count > 0)
            {
                result = snapshots[0];
            }

            return result;
        }

        public static List<GeometrySnapshot> DrawHeroPortraits(Geom2d.Size snapshotSize, List<Units.UnitData> unitsData, List<bool> unitsFlip)
        {
            List<GeometrySnapshot> list = HumanPhotographer.Instance.DrawPortraits("stand",
                human =>
                {
                    Geom2d.Rect rect = human.GetChildBBox("anims.head.face");
                    if (human.IsMale)
                        rect.Inflate(AM, BM);
                    else
                        rect.Inflate(AF, BF);
                    rect.X = rect.X;
                    // Subtracting the negative constant raises Y: by 9 for a male unit, by 10 for
                    // a female one.
                    rect.Y -= (human.IsMale ? DM : DF);
                    return rect;
                },
                snapshotSize, unitsData, unitsFlip);

            return list;
        }

        /// <summary>
        /// Same face crop, but each unit takes its own snapshot size.
        /// </summary>
        public static List<GeometrySnapshot> DrawHeroPortraits(List<Geom2d.Size> snapshotsSize, List<Units.UnitData> unitsData, List<bool> unitsFlip)
        {
            List<GeometrySnapshot> list = HumanPhotographer.Instance.DrawPortraits("stand",
                human =>
                {
                    Geom2d.Rect rect = human.GetChildBBox("anims.head.face");
                    if (human.IsMale)
                        rect.Inflate(AM, BM);
                    else
                        rect.Inflate(AF, BF);
                    rect.X = rect.X;
                    rect.Y -= (human.IsMale ? DM : DF);
                    return rect;
                },
                snapshotsSize, unitsData, unitsFlip);

            return list;
        }

        /// <summary>
        /// Same face crop with per-unit sizes, also passing a gray flag per unit.
        /// </summary>
        public static List<GeometrySnapshot> DrawHeroPortraits(List<Geom2d.Size> snapshotsSize, List<Units.UnitData> unitsData, List<bool> unitsFlip, List<bool> unitsGray)
        {
            List<GeometrySnapshot> list = HumanPhotographer.Instance.DrawPortraits("stand",
                human =>
                {
                    Geom2d.Rect rect = human.GetChildBBox("anims.head.face");
                    if (human.IsMale)
                        rect.Inflate(AM, BM);
                    else
                        rect.Inflate(AF, BF);
                    rect.X = rect.X;
                    rect.Y -= (human.IsMale ? DM : DF);
                    return rect;
                },
                snapshotsSize, unitsData, unitsFlip, unitsGray);

            return list;
        }

        /// <summary>
        /// Crops to the full "anims" box instead of the face, using the same inflate and shift.
        /// </summary>
        public static List<GeometrySnapshot> DrawHeroFull(List<Geom2d.Size> snapshotsSize, List<Units.UnitData> unitsData, List<bool> unitsFlip)
        {
            List<GeometrySnapshot> list = HumanPhotographer.Instance.DrawPortraits("stand",
                human =>
                {
                    Geom2d.Rect rect = human.GetChildBBox("anims");
                    if (human.IsMale)
                        rect.Inflate(AM, BM);
                    else
                        rect.Inflate(AF, BF);
                    rect.X = rect.X;
                    rect.Y -= (human.IsMale ? DM : DF);
                    return rect;
                },
                snapshotsSize, unitsData, unitsFlip);

            return list;
        }

    }
}
