/*
 * An item hint form that adds nothing to ItemHintForm beyond calling its constructor.
 */
using UnityEngine;
using Logic;
using Common;

namespace Gui
{
    public class ClubItemHintForm : ItemHintForm
    {
        public ClubItemHintForm(): base()
        {

        }
    }
}
