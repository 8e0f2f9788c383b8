/*
 * Same as the search-exit scenario, except that no random campaign units are spawned.
 */
namespace UnitTemplate.ScenarioType
{
    using global::Common.Generic;
    using global::Common.ODX;

    [ODXDoc(Name = "Search Exit Without Random Unit", Tip = "Player must find and reach the exit point with at least one unit.")]
    public class TScenarioTypeSearchExitWithoutRandomUnit : TScenarioTypeSearchExit
    {
        public TScenarioTypeSearchExitWithoutRandomUnit()
        {
        }

        public TScenarioTypeSearchExitWithoutRandomUnit(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Returning false stops CreateCommandOnServer from adding the random spawn command.
        /// </summary>
        protected override bool HasRandomUnit ()
        {
            return false;
        }
    }
}
