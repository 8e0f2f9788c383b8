/*
 * Finds a collision-free path for a unit from its origin to a destination by a bidirectional A*
 * search over a hexagonal grid laid along the line between them. The constructor sizes the grid so
 * that start cell (0,0) and goal cell (nbStep,0) span the distance in whole steps. It takes four
 * open/closed dictionaries from a shared cache and seeds the forward open set with the start and
 * the reverse open set with the goal. SearchPath alternates expansions between the two sides until
 * one side's best node is found open on the other, then joins and shortens both back-chains into
 * world points. Release returns the nodes and dictionaries to their pools.
 */
using System;

namespace Common.Delaunay
{
    public class THexaSearchSimple : TSuper
    {
        /// <summary>
        /// Forward open and closed sets, keyed by THexaCoordSimple.CalculateHash, growing from the
        /// start cell.
        /// </summary>
        private Common.Generic.TDictionaryFast<THexaNodeSimple> m_DicoOpenNodes;
        private Common.Generic.TDictionaryFast<THexaNodeSimple> m_DicoCloseNodes;

        /// <summary>
        /// Reverse sets grow from the goal cell; because both sides use the same keys, a node on
        /// one side can be looked up on the other.
        /// </summary>
        private Common.Generic.TDictionaryFast<THexaNodeSimple> m_DicoOpenNodesReverse;
        private Common.Generic.TDictionaryFast<THexaNodeSimple> m_DicoCloseNodesReverse;

        private THexaNodeSimple m_EndNode;
        private THexaNodeSimple m_BeginNode;

        /// <summary>
        /// The first maps hex coordinates to the orthogonal plane; the second also applies origin,
        /// direction and step size to reach world positions.
        /// </summary>
        private Common.Geom.TMatrix2D m_MatrixHexaToOrthogonal;
        private Common.Geom.TMatrix2D m_MatrixHexaToWorld;

        private ICollisionTester m_CollisionTester;
        private Common.Geom.TVector2D m_Destination;

        /// <summary>
        /// World length of one grid step, set by the constructor.
        /// </summary>
        private double m_Unity;
        /// <summary>
        /// Static cache shared by all instances: it supplies the four dictionaries and takes them
        /// back in Release, and its factory builds a new dictionary when it has none.
        /// </summary>
        private static Common.Generic.TCacheSimpleThreadSafe<Common.Generic.TDictionaryFast<THexaNodeSimple>> m_Cache = new Common.Generic.TCacheSimpleThreadSafe<Common.Generic.TDictionaryFast<THexaNodeSimple>>(20, () => { return new Common.Generic.TDictionaryFast<THexaNodeSimple>(200); });

        #region Constructors

