/*
 * Finds where a unit reaches a target modelled as a circle whose radius is the unit type's radius
 * times its scale. Each method returns the start unchanged when already inside that circle,
 * otherwise the target position offset back along the start–target direction by the radius, or for
 * GetApproachPoint by both units' radii added.
 */
#region Using Directives


using Common;
using Common.Geom;
using Common.Unit;

#endregion


namespace Common.Helper
{
    public class THelperImpact
    {
        public static TVector2D GetImpactPoint(TVector2D startPosition, TUnit targetUnit)
        {
            double r = targetUnit.UnitType.RetrieveRadius() * targetUnit.Scale;
            // Squared distances avoid a square root; a start exactly on the rim also returns
            // unchanged.
            if (THelperGeom.SquaredDistance2D(startPosition, targetUnit.Position2D) <= r * r)
                return startPosition;
            TVector2D targetUnitPosition = targetUnit.Position2D;
            TVector2D v2 = targetUnitPosition.Remove(startPosition);
            TVector2D v3 = v2.NormalizeOrSetToDefault();
            TVector2D v4 = v3.Inverse();
            TVector2D v5 = v4.Multiply(r);
            return targetUnit.Position2D.Add(v5);
        }
        public static TVector2D GetApproachPoint(TUnit shooter, TUnit targetUnit)
        {
            // Centre distance at which the shooter's and target's circles just touch.
            double d = targetUnit.UnitType.RetrieveRadius() * targetUnit.Scale + shooter.UnitType.RetrieveRadius() * shooter.Scale;
            if (THelperGeom.SquaredDistance2D(shooter.Position2D, targetUnit.Position2D) <= d * d)
                return shooter.Position2D;
            TVector2D targetUnitPosition = targetUnit.Position2D;
            TVector2D v2 = targetUnitPosition.Remove(shooter.Position2D);
            TVector2D v3 = v2.NormalizeOrSetToDefault();
            TVector2D v4 = v3.Inverse();
            TVector2D v5 = v4.Multiply(d);
            return targetUnit.Position2D.Add(v5);
        }
        public static TVector2D GetImpactPoint(TVector2D startPosition, TUnit targetUnit, TVector2D targetUnitPosition)
        {
            double r = targetUnit.UnitType.RetrieveRadius() * targetUnit.Scale;
            // Same as the first overload but measured against the supplied targetUnitPosition, not
            // targetUnit.Position2D.
            if (THelperGeom.SquaredDistance2D(startPosition, targetUnitPosition) <= r * r)
                return startPosition;
            TVector2D v2 = targetUnitPosition.Remove(startPosition);
            TVector2D v3 = v2.NormalizeOrSetToDefault();
            TVector2D v4 = v3.Inverse().Multiply(r);
            return targetUnitPosition.Add(v4);
        }
    }
}
