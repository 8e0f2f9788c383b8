/*
 * Keeps a spatial index of the units that take part in ground collision avoidance and answers
 * collision queries against it. Add puts a unit into a kill-listening list, a dictionary and a
 * bounding-box tree. OnMatrixUpdated moves a registered unit's box in the tree, and a killed unit
 * is removed from the tree through the list's callback. The three IsCollision overloads test a
 * unit at a point, a unit sweeping a segment, and a unit type placed at a point. Each uses a
 * TRestrictedCollisionSpace instead of the main tree when one is given and its box fully contains
 * the query box; FillRestrictedCollisionSpace fills that space from the main tree, so it must run
 * first.
 */
using System;
using System.Collections.Generic;

using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.Unit;
using Common.World;

namespace Common.Service
{
    /// <summary>
    /// Implements IOnKillableElementKilled because the collision list is created with this manager
    /// as its listener.
    /// </summary>
    public class TMovingUnitManager : TSuper, IOnKillableElementKilled
    {
        #region attributes

        /// <summary>
        /// From world
        /// </summary>
        readonly ILog Logger;

        /// <summary>
        /// All the units which do a position and move request   must be added in this dictionnary,
        /// it means all units which must avoid collision.
        /// The non-moving elements can be added too for efficient neighbors search,
        /// but we can use a fast neighbours search mechanism (for example : AICommandMoveDispatcher._SpaceGridDictionary)
        /// </summary>
        TWorld m_WorldSlave;
        /// <summary>
        /// Membership test used by OnMatrixUpdated; each unit added through Add is keyed to itself.
        /// </summary>
        TKillableDico<TUnit, TUnit> m_MovingUnitDicoWithGroundCollision;
        /// <summary>
        /// Created with this manager as listener, so a killed unit in it triggers
        /// OnKillableElementKilled.
        /// </summary>
        TKillableListWithEvent<TUnit> m_MovingUnitListWithGroundCollision;

        /// <summary>
        /// Localize the everybody. For better performance it should not be write in a log N tree
        /// </summary>
        IGIS<TUnit> m_Grid;

        /// <summary>
        /// Not clever. It the unitis move, I do not know if he has already done his job of stopping the others units.
        /// Clever way : to know that question on a per unit basis.
        /// </summary>
        TKillableDico<TUnit, TUnit> m_CurrentlyMovingUnitDico;

        /// <summary>
        /// Per-instance number taken from a static counter in the constructor: the first manager
        /// gets 0, the next gets 1, and so on.
        /// </summary>
        int m_Id;
        static int m_NextId = 0;
        #endregion attributes

        #region properties
        /// <summary>
        /// This class never adds to the dictionary; it only reads it in the segment overload of
        /// IsCollision.
        /// </summary>
        public TKillableDico<TUnit, TUnit> CurrentlyMovingUnitDico
        {
            get { return m_CurrentlyMovingUnitDico; }
        }

        #endregion properties


        #region constructor

        public TMovingUnitManager(ILog logger, TWorld worldSlave)
            : base()
        {
            m_Id = m_NextId;
            m_NextId++;
            Logger = logger;
            m_WorldSlave = worldSlave;
            m_MovingUnitListWithGroundCollision = new TKillableListWithEvent<TUnit>(this);
            m_MovingUnitDicoWithGroundCollision = new TKillableDico<TUnit, TUnit>();
            m_CurrentlyMovingUnitDico = new TKillableDico<TUnit, TUnit>();
            double boundingBoxSizePerformanceParameter = 1;
            // Main index, queried by every IsCollision overload whenever no usable restricted
            // space is given.
            m_Grid = new TBoundingBox2DTree<TUnit>(boundingBoxSizePerformanceParameter);
        }

        #endregion constructor


        #region methods

        /// <summary>
        /// Registers the unit in all three structures. The tree stores the unit's box as it is at
        /// the time of the call, so later moves must be reported through OnMatrixUpdated.
        /// </summary>
        public void Add(TUnit unit)
        {
            m_MovingUnitListWithGroundCollision.Add(unit);
            m_MovingUnitDicoWithGroundCollision[unit] = unit;
            m_Grid.Add(unit, unit.BoundingBox());
        }

        public void OnMatrixUpdated(TUnit unit)
        {

            // Units not added through Add are skipped.
            if (m_MovingUnitDicoWithGroundCollision.ContainsKey(unit))
            {
                m_Grid.Move(unit, unit.BoundingBox());
            }
        }

        #endregion methods


        #region IOnKillableElementKilled implementation

        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            // Removes the killed unit from the tree and lets its client data remove its ground
            // collision.
            m_Grid.Remove(killable as TUnit);
            (killable as TUnit).UnitClientData.RemoveGroundCollision_IFN();
        }

        #endregion IOnKillableElementKilled implementation


        #region private methods