        public THexaSearchSimple(bool isMoving, Common.Geom.TVector2D originPosition, Common.Geom.TVector2D originOrientation, Common.Geom.TVector2D destinationPosition, double stepDistance, ICollisionTester collisionTester)
        {
            m_Destination = destinationPosition;
            m_CollisionTester = collisionTester;

            // Skew matrix that lays the hex axes out on orthogonal axes; Heuristic measures with
            // it and the world matrix is built on it.
            m_MatrixHexaToOrthogonal = Common.Geom.TMatrix2D.CreateFree(1, 0.5, 0, 0, 0.5 * Math.Sqrt(3), 0);

            // Four separate dictionaries from the shared cache; Release must hand all four back.
            m_DicoOpenNodes = m_Cache.GetFromCacheOrCreate();
            m_DicoCloseNodes = m_Cache.GetFromCacheOrCreate();

            m_DicoOpenNodesReverse = m_Cache.GetFromCacheOrCreate();
            m_DicoCloseNodesReverse = m_Cache.GetFromCacheOrCreate();

            // nbStep rounds the step count up and m_Unity shrinks the step to fit exactly.
            // Distance 10 with stepDistance 3 gives nbStep 4 and m_Unity 2.5, so the goal cell is
            // (4,0). Equal origin and destination give nbStep 0 and m_Unity 0/0, which is NaN.
            double distance = Common.Helper.THelperGeom.Distance2D(originPosition, destinationPosition);
            int nbStep = (int)Math.Ceiling(distance / stepDistance);
            m_Unity = distance / nbStep;
            m_EndNode = THexaNodeSimple.GetOrCreateFreeHexaNodeSimple(nbStep, 0);

            Common.Geom.TVector2D vec = destinationPosition.Remove(originPosition).Normalize();
            // Angle in degrees between the initial facing and the travel direction. Adding 4π
            // lifts a difference as low as -720° above zero, and the empty loop then brings the
            // value below 360.
            double angle = (originOrientation.Angle() - vec.Angle() + 4 * Math.PI) * 180 / Math.PI;
            for (; angle >= 360; angle = angle - 360) { }
            // Rounds to the nearest of six 60° sectors: 100° gives round(1.67) = 2, and 350° gives
            // 6, which the modulo wraps to 0.
            int orientation = ((int)Math.Round(angle / 60)) % 6;

            // The start sits at the grid origin. Each end's H is measured to the other end because
            // the two searches run toward each other.
            m_BeginNode = THexaNodeSimple.GetOrCreateFreeHexaNodeSimple(0, 0);
            m_BeginNode.G = 0;
            m_BeginNode.H = Heuristic(m_BeginNode, m_EndNode);

            m_EndNode.G = 0;
            m_EndNode.H = Heuristic(m_EndNode, m_BeginNode);

            // Combines local-to-world (origin, direction, scale m_Unity) with the hex skew, so one
            // multiply turns hex coordinates into world positions.
            m_MatrixHexaToWorld = Common.Geom.TMatrix2D.CreateLocalToWorld(originPosition, vec, m_Unity).Multiply(m_MatrixHexaToOrthogonal);

            // The forward search starts from the start cell alone, the reverse search from the
            // goal cell alone.
            m_DicoOpenNodes[m_BeginNode.Hash] = m_BeginNode;

            m_DicoOpenNodesReverse[m_EndNode.Hash] = m_EndNode;
        }

        /// <summary>
        /// Returns every node to the THexaNodeSimple pool and every dictionary to the cache, after
        /// which the instance must not search again. Each node object sits in exactly one of the
        /// four dictionaries: expansion removes a node from its open set before closing it and
        /// never reopens a closed key. So no node is released twice.
        /// </summary>
        public void Release()
        {
            Common.Generic.TList<THexaNodeSimple> list = new Common.Generic.TList<THexaNodeSimple>();

            m_DicoCloseNodes.FillValueList(list);
            for (int j = 0; j < list.Count; j++)
            {
                THexaNodeSimple.Release(list[j]);
            }
            // The same scratch list serves all four dictionaries, so it is cleared between them.
            list.Clear();
            m_DicoCloseNodes.Clear();
            m_Cache.AddToCache(m_DicoCloseNodes);

            m_DicoOpenNodes.FillValueList(list);
            for (int j = 0; j < list.Count; j++)
            {
                THexaNodeSimple.Release(list[j]);
            }
            list.Clear();
            m_DicoOpenNodes.Clear();
            m_Cache.AddToCache(m_DicoOpenNodes);

            m_DicoCloseNodesReverse.FillValueList(list);
            for (int j = 0; j < list.Count; j++)
            {
                THexaNodeSimple.Release(list[j]);
            }
            list.Clear();
            m_DicoCloseNodesReverse.Clear();
            m_Cache.AddToCache(m_DicoCloseNodesReverse);

            m_DicoOpenNodesReverse.FillValueList(list);
            for (int j = 0; j < list.Count; j++)
            {
                THexaNodeSimple.Release(list[j]);
            }
            list.Clear();

            m_DicoOpenNodesReverse.Clear();
            m_Cache.AddToCache(m_DicoOpenNodesReverse);
        }

        #endregion // Constructors


        #region Properties

        #endregion // Properties


        #region Methods

