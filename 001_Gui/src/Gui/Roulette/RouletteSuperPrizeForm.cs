/*
 * Dialog form whose only behaviour is applying the "Roulette/RouletteSuperPrizeForm" proto, from
 * which all its content comes.
 */
using Gui;
using Logic;
using UnityEngine;
using Logic.ProtocolModels;

namespace Gui.Roulette
{
    public sealed class RouletteSuperPrizeForm : DialogForm
    {

        public RouletteSuperPrizeForm() { }
        
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Roulette/RouletteSuperPrizeForm");
        }
    }
}
