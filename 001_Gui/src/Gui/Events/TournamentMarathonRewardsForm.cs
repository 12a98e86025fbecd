/*
 * Rewards form for the tournament marathon, built from Events/TournamentMarathonRewardsForm. When
 * the history restores it, it is always respawned and reports success.
 */
namespace Gui.Events
{
    public sealed class TournamentMarathonRewardsForm : EventRewardsForm
    {
        public TournamentMarathonRewardsForm() : base() {}

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            
            ApplyProto("Events/TournamentMarathonRewardsForm");
        }

        protected override History.RestoreAction Store()
        {
            return new History.RestoreAction( () => {
                Spawn<TournamentMarathonRewardsForm>();
                return true;
            });
        }
    }
}