        /// <summary>
        /// Returns world points from start to destination. It returns null when either side runs
        /// out of open nodes, or when nbIterLimit expansions pass without the two sides meeting.
        /// Every return releases the restricted collision space prepared at the top.
        /// </summary>
        internal Common.Generic.TList<Common.Geom.TVector2D> SearchPath(Common.Unit.TUnit unit, int nbIterLimit)
        {
            // Collision queries are limited to a square box around the unit's position and the
            // destination, grown by ten grid steps.
            Common.Geom.TBoundingBox2D restrictBounding = new Common.Geom.TBoundingBox2D(unit.Position2D, m_Destination).Square().Grow(m_Unity * 10);
            Common.World.TRestrictedCollisionSpace restrictedCollisionSpace = unit.World.WorldClientData.PrepareRestrictedCollisionSpace(unit, unit.UnitType, restrictBounding);

            // Essai rapide
            if (IsPathOk(unit, m_BeginNode.HexaCoordSimple.HexaPosition, m_EndNode.HexaCoordSimple.HexaPosition, restrictedCollisionSpace)) // Si je peux y aller directement, c'est gagné !
            {
                // The direct route is just the two end cells converted to world coordinates.
                Common.Generic.TList<Common.Geom.TVector2D> resultBis = new Common.Generic.TList<Common.Geom.TVector2D>();
                Common.Geom.TVector2D posBis1 = m_MatrixHexaToWorld.Multiply(new Common.Geom.TVector2D(m_BeginNode.HexaCoordSimple.HexaPosition.X, m_BeginNode.HexaCoordSimple.HexaPosition.Y));
                resultBis.Add(posBis1);
                Common.Geom.TVector2D posBis2 = m_MatrixHexaToWorld.Multiply(new Common.Geom.TVector2D(m_EndNode.HexaCoordSimple.HexaPosition.X, m_EndNode.HexaCoordSimple.HexaPosition.Y));
                resultBis.Add(posBis2);
                unit.World.WorldClientData.ReleaseRestrictedCollisionSpace(restrictedCollisionSpace);
                return resultBis;
            }

            // isCr false expands the forward side and true the reverse side; it flips after every
            // expansion.
            int nbIter = 0;
            bool isCr = false;
            Common.Generic.TList<THexaCoordSimpleWithCost> nextNodeList = new Common.Generic.TList<THexaCoordSimpleWithCost>(6);
            Common.Generic.TList<THexaNodeSimple> nodeList = new Common.Generic.TList<THexaNodeSimple>(100);
            // When either open set empties, that side has nothing left to expand and the search
            // gives up.
            while (m_DicoOpenNodes.Count > 0 && m_DicoOpenNodesReverse.Count > 0)
            {
                THexaNodeSimple bestOpenNode;
                THexaNodeSimple bestOpenNodeBis = null;
                bool findBestOpenNodeBis;

                if (isCr)
                {
                    nodeList.Clear();
                    m_DicoOpenNodesReverse.FillValueList(nodeList);
                    // FindBestNode scans every open node on this side, so each iteration takes
                    // time linear in the open set. The sides meet when that best node's key is
                    // also open on the other side.
                    bestOpenNode = FindBestNode(nodeList);
                    findBestOpenNodeBis = m_DicoOpenNodes.TryGetValue(bestOpenNode.Hash, out bestOpenNodeBis);
                }
                else
                {
                    nodeList.Clear();
                    m_DicoOpenNodes.FillValueList(nodeList);
                    bestOpenNode = FindBestNode(nodeList);
                    findBestOpenNodeBis = m_DicoOpenNodesReverse.TryGetValue(bestOpenNode.Hash, out bestOpenNodeBis);
                }

                if (findBestOpenNodeBis)
                {
                    Common.Generic.TList<Common.Geom.TVector2D> result = new Common.Generic.TList<Common.Geom.TVector2D>();
                    Common.Geom.TVector2D posK = m_MatrixHexaToWorld.Multiply(new Common.Geom.TVector2D(bestOpenNode.HexaCoordSimple.HexaPosition.X, bestOpenNode.HexaCoordSimple.HexaPosition.Y));
                    // Starting previousPos a million units away makes sure the first point is
                    // never skipped as a repeat.
                    Common.Geom.TVector2D previousPos = posK.Add(new Common.Geom.TVector2D(-1000000, -1000000));

                    while (bestOpenNode != null)
                    {
                        Common.Geom.TVector2D pos = m_MatrixHexaToWorld.Multiply(new Common.Geom.TVector2D(bestOpenNode.HexaCoordSimple.HexaPosition.X, bestOpenNode.HexaCoordSimple.HexaPosition.Y));
                        if (!pos.IsEqual(previousPos)) // On doit retirer lorsqu'on a deux fois la même position
                        {
                            // String-pulling: if the point two back can reach the new one without
                            // collision, the middle point is dropped. The first point added, the
                            // meeting cell, stays at index 0.
                            if (result.Count >= 2)
                            {
                                if (IsPathOk(unit, result[result.Count - 2], pos, restrictedCollisionSpace)) // Si je boulette déjà, je retire le dernier endroit pour rejoindre directement le suivant
                                {
                                    result.RemoveAt(result.Count - 1);
                                }
                            }

                            result.Add(pos);
                            previousPos = pos;
                        }
                        // Walks back toward this side's root cell, whose Previous is null.
                        bestOpenNode = bestOpenNode.Previous;
                    }

                    Common.Generic.TList<Common.Geom.TVector2D> result2 = new Common.Generic.TList<Common.Geom.TVector2D>();
                    Common.Geom.TVector2D posK2 = m_MatrixHexaToWorld.Multiply(new Common.Geom.TVector2D(bestOpenNodeBis.HexaCoordSimple.HexaPosition.X, bestOpenNodeBis.HexaCoordSimple.HexaPosition.Y));
                    Common.Geom.TVector2D previousPos2 = posK2.Add(new Common.Geom.TVector2D(-1000000, -1000000));

                    while (bestOpenNodeBis != null)
                    {
                        Common.Geom.TVector2D pos = m_MatrixHexaToWorld.Multiply(new Common.Geom.TVector2D(bestOpenNodeBis.HexaCoordSimple.HexaPosition.X, bestOpenNodeBis.HexaCoordSimple.HexaPosition.Y));
                        if (!pos.IsEqual(previousPos2)) // On doit retirer lorsqu'on a deux fois la même position
                        {
                            if (result2.Count >= 2)
                            {
                                if (IsPathOk(unit, result2[result2.Count - 2], pos, restrictedCollisionSpace)) // Si je boulette déjà, je retire le dernier endroit pour rejoindre directement le suivant
                                {
                                    result2.RemoveAt(result2.Count - 1);
                                }
                            }
                            result2.Add(pos);
                            previousPos2 = pos;
                        }
                        bestOpenNodeBis = bestOpenNodeBis.Previous;
                    }

                    // After reversing, result runs from the current side's root to the meeting
                    // cell, and result2 runs from the meeting cell to the other root. On the
                    // forward side the join already reads start to goal; on the reverse side it
                    // reads goal to start and is reversed once more. The meeting cell ends up in
                    // both lists back to back, and RemoveDoblons drops the copy.
                    result.Reverse();
                    result.AddRange(result2);
                    if (isCr)
                    {
                        result.Reverse();
                    }
                    unit.World.WorldClientData.ReleaseRestrictedCollisionSpace(restrictedCollisionSpace);
                    return RemoveDoblons(result);
                }
                else
                {
                    // Counts expansions of both sides together: with nbIterLimit 100, the 101st
                    // attempt returns null after 50 expansions per side.
                    nbIter++;
                    if (nbIter > nbIterLimit)
                    {
                        unit.World.WorldClientData.ReleaseRestrictedCollisionSpace(restrictedCollisionSpace);
                        return null;
                    }
                    // Moves the node from open to closed on the current side, so later neighbours
                    // with its key are skipped.
                    if (isCr)
                    {
                        m_DicoOpenNodesReverse.Remove(bestOpenNode.Hash);
                        m_DicoCloseNodesReverse[bestOpenNode.Hash] = bestOpenNode;
                    }
                    else
                    {
                        m_DicoOpenNodes.Remove(bestOpenNode.Hash);
                        m_DicoCloseNodes[bestOpenNode.Hash] = bestOpenNode;
                    }

                    // FillNextNodeList appends, so the list is cleared first.
                    nextNodeList.Clear();
                    bestOpenNode.HexaCoordSimple.FillNextNodeList(nextNodeList);
                    for (int i = 0; i < nextNodeList.Count; i++)
                    {
                        THexaCoordSimpleWithCost hexaNodeWithCost = nextNodeList[i];
                        int hash = hexaNodeWithCost.HexaCoordSimple.CalculateHash();

                        // Cells already closed on this side are skipped; cells closed on the other
                        // side are not checked here.
                        if (isCr && m_DicoCloseNodesReverse.ContainsKey(hash))
                            continue;
                        if (!isCr && m_DicoCloseNodes.ContainsKey(hash))
                            continue;

                        // A neighbour is considered only if the straight move from the current
                        // cell to it is free of collision.
                        if (IsPathOk(unit, bestOpenNode.HexaCoordSimple.HexaPosition, hexaNodeWithCost.HexaCoordSimple.HexaPosition, restrictedCollisionSpace))
                        {
                            // Every step costs 1, so tempG counts the steps from this side's root.
                            double tempG = bestOpenNode.G + hexaNodeWithCost.Cost;
                            bool dirty = false;

                            THexaNodeSimple hexaNode;
                            if (isCr)
                            {
                                // An unseen cell gets a fresh pooled node. A cell that is already
                                // open is updated only when this route is strictly shorter, so
                                // ties keep the earlier parent.
                                if (!m_DicoOpenNodesReverse.TryGetValue(hash, out hexaNode))
                                {
                                    hexaNode = THexaNodeSimple.GetOrCreateFreeHexaNodeSimple(hexaNodeWithCost.HexaCoordSimple);
                                    m_DicoOpenNodesReverse[hash] = hexaNode;
                                    dirty = true;
                                }
                                else if (tempG < hexaNode.G)
                                {
                                    dirty = true;
                                }
                            }
                            else
                            {
                                if (!m_DicoOpenNodes.TryGetValue(hash, out hexaNode))
                                {
                                    hexaNode = THexaNodeSimple.GetOrCreateFreeHexaNodeSimple(hexaNodeWithCost.HexaCoordSimple);
                                    m_DicoOpenNodes[hash] = hexaNode;
                                    dirty = true;
                                }
                                else if (tempG < hexaNode.G)
                                {
                                    dirty = true;
                                }
                            }
                            if (dirty)
                            {
                                hexaNode.Previous = bestOpenNode;
                                hexaNode.G = tempG;
                                if (isCr)
                                {
                                    // H points at the opposite end: toward the start for the
                                    // reverse side and toward the goal for the forward side.
                                    hexaNode.H = Heuristic(hexaNode, m_BeginNode);
                                }
                                else
                                {
                                    hexaNode.H = Heuristic(hexaNode, m_EndNode);
                                }
                            }
                        }
                    }
                    // Switching sides after each expansion grows the two frontiers at the same
                    // rate.
                    isCr = !isCr;
                }
            }

            unit.World.WorldClientData.ReleaseRestrictedCollisionSpace(restrictedCollisionSpace);

            return null;
        }