        /// <param name="unit">IN</param>
        /// <param name="closestConstraintPoint">Global variable avoid use of allocator and can be reuse if many calls of this methods are done</param>
        /// <param name="unitWithCollision">Closest unit colliding to the unit</param>
        public bool IsCollision(TUnit unit, TVector2D position, bool isForSearch, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull, out TVector2D closestConstraintPoint, out TUnit unitWithCollision)
        {

            // Point test for an existing unit at a candidate position. The unit's scaled radius is
            // multiplied by 0.95, or by 1.05 when isForSearch. For example, with radius 1 against
            // a neighbour of radius 1, the units collide below 1.95 apart normally and below 2.05
            // in a search, so a distance of 2 collides only in a search. Among overlapping
            // neighbours, it reports the one whose facing rim point is nearest the unit's current
            // position.
            double a = 0.95;
            if (isForSearch)
            {
                a = 1.05;
            }

            // The start value is ten times the world size, so any constraint point inside the
            // world is nearer.
            closestConstraintPoint = new TVector2D(unit.World.Size.X * 10, unit.World.Size.Y * 10);
            bool answer = false;
            unitWithCollision = null;

            // The query box is the position grown by the full scaled radius, without the 0.95 or
            // 1.05 factor.
            TBoundingBox2D unitBB = new TBoundingBox2D(position);
            unitBB = unitBB.Grow(unit.UnitType.RetrieveRadius() * unit.Scale);

            double unitMinDistance = a * unit.UnitType.RetrieveRadius() * unit.Scale;
            if (restrictedCollisionSpaceOrNull != null)
            {
                // The restricted grid is used only when its box covers the whole query box. Its
                // result is then final and the main tree is not consulted.
                if (restrictedCollisionSpaceOrNull.RestrictedBoundingBox.Contains(unitBB))
                {
                    TListStruct10<TUnit> selection = new TListStruct10<TUnit>();
                    restrictedCollisionSpaceOrNull.RestrictedGrid.Select(unitBB, ref selection);
                    for (int i = 0; i < selection.Count; i++)
                    {
                        TUnit unitElt = selection[i];
                        if (unitElt != unit)
                        {
                            double eltRadius = unitElt.UnitType.RetrieveRadius() * unitElt.Scale;
                            double distance2 = THelperGeom.SquaredDistance2D(position, unitElt.Position2D);
                            double d = (unitMinDistance + eltRadius) * (unitMinDistance + eltRadius);
                            if (distance2 < d)
                            {
                                // The direction and the nearest-point comparison use the unit's
                                // current Position2D, whereas the overlap test above uses the
                                // position argument.
                                TVector2D direction = unit.Position2D.Remove(unitElt.Position2D);
                                if (direction.IsZero()) //The unit is superpose on another unit
                                {
                                    // Returns early because a zero vector cannot be normalized;
                                    // the unit's own position stands in as the constraint point.
                                    closestConstraintPoint = unit.Position2D;
                                    unitWithCollision = unitElt;
                                    return true;
                                }
                                direction = direction.Normalize();

                                // Point on the neighbour's rim facing the unit; for example, a
                                // neighbour at (0,0) with radius 1 and the unit at (3,0) give
                                // (1,0).
                                TVector2D tmpConstraintPoint = unitElt.Position2D.Add(direction.Multiply(eltRadius));
                                if (THelperGeom.SquaredDistance2D(closestConstraintPoint, unit.Position2D) > THelperGeom.SquaredDistance2D(tmpConstraintPoint, unit.Position2D))
                                {
                                    answer = true;
                                    closestConstraintPoint = tmpConstraintPoint;
                                    unitWithCollision = unitElt;
                                }
                            }
                        }
                    }
                    return answer;
                }
            }


            // Same test on the main tree, used when no restricted space is given or its box does
            // not cover the query box.
            foreach (var unitElt in m_Grid.Select(unitBB))
            {
                if (unitElt != unit)
                {
                    double eltRadius = unitElt.UnitType.RetrieveRadius() * unitElt.Scale;
                    double distance2 = THelperGeom.SquaredDistance2D(position, unitElt.Position2D);
                    double d = (unitMinDistance + eltRadius) * (unitMinDistance + eltRadius);
                    if (distance2 < d)
                    {
                        TVector2D direction = unit.Position2D.Remove(unitElt.Position2D);
                        if (direction.IsZero()) //The unit is superpose on another unit
                        {
                            closestConstraintPoint = unit.Position2D;
                            unitWithCollision = unitElt;
                            return true;
                        }
                        direction = direction.Normalize();

                        TVector2D tmpConstraintPoint = unitElt.Position2D.Add(direction.Multiply(eltRadius));
                        if (THelperGeom.SquaredDistance2D(closestConstraintPoint, unit.Position2D) > THelperGeom.SquaredDistance2D(tmpConstraintPoint, unit.Position2D))
                        {
                            answer = true;
                            closestConstraintPoint = tmpConstraintPoint;
                            unitWithCollision = unitElt;
                        }
                    }
                }
            }
            return answer;
        }


