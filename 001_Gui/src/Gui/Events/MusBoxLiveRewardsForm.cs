/*
 * Rewards screen for the match-3 event, built from its own proto.
 */
namespace Gui.Events
{
    using Logic;

    public sealed class MusBoxLiveRewardsForm : EventRewardsForm
    {
        public MusBoxLiveRewardsForm() : base()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Events/MusBoxLiveRewardsForm");
        }

        protected override History.RestoreAction Store()
        {
            // Always respawns the form and returns true, with no check for an active event.
            return () =>
            {
                Spawn<MusBoxLiveRewardsForm>();

                return true;
            };
        }
    }
}