        /// <summary>
        /// Removes consecutive repeats only. A first pass looks for any, and when there are none
        /// the same list instance comes back without a copy. previousBis starts at list[0] shifted
        /// by (1,0), so the first element is always kept; (0,0), (0,0), (2,1) becomes (0,0), (2,1).
        /// </summary>
        private Common.Generic.TList<Common.Geom.TVector2D> RemoveDoblons(Common.Generic.TList<Common.Geom.TVector2D> list)
        {
            if (list.Count > 0)
            {
                bool hasDoublon = false;
                Common.Geom.TVector2D previousBis = list[0].Add(new Common.Geom.TVector2D(1, 0));
                for (int i = 0; i < list.Count; i++)
                {
                    Common.Geom.TVector2D elt = list[i];
                    if (elt.IsEqual(previousBis))
                    {
                        hasDoublon = true;
                        break;
                    }
                    previousBis = elt;
                }

                if (hasDoublon)
                {
                    Common.Generic.TList<Common.Geom.TVector2D> listNoDoublon = new Common.Generic.TList<Common.Geom.TVector2D>();
                    previousBis = list[0].Add(new Common.Geom.TVector2D(1, 0));
                    for (int i = 0; i < list.Count; i++)
                    {
                        Common.Geom.TVector2D elt = list[i];
                        if (!elt.IsEqual(previousBis)) // On doit retirer lorsqu'on a deux fois la même position
                        {
                            listNoDoublon.Add(elt);
                        }
                        previousBis = elt;
                    }

                    return listNoDoublon;
                }
                else
                {
                    return list;
                }
            }
            else
            {
                return list;
            }
        }

