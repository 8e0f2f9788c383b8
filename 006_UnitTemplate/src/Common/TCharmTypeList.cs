/*
 * Defines a composite charm type that applies several charm types in parallel, each as its own
 * charm. A constraint method requires every child to share this list's duration and FX.
 * CreateCharmList builds one charm per child with consecutive ids, and GetDoc stacks the
 * children's documentation vertically. IsUseless and IsRunning defer to the children.
 */
using Common.ODX;
using Common.Helper;
using Common.Avatar;
using Common.Unit;
using Message.Ressource;
using Common.Interface;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "Charm List", Tip = "List of parallel charms.")]
    public class TCharmTypeList : TCharmTypeCommon
    {
        [ODXAttribute]
        [ODXConstraintIsListNotEmptyAndConstraintOK(Tip = "List of charms.")]
        public global::Common.Generic.TList<TCharmType> List;

        /// <summary>
        /// Reports only the first mismatch found, checking duration before FX for each child in
        /// list order.
        /// </summary>
        [ODXConstraintMethod]
        public bool IsConstraintMultiOk(out string error)
        {
            foreach (TCharmType charmType in List)
            {
                if (DurationInSeconds != charmType.DurationInSeconds)
                {
                    error = "All DurationInSeconds must be equal";
                    return false;
                }
                if (FX != charmType.FX)
                {
                    error = "All FX must be equal";
                    return false;
                }
            }
            error = null;
            return true;
        }

        public TCharmTypeList() : base() { }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            // Starting from null means an empty list returns null. The first child's documentation
            // is used as it is, and each later one is stacked beneath the result so far.
            TInterfaceBuilder interfaceBuilderOut = null;
            foreach (TCharmType element in List)
            {
                TInterfaceBuilder interfaceBuilder = element.GetDoc(getI18NValue);
                if (interfaceBuilderOut == null)
                {
                    interfaceBuilderOut = interfaceBuilder;
                }
                else
                {
                    interfaceBuilderOut = TInterfaceBuilderGrid.EncapsulateInAGridVertical(interfaceBuilderOut, interfaceBuilder);
                }
            }
            return interfaceBuilderOut;
        }
        /// <summary>
        /// The list counts as useless only when every child is useless; one useful child is enough
        /// to keep it.
        /// </summary>
        public override bool IsUseless(TUnit targetUnit)
        {
            foreach (TCharmType element in List)
            {
                if (!element.IsUseless(targetUnit))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Ids are consecutive from the given id, so three children with id 7 get 7, 8 and 9. An id
        /// is used up even when its charm is already killed at construction and left out of the
        /// returned list.
        /// </summary>
        public override TKillableList<TCharm> CreateCharmList(int id, TUnit unit, bool isFromCaracteristics, TUnit shooterUnitOrNull)
        {
            TKillableList<TCharm> charmList = new TKillableList<TCharm>();
            foreach (TCharmType charmType in List)
            {
                TCharm charm = new TCharm(charmType, id, unit, isFromCaracteristics, shooterUnitOrNull);
                if (!charm.Killed)
                    charmList.Add(charm);
                id++;
            }
            return charmList;
        }
        /// <summary>
        /// Returns true as soon as any child reports running, along with that child's remaining
        /// time. Otherwise the base class decides and overwrites the out value.
        /// </summary>
        public override bool IsRunning(TCharm charm, out double remainingTimeOrZeroForInfinite)
        {
            remainingTimeOrZeroForInfinite = 0;
            foreach (TCharmType charmType in List)
            {
                if (charmType.IsRunning(charm, out remainingTimeOrZeroForInfinite))
                    return true;
            }
            return base.IsRunning(charm, out remainingTimeOrZeroForInfinite);
        }
    }
}