        /// <summary>
        /// Swept test for moving a unit from startPosition to endPosition. A neighbour collides
        /// when its centre is closer to the segment than the factored sum of radii. The method
        /// returns at the first hit and gives no constraint point.
        /// </summary>
        public bool IsCollision(TUnit unit, TVector2D startPosition, TVector2D endPosition, bool isForSearch, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull)
        {
            double a = 0.95;
            if (isForSearch)
            {
                a = 1.05;
            }
            // The box spans both ends and is grown by the factored radius only.
            TBoundingBox2D unitBB = new TBoundingBox2D(startPosition, endPosition);
            unitBB = unitBB.Grow(a * unit.UnitType.RetrieveRadius() * unit.Scale);
            if (restrictedCollisionSpaceOrNull != null)
            {
                if (restrictedCollisionSpaceOrNull.RestrictedBoundingBox.Contains(unitBB))
                {
                    TListStruct10<TUnit> selection = new TListStruct10<TUnit>();
                    restrictedCollisionSpaceOrNull.RestrictedGrid.Select(unitBB, ref selection);
                    for (int i = 0; i < selection.Count; i++)
                    {
                        TUnit unitElt = selection[i];
                        if (unitElt != unit)
                        {
                            // Skips a neighbour whose first order groups it with this unit, for
                            // the first second after that order was received. For example, an
                            // order received at 10 s is ignored until game time passes 11 s.
                            if (unitElt.FirstOrder == null || unitElt.FirstOrder.OtherUnitInOrderGroupOrNull == null || !unitElt.FirstOrder.OtherUnitInOrderGroupOrNull.Contains(unit) || unitElt.FirstOrder.ReceivedTime + 1 < unit.World.Scheduler.GameTimeInSeconds)
                            {
                                // Threshold distance; for example, 0.95 * 1 + 1 = 1.95 for two
                                // unit-radius units outside a search.
                                double min = a * unit.UnitType.RetrieveRadius() * unit.Scale + unitElt.UnitType.RetrieveRadius() * unitElt.Scale;
                                // A neighbour listed as currently moving is tested only when its
                                // centre lies within twice the threshold, for example 3.9 for
                                // 1.95; all other neighbours are always tested.
                                double min2 = min * min;
                                //do not test Dictionary (for efficiency) because Dictionnary could contain more informations A not collide B, but not B not collide A. It happens when A uses Contraints Only and B not...
                                if (!m_CurrentlyMovingUnitDico.ContainsKey(unitElt) || THelperGeom.SquaredDistance2D(unitElt.Position2D, unit.Position2D) < 4 * min2)  //Solve for superpose unit of different radius
                                {
                                    // Squared distance from the neighbour's centre to the segment,
                                    // compared with the squared threshold.
                                    double dist2 = THelperGeom.DistancePointSegmentSquared(unitElt.Position2D, startPosition, endPosition);
                                    if (dist2 < min2)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    return false;
                }
            }

            // Main tree fallback with the same filters.
            foreach (TUnit unitElt in m_Grid.Select(unitBB))
            {
                if (unitElt != unit)
                {
                    if (unitElt.FirstOrder == null || unitElt.FirstOrder.OtherUnitInOrderGroupOrNull == null || !unitElt.FirstOrder.OtherUnitInOrderGroupOrNull.Contains(unit) || unitElt.FirstOrder.ReceivedTime + 1 < unit.World.Scheduler.GameTimeInSeconds)
                    {
                        double min = a * unit.UnitType.RetrieveRadius() * unit.Scale + unitElt.UnitType.RetrieveRadius() * unitElt.Scale;
                        double min2 = min * min;
                        //do not test Dictionary (for efficiency) because Dictionnary could contain more informations A not collide B, but not B not collide A. It happens when A uses Contraints Only and B not...
                        if (!m_CurrentlyMovingUnitDico.ContainsKey(unitElt) || THelperGeom.SquaredDistance2D(unitElt.Position2D, unit.Position2D) < 4 * min2)  //Solve for superpose unit of different radius
                        {
                            double dist2 = THelperGeom.DistancePointSegmentSquared(unitElt.Position2D, startPosition, endPosition);
                            if (dist2 < min2)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Placement test for a unit type at a point, with no existing unit. No neighbour is
        /// excluded as self, distances and directions are measured from position, and the starting
        /// constraint point is a fixed far value instead of one based on world size.
        /// </summary>
        public bool IsCollision(TUnitType unitType, TVector2D position, double scale, bool isForSearch, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull, out TVector2D closestConstraintPoint, out TUnit unitWithCollision)
        {

            double a = 0.95;
            if (isForSearch)
            {
                a = 1.05;
            }

            closestConstraintPoint = new TVector2D(100000000, 100000000);
            bool answer = false;
            unitWithCollision = null;

            // The box is built from the position and the scaled radius through a different
            // TBoundingBox2D constructor from the one used in the first overload.
            TBoundingBox2D unitBB = new TBoundingBox2D(position, unitType.RetrieveRadius() * scale);

            if (restrictedCollisionSpaceOrNull != null)
            {
                if (restrictedCollisionSpaceOrNull.RestrictedBoundingBox.Contains(unitBB))
                {
                    TListStruct10<TUnit> selection = new TListStruct10<TUnit>();
                    restrictedCollisionSpaceOrNull.RestrictedGrid.Select(unitBB, ref selection);
                    for (int i = 0; i < selection.Count; i++)
                    {
                        TUnit unitElt = selection[i];
                        double distance2 = THelperGeom.SquaredDistance2D(position, unitElt.Position2D);
                        // The threshold is kept unsquared here; the comparison squares it.
                        double d = a * unitType.RetrieveRadius() * scale + unitElt.UnitType.RetrieveRadius() * unitElt.Scale;
                        if (distance2 < d * d)
                        {
                            TVector2D direction = position.Remove(unitElt.Position2D);
                            if (direction.IsZero()) //The unit is superpose on another unit
                            {
                                closestConstraintPoint = position;
                                unitWithCollision = unitElt;
                                return true;
                            }
                            direction = direction.Normalize();

                            // Rim point of the neighbour facing the tested position.
                            TVector2D tmpConstraintPoint = unitElt.Position2D.Add(direction.Multiply(unitElt.UnitType.RetrieveRadius() * unitElt.Scale));
                            if (THelperGeom.SquaredDistance2D(closestConstraintPoint, position) > THelperGeom.SquaredDistance2D(tmpConstraintPoint, position))
                            {
                                answer = true;
                                closestConstraintPoint = tmpConstraintPoint;
                                unitWithCollision = unitElt;
                            }
                        }
                    }
                    return answer;
                }
            }
            // Main tree fallback.
            foreach (var unitElt in m_Grid.Select(unitBB))
            {
                double distance2 = THelperGeom.SquaredDistance2D(position, unitElt.Position2D);
                double d = a * unitType.RetrieveRadius() * scale + unitElt.UnitType.RetrieveRadius() * unitElt.Scale;
                if (distance2 < d * d)
                {
                    TVector2D direction = position.Remove(unitElt.Position2D);
                    if (direction.IsZero()) //The unit is superpose on another unit
                    {
                        closestConstraintPoint = position;
                        unitWithCollision = unitElt;
                        return true;
                    }
                    direction = direction.Normalize();

                    TVector2D tmpConstraintPoint = unitElt.Position2D.Add(direction.Multiply(unitElt.UnitType.RetrieveRadius() * unitElt.Scale));
                    if (THelperGeom.SquaredDistance2D(closestConstraintPoint, position) > THelperGeom.SquaredDistance2D(tmpConstraintPoint, position))
                    {
                        answer = true;
                        closestConstraintPoint = tmpConstraintPoint;
                        unitWithCollision = unitElt;
                    }
                }
            }
            return answer;
        }




        /// <summary>
        /// Copies into the restricted grid each unit the main tree returns for the restricted box.
        /// When unitOrNull is set, that unit is left out, along with members of its own first
        /// order's group while the order is less than a second old. Here the order checked is
        /// unitOrNull's, whereas the segment test checks the neighbour's order.
        /// </summary>
        public void FillRestrictedCollisionSpace(TRestrictedCollisionSpace restrictedCollisionSpace, TUnit unitOrNull)
        {
            TListStruct10<TUnit> grp = new TListStruct10<TUnit>();
            m_Grid.Select(restrictedCollisionSpace.RestrictedBoundingBox, ref grp);
            for (int i = 0; i < grp.Count; i++)
            {
                TUnit unit = grp[i];

                if (unitOrNull == null)
                {
                    // Units are added with their current boxes, so the space reflects positions at
                    // fill time.
                    restrictedCollisionSpace.RestrictedGrid.Add(unit, unit.BoundingBox());
                }
                else if (unitOrNull != unit)
                {
                    if (unitOrNull.FirstOrder == null || unitOrNull.FirstOrder.OtherUnitInOrderGroupOrNull == null || !unitOrNull.FirstOrder.OtherUnitInOrderGroupOrNull.Contains(unit) || unitOrNull.FirstOrder.ReceivedTime + 1 < unit.World.Scheduler.GameTimeInSeconds)
                    {
                        restrictedCollisionSpace.RestrictedGrid.Add(unit, unit.BoundingBox());
                    }
                }
            }
        }
        #endregion private methods
    }
}