        /// <summary>
        /// The same cell counts as passable without asking the collision tester. Otherwise both
        /// cells go through the world matrix and the world-space overload decides.
        /// </summary>
        private bool IsPathOk(Common.Unit.TUnit unit, THexaPosition hexaPosition1, THexaPosition hexaPosition2, Common.World.TRestrictedCollisionSpace restrictedCollisionSpace)
        {
            if (hexaPosition1.X == hexaPosition2.X && hexaPosition1.Y == hexaPosition2.Y)
            {
                return true;
            }

            Common.Geom.TVector2D pos1 = m_MatrixHexaToWorld.Multiply(new Common.Geom.TVector2D(hexaPosition1.X, hexaPosition1.Y));
            Common.Geom.TVector2D pos2 = m_MatrixHexaToWorld.Multiply(new Common.Geom.TVector2D(hexaPosition2.X, hexaPosition2.Y));
            return IsPathOk(unit, pos1, pos2, restrictedCollisionSpace);
        }

        /// <summary>
        /// True when the collision tester reports no collision for the unit along the segment,
        /// within the prepared restricted space.
        /// </summary>
        private bool IsPathOk(Common.Unit.TUnit unit, Common.Geom.TVector2D position1, Common.Geom.TVector2D position2, Common.World.TRestrictedCollisionSpace restrictedCollisionSpace)
        {
            return !m_CollisionTester.IsCollision(unit, position1, position2, true, restrictedCollisionSpace);
        }

