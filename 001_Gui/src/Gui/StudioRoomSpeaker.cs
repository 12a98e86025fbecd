/*
 * Speaker slot of the studio room: it is always in the acoustic category, and its widget prototype
 * id gets an _R or _L suffix from IsRight, e.g. Studio/Room/x becomes Studio/Room/x_R.
 */
using UnityEngine;

using Logic;

namespace Gui
{
    [TypeName]
    public sealed class StudioRoomSpeaker : StudioRoomItem
    {
        [BindAttribute("IsRight")]
        private bool IsRight;

        public StudioRoomSpeaker()
        {
        }

        protected override string ItemWidgetPrototypeId
        {
            get
            {
                string ID = base.ItemWidgetPrototypeId;

                // With no item there is no suffix, so the id stays null.
                if(!string.IsNullOrEmpty(ID))
                {
                    ID += (IsRight ? "_R" : "_L");
                }

                return ID;
            }
        }

        protected override void _Construct()
        {
            base._Construct();

            this.Category = StudioItemProto.eCategory.ACCOUSTIC;
        }
    }
}
