/*
 * Rewards screen for the loot event, built from its own proto.
 */
namespace Gui.Events
{
    using Logic;

    public sealed class LootEventRewardsForm : EventRewardsForm
    {
        public LootEventRewardsForm() : base()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Events/LootEventRewardsForm");
        }

        protected override History.RestoreAction Store()
        {
            // Unlike LootEventForm, this restore always respawns the form and returns true.
            return () =>
            {
                Spawn<LootEventRewardsForm>();

                return true;
            };
        }
    }
}