        /// <summary>
        /// Returns the open node with the lowest F, and ties keep the earliest in list order. An
        /// empty list gives null, which the search loop never passes in because it runs only while
        /// both open sets are non-empty.
        /// </summary>
        private THexaNodeSimple FindBestNode(Common.Generic.TList<THexaNodeSimple> nodeList)
        {
            THexaNodeSimple bestNode = null;

            for (int i = 0; i < nodeList.Count; i++)
            {
                THexaNodeSimple node = nodeList[i];
                if (bestNode == null)
                {
                    bestNode = node;
                }
                else
                {
                    if (bestNode.F > node.F)
                    {
                        bestNode = node;
                    }
                }
            }
            return bestNode;
        }

        /// <summary>
        /// Straight-line distance between two cells in the orthogonal plane, measured in grid units
        /// before any world scaling.
        /// </summary>
        private double Heuristic(THexaNodeSimple node1, THexaNodeSimple node2)
        {
            Common.Geom.TVector2D pos1 = m_MatrixHexaToOrthogonal.Multiply(new Common.Geom.TVector2D(node1.HexaCoordSimple.HexaPosition.X, node1.HexaCoordSimple.HexaPosition.Y));
            Common.Geom.TVector2D pos2 = m_MatrixHexaToOrthogonal.Multiply(new Common.Geom.TVector2D(node2.HexaCoordSimple.HexaPosition.X, node2.HexaCoordSimple.HexaPosition.Y));
            return Common.Helper.THelperGeom.Distance2D(pos1, pos2);
        }

        #endregion // Methods
    }

}
