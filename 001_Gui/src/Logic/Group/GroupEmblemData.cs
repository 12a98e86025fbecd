/*
 * Holds a group emblem's five bound appearance fields, with setters and getters that pick the
 * front or background field by a flag, plus copy and equality over all five fields. An emblem
 * counts as initialised once cl is nonempty; clear empties cl and zeros the rest.
 */
namespace Logic.Group
{
    public class GroupEmblemData : AbstractData
    {
        [PropertyBinder]
        public string cl; //  - shape

        [PropertyBinder]
        public int bg; //      - background type

        [PropertyBinder]
        public int fr; //      - front type

        [PropertyBinder]
        public int bgc; //     - background color

        [PropertyBinder]
        public int frc; //     - front color

        public GroupEmblemData() { }

        public bool isInited()
        {
            return !string.IsNullOrEmpty(cl);
        }

        public void clear()
        {
            cl = string.Empty;
            bg = fr = bgc = frc = 0;
        }

        public void setType(bool front, int type)
        {
            if (front)
            {
                fr = type;
            }
            else
            {
                bg = type;
            }
        }

        public void setColor(bool front, int color)
        {
            if (front)
            {
                frc = color;
            }
            else
            {
                bgc = color;
            }
        }

        public int getType(bool front)
        {
            return front ? fr : bg;
        }

        public int getColor(bool front)
        {
            return front ? frc : bgc;
        }

        /// <summary>
        /// A null source leaves every field unchanged.
        /// </summary>
        public void copy(GroupEmblemData data)
        {
            if (data != null)
            {
                cl = data.cl;
                fr = data.fr;
                frc = data.frc;

                bg = data.bg;
                bgc = data.bgc;
            }
        }

        /// <summary>
        /// Compares all five fields with ordinal string equality for cl; a null emblem is never
        /// equal.
        /// </summary>
        public bool equal(GroupEmblemData emblem)
        {
            return emblem != null &&
                   emblem.cl == cl &&
                   emblem.bg == bg && emblem.fr == fr &&
                   emblem.frc == frc && emblem.bgc == bgc;
        }
    }
}
