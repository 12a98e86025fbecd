/*
 * Extends the resource alias info with a border flag read from the "border" attribute, where zero
 * disables the border. The flag can be set on the alias itself and on each specialization, since
 * CreateLocaleReader makes them of type FontSpecialization; DisableBorder prefers the current
 * specialization's flag over the alias's own.
 */
namespace Gui
{
    // new parser for config files (<path to layout file>.def) : FontAliasInfo.cs
    public class FontAliasInfo : ResourceAliasInfo
    {
        bool bDisableBorder;

        private class FontSpecialization : ResourceAliasInfo.Specialization
        {
            public bool bDisableBorder;

            public override bool SetAttribute(string theName, string theValue)
            {
                if (theName == "border")
                {
                    // int.Parse throws on a non-numeric value; any non-zero number keeps the
                    // border enabled.
                    bDisableBorder = int.Parse(theValue) == 0;
                    return true;
                }
                return base.SetAttribute(theName, theValue);
            }
        };

        /// <summary>
        /// When a FontSpecialization is current, its flag wins even if it never read a border
        /// value, in which case it is false and the border stays enabled.
        /// </summary>
        public bool DisableBorder { get { var locale = CurrentSpecialization as FontSpecialization; return (locale == null ? bDisableBorder : locale.bDisableBorder); } }

        public override bool SetAttribute(string theName, string theValue)
        {
            if (theName == "border")
            {
                bDisableBorder = int.Parse(theValue) == 0;
                return true;
            }
            return base.SetAttribute(theName, theValue);
        }

        protected override Specialization CreateLocaleReader()
        {
            return new FontSpecialization();
        }
    }
}
