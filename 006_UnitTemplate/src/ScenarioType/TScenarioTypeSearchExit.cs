/*
 * A variant of the exit scenario with the same validation, end check and result. Its client start
 * creates no minimap blip or fog-of-war unit at the exit.
 */
namespace UnitTemplate.ScenarioType
{
    using global::Common.Geom;
    using global::Common.ODX;
    using global::Common.Unit;
    using global::Common.World;
    using Message.Ressource;

    [ODXDoc(Name = "Search Exit", Tip = "Player must find and reach the exit point with at least one unit.")]
    public class TScenarioTypeSearchExit : TScenarioTypeExitPoint
    {
        public TScenarioTypeSearchExit()
        {
        }

        public TScenarioTypeSearchExit(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Plays the exit effect only once. It passes the first non-neutral people other than the
        /// player, with true as the last argument, instead of the player with false. The loop stops
        /// after that first people.
        /// </summary>
        public override void OnStartOnClient(TWorld worldSlave, TPeople playerPeople, IGetFXById getFXById)
        {
            var position2DExitFlare = RetrieveUniqueTag(worldSlave, playerPeople, "exit");
            foreach (var people in worldSlave.PeopleList)
            {
                if (!people.IsNeutral() && people != playerPeople)
                {
                    worldSlave.WorldClientData.PlayFX_IFP(getFXById.GetFX(TConst.GetSingleton().FX.ExitPoint), position2DExitFlare, new TVector2D(1, 0), 1, new TVector2D(1, 1), people, true);
                    break;
                }
            }
        }

        public override string MainObjective()
        {
            return "Find and reach Exit Point.";
        }
    }
}
