/*
 * Creates or loads a unit. The master builds a fresh unit from UnitType at the given matrix
 * position, orientation and scale. It then optionally stores the unit in a local variable, adds it
 * to a group and starts it. Other worlds load the unit with the id in UnitId for the owning people
 * and report it through OnUnitUpdated.
 */
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Common.World;
using Common.CommandBase;
using Common.RealTime;
using Common.Helper;

namespace Common.CommandProtocol
{
    public class TCommandCreateUnit : TCommandAtomic
    {
        [ODX]
        public int PeopleId;
        /// <summary>
        /// Used only by non-master worlds to load the unit; the master's CreateUnit call does not
        /// receive it.
        /// </summary>
        [ODX]
        public int UnitId;
        [ODX]
        public bool Started;
        [ODX]
        public int LocalVariableId;
        [ODX]
        public TUnitType UnitType;
        [ODX]
        public TVector2D MatrixPosition;
        [ODX]
        public TVector2D MatrixOrientation;
        [ODX]
        public double MatrixScale;
        /// <summary>
        /// Zero, or an id missing from the world's GroupDico, leaves the new unit out of any group.
        /// </summary>
        [ODX]
        public int GroupId;
        

        public TCommandCreateUnit()
            : base()
        {
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            if (contextGetter.World.IsMaster)
            {
                TUnit unitInfoOrNull = null;
                TPeople peopleInfo = contextGetter.World.GetPeopleFromId(PeopleId);
                TVector2D matrixPositionInfo = MatrixPosition;
                TVector2D matrixOrientationInfo = MatrixOrientation;

                unitInfoOrNull = UnitType.CreateUnit(contextGetter.World, peopleInfo, matrixPositionInfo, matrixOrientationInfo, MatrixScale, -1);
                if (unitInfoOrNull != null)
                {
                    if (LocalVariableId != 0)
                    {
                        contextGetter.LocalVariable.SetUnit(LocalVariableId, unitInfoOrNull);
                    }
                    if (GroupId != 0
                        && contextGetter.World.GroupDico.ContainsKey(GroupId))
                    {
                        contextGetter.World.GroupDico[GroupId].UnitList.Add(unitInfoOrNull);
                    }
                    // Only the master starts units here. Started is not read on the load path.
                    if (Started == true)
                    {
                        unitInfoOrNull.Start();
                    }
                }
            }
            else
            {
                TPeople peopleInfo = contextGetter.World.GetPeopleFromId(PeopleId);

                TUnit unitInfoOrNull = UnitType.LoadUnit(contextGetter.World, peopleInfo, UnitId);
                contextGetter.World.OnUnitUpdated(unitInfoOrNull);
            }
        }
    }
}
