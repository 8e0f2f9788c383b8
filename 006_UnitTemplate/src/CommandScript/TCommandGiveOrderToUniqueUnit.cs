/*
 * Gives the order to the single unit whose id is stored in _UnitId. Validation runs the base order
 * check first and then requires the id to be in the world's unit dictionary. At run time a missing
 * id yields an empty list, so the order goes to nobody.
 */
using Common.CommandBase;
using Common.ODX;
using Common.World;
using Common.CommandScript;
using Common.Unit;


namespace UnitTemplate.CommandScript
{
    [ODXDoc(Name = "Give Order to Unit", Tip = "Send a new order to unit.")]
    public class TCommandGiveOrderToUniqueUnit : TAbstractCommandGiveOrderToUnit, IUnitId
    {
        [ODX]
        [ODXConstraintIsIntStrictlyPositive(IsNotEditable = true)]
        public int _UnitId;
        public int UnitId { get { return _UnitId; } set { _UnitId = value; } }


        public TCommandGiveOrderToUniqueUnit()
            : base()
        {
        }

        public override bool IsValid(TWorld world, out string error)
        {
            if (base.IsValid(world, out error))
            {
                if (world.UnitDico.ContainsKey(UnitId))
                {
                    error = null;
                    return true;
                }

                error = "Unknown unit with Id=" + UnitId;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns zero or one unit, looked up again here so nothing fails if the id is absent when
        /// the command runs.
        /// </summary>
        protected override TKillableList<TUnit> GetUnitList(IContextGetter contextGetter)
        {
            TKillableList<TUnit> unitList = new TKillableList<TUnit>();
            TUnit unitOrNull;
            if (contextGetter.World.UnitDico.TryGetValue(UnitId, out unitOrNull))
                unitList.Add(unitOrNull);
            return unitList;
        }
    }
}
