/*
 * Keeps a planar mesh made of paired half-edges (symedges, with Nxt going around a face and Rot
 * going around a vertex), finds points in it, edits it with Euler operators and searches it for
 * paths that leave clearance. Every vertex, edge and face is registered in a linked list plus a
 * dictionary from the element to its list node, so creating appends and deleting unlinks without a
 * scan. Point location walks from a start face, taken from a 50 by 50 grid cache when none is
 * given, falls back to scanning every face, then snaps the hit to a vertex or side within epsilon.
 * FindPath runs A* over edges and uses IsAllowedNeighbour and IsConstraintInArc to test whether a
 * disc of the given radius fits between constrained edges. Several searches share one marking
 * counter, so one marking pass must end before the next begins.
 */
namespace Common.Delaunay {

    using System;
    using System.Collections.Generic;

    using System.Linq;
    using Common.Generic;
    using Common.Geom;
    using Common.Helper;
    using Common.RealTime;

    public partial class TDelaunayMesh : TSuper {

        /// <summary>
        /// The locate cache splits the domain into NB_CASE_X by NB_CASE_Y, that is 2500, cells, and
        /// each cell remembers one face.
        /// </summary>
        private const int NB_CASE_X = 50;
        private const int NB_CASE_Y  = 50;

        /// <summary>
        /// CreateFace takes faces from this pool with Alloc and DeleteFace gives them back with
        /// Free.
        /// </summary>
        private TPool<TDelaunayFace> m_PoolFace;

        /// <summary>
        /// Vertices in creation order, paired with a map from each vertex to its list node so
        /// DeleteVertex can unlink it without a scan; the list and the map must always change
        /// together.
        /// </summary>
        private TLinkedList<TDelaunayVertex> m_AllVertexList;
        private TDictionary<TDelaunayVertex,LinkedListNode<TDelaunayVertex>> m_DicoVertexToNode;
        public int NbVertex
        {
            get{ return m_AllVertexList.Count;}
        }

        /// <summary>
        /// Edge list and node map, kept in step by CreateEdge and DeleteEdge in the same way as the
        /// vertex pair.
        /// </summary>
        private TLinkedList<TDelaunayEdge> m_AllEdgeList;
        private TDictionary<TDelaunayEdge,LinkedListNode<TDelaunayEdge>> m_DicoEdgeToNode;
        public int NbEdge
        {
            get { return m_AllEdgeList.Count; }
        }

        /// <summary>
        /// Face list and node map, kept in step by CreateFace and DeleteFace; LinearSearch and
        /// FindIniFace step through this list in order.
        /// </summary>
        private TLinkedList<TDelaunayFace> m_AllFaceList;
        private TDictionary<TDelaunayFace,LinkedListNode<TDelaunayFace>> m_DicoFaceToNode;
        public int NbFace
        {
            get { return m_AllFaceList.Count; }
        }

        /// <summary>
        /// Marking state: BeginMarking bumps m_MarkingIndex, so any element whose MarkingIndex
        /// differs from it counts as unmarked and nothing has to be cleared between passes.
        /// </summary>
        private bool m_IsMarking;
        private int m_MarkingIndex;

        /// <summary>
        /// Distance tolerance for snapping to a vertex or side in TestBoundary, for projections
        /// onto edges in FindPath, and for ignoring tiny clipped constraint pieces.
        /// </summary>
        private double m_Epsilon;

        /// <summary>
        /// An entry symedge for the mesh: the one anchored at the first vertex in the list, or null
        /// while the mesh has no vertex.
        /// </summary>
        public TDelaunaySymEdge FirstSymEdge
        {
            get
            {
                if (m_AllVertexList.Count == 0)
                    return null;
                return m_AllVertexList.First.Value.SymEdge;
            }
        }

        /// <summary>
        /// Set by SetInitialized; once it is true, CheckAllFaceAreTriangleCCW checks faces,
        /// skipping the ids in m_FaceNotCCWList that were already not counterclockwise triangles at
        /// that moment.
        /// </summary>
        private bool m_IsAssertInvariant;
        private TList<int> m_FaceNotCCWList;

        /// <summary>
        /// Domain bounds; only the widths xMax - xMin and yMax - yMin enter the grid cell formula
        /// in RetrieveIniFace.
        /// </summary>
        private double m_XMin;
        private double m_YMin;
        private double m_XMax;
        private double m_YMax;

        /// <summary>
        /// One killable reference per grid cell, indexed y * NB_CASE_X + x; RetrieveIniFace refills
        /// an empty reference when it is asked for that cell.
        /// </summary>
        private TKillableRef<TDelaunayFaceKillable> [] m_ArrayFaceForLocatePoint;


        public TLinkedList<TDelaunayVertex> AllVertexList
        {
            get { return m_AllVertexList; }
        }

        /// <summary>
        /// A lookup in the vertex-to-node map rather than a scan of the list.
        /// </summary>
        public bool ContainsVertex(TDelaunayVertex v)
        {
            return m_DicoVertexToNode.ContainsKey(v);
        }

        public TLinkedList<TDelaunayEdge> AllEdgeList
        {
            get { return m_AllEdgeList; }
        }

        public TLinkedList<TDelaunayFace> AllFaceList
        {
            get { return m_AllFaceList; }
        }

        /// <summary>
        /// The mesh starts with no element, and all 2500 grid references start empty.
        /// </summary>
        public TDelaunayMesh(double xMin, double yMin, double xMax, double yMax, double epsilon)
        {
            m_XMin = xMin;
            m_XMax = xMax;
            m_YMin = yMin;
            m_YMax = yMax;

            m_PoolFace = new TPool<TDelaunayFace>(100);

            m_Epsilon = epsilon;

            this.m_IsAssertInvariant = false;
            this.m_FaceNotCCWList = new TList<int>();

            m_AllEdgeList = new TLinkedList<TDelaunayEdge>();
            m_DicoEdgeToNode = new TDictionary<TDelaunayEdge, LinkedListNode<TDelaunayEdge>>();
            m_AllFaceList = new TLinkedList<TDelaunayFace>();
            m_DicoFaceToNode = new TDictionary<TDelaunayFace, LinkedListNode<TDelaunayFace>>();
            m_AllVertexList = new TLinkedList<TDelaunayVertex>();
            m_DicoVertexToNode = new TDictionary<TDelaunayVertex, LinkedListNode<TDelaunayVertex>>();

            m_ArrayFaceForLocatePoint = new TKillableRef<TDelaunayFaceKillable>[NB_CASE_X* NB_CASE_Y];
            for (int i = 0; i < NB_CASE_X* NB_CASE_Y; ++i)
                m_ArrayFaceForLocatePoint[i] = new TKillableRef<TDelaunayFaceKillable>();
        }

        /// <summary>
        /// Returns the face cached for the grid cell of position, as a starting point for a walk
        /// and not always the face that contains position. The mesh must have at least one vertex,
        /// because a cache miss walks from FirstSymEdge.Face.
        /// </summary>
        public TDelaunayFace RetrieveIniFace(TVector2D position)
        {
            // The cell is floor(50 * X / width) clamped to 0..49: X = 37 with a width of 100 gives
            // floor(18.5) = 18, and X = -5 gives -3, which is clamped to 0. Y is handled the same
            // way.
            int xCase = System.Convert.ToInt32(System.Math.Floor((double)NB_CASE_X * position.X / (m_XMax - m_XMin)));
            int xCase2 = System.Math.Min(NB_CASE_X - 1, System.Math.Max(0, xCase));

            int yCase = System.Convert.ToInt32(System.Math.Floor((double)NB_CASE_Y * position.Y / (m_YMax - m_YMin)));
            int yCase2 = System.Math.Min(NB_CASE_Y - 1, System.Math.Max(0, yCase));

            TKillableRef<TDelaunayFaceKillable> elt = m_ArrayFaceForLocatePoint[yCase2 * NB_CASE_X + xCase2];

            TDelaunayFaceKillable delFaceKillable = elt.Get();
            // An empty reference means the cell has no live face; the face where the walk ends is
            // cached even when LocatePoint does not report FaceFound.
            if (delFaceKillable == null)
            {
                TDelaunaySymEdge result;
                EDelaunayLocateResult eDelaunayLocResult = this.LocatePoint(FirstSymEdge.Face, position, out result);
                delFaceKillable = new TDelaunayFaceKillable(result.Face);
                elt.Set(delFaceKillable);
            }

            return delFaceKillable.DelaunayFace;
        }

        /// <summary>
        /// Turns on the check in CheckAllFaceAreTriangleCCW and records the id of each face,
        /// reached as some vertex's SymEdge.Face, that is not a triangle or whose corners do not
        /// give a positive CCW value. Those ids are exempt from the later checks, and each id is
        /// stored once.
        /// </summary>
        public void SetInitialized()
        {
            m_IsAssertInvariant = true;

            foreach (TDelaunayVertex vertex in m_AllVertexList)
            {
                if (!vertex.SymEdge.IsTriangle() || !(THelperGeom.CCW(vertex.SymEdge.Vertex.Point, vertex.SymEdge.Nxt.Vertex.Point, vertex.SymEdge.Nxt.Nxt.Vertex.Point) > 0.0))
                {
                    if (!m_FaceNotCCWList.Contains(vertex.SymEdge.Face.Id))
                        m_FaceNotCCWList.Add(vertex.SymEdge.Face.Id);
                }
            }
        }

        /// <summary>
        /// Builds the starting complex: one edge between two new vertices, with a single face on
        /// both sides, since CreateSymEdgePair makes each symedge the other's Nxt. Returns ream2,
        /// whose vertex is the second one created.
        /// </summary>
        public TDelaunaySymEdge Init()
        {
            TDelaunaySymEdge ream1, ream2;
            CreateSymEdgePair(out ream1, out ream2);

            CreateVertex(ream1);
            CreateVertex(ream2);
            CreateEdge(ream1);
            // Both halves share the one edge and the one face created through ream1.
            ream2.SetEdge(ream1.Edge);
            CreateFace(ream1);
            ream2.SetFace(ream1.Face);

            return ream2;
        }

        /// <summary>
        /// Sorts every edge of the mesh into one of two new lists by IsConstrained; the edge lists
        /// keep mesh order.
        /// </summary>
        public void GetAllEdge(out TList<TDelaunayEdge> edgeListWithConstraint, out TList<TDelaunayEdge> edgeListWithoutConstraint)
        {
            edgeListWithConstraint = new TList<TDelaunayEdge>();
            edgeListWithoutConstraint = new TList<TDelaunayEdge>();

            foreach (TDelaunayEdge edge in m_AllEdgeList)
            {
                TList<TDelaunayEdge> edgeList;
                if (edge.IsConstrained())
                    edgeList = edgeListWithConstraint;
                else
                    edgeList = edgeListWithoutConstraint;

                edgeList.Add(edge);
            }
        }

        /// <summary>
        /// Gives one A* node per edge for a single FindPath call; the map is local to that call, so
        /// G, H and Parent values don't carry over into the next search.
        /// </summary>
        private TDelaunayAStarNode GetOrCreateAStarNode( TDelaunayEdge edge, TDictionary<TDelaunayEdge, TDelaunayAStarNode> edgeToNodeDico)
        {
            TDelaunayAStarNode node;
            if (!edgeToNodeDico.TryGetValue(edge, out node) )
            {
                node = new TDelaunayAStarNode(edge);
                edgeToNodeDico[edge] = node;
            }
            return node;
        }

        /// <summary>
        /// Decides whether a disc of the given radius can go from currentEdge across their shared
        /// triangle to nextEdge. nextEdge must be unconstrained and at least 2 * radius long. An
        /// arc is then built on the corner the two edges share, and the step is accepted if the
        /// optional fast test reports the arc free or, failing that, IsConstraintInArc finds no
        /// constraint in it. Every other case returns false.
        /// </summary>
        public bool IsAllowedNeighbour(TDelaunayEdge currentEdge, TDelaunayEdge nextEdge, double radius, Func<TArc2DWithRadius, bool> fastIsNotConstraintInArcOrNull)
        {
            // edge subject to constraint -> wall
            if (!nextEdge.IsConstrained())
            {
                if (nextEdge.Length >= 2.0 * radius)
                {
                    // v1 is the vertex the two edges share, v2 is the far end of currentEdge and
                    // v3 is the far end of nextEdge; the last branch takes the remaining match
                    // without testing it, so the two edges must share a vertex.
                    TDelaunayVertex v1, v2, v3;
                    {
                        if (currentEdge.SymEdge.Vertex == nextEdge.SymEdge.Vertex)
                        {
                            v1 = currentEdge.SymEdge.Vertex;
                            v2 = currentEdge.SymEdge.Sym.Vertex;
                            v3 = nextEdge.SymEdge.Sym.Vertex;
                        }
                        else if (currentEdge.SymEdge.Vertex == nextEdge.SymEdge.Sym.Vertex)
                        {
                            v1 = currentEdge.SymEdge.Vertex;
                            v2 = currentEdge.SymEdge.Sym.Vertex;
                            v3 = nextEdge.SymEdge.Vertex;
                        }
                        else if (currentEdge.SymEdge.Sym.Vertex == nextEdge.SymEdge.Sym.Vertex)
                        {
                            v1 = currentEdge.SymEdge.Sym.Vertex;
                            v2 = currentEdge.SymEdge.Vertex;
                            v3 = nextEdge.SymEdge.Vertex;
                        }
                        else
                        {
                            v1 = currentEdge.SymEdge.Sym.Vertex;
                            v2 = currentEdge.SymEdge.Vertex;
                            v3 = nextEdge.SymEdge.Sym.Vertex;
                        }

                        // The arc radius is the disc diameter, 2 * radius, which matches the
                        // length test above.
                        TArc2DWithRadius arc2D = new TArc2DWithRadius(v1.Point, v2.Point, v3.Point, 2.0 * radius);

                        var f = fastIsNotConstraintInArcOrNull;
                        if (f != null)
                        {
                            // A true from the fast test accepts at once; false is not final and
                            // falls through to the full search.
                            if (f.Invoke(arc2D))
                                return true;
                        }

                        if (!IsConstraintInArc(currentEdge.SymEdge.Face, arc2D))
                            return true;

                    }
                }
               
            }
            return false;
        }

        /// <summary>
        /// True when neither of the two arcs through e's endpoints and p, one with each endpoint
        /// first, contains a constraint; both searches start at e.SymEdge's face, and the second
        /// runs only if the first passed.
        /// </summary>
        private bool CanReachEdgeFromPoint(TDelaunayEdge e, TVector2D p, double radius)
        {
            bool bOk = true;
            TDelaunayVertex v1 = e.SymEdge.Vertex;
            TDelaunayVertex v2 = e.SymEdge.Sym.Vertex;

            bOk = bOk && !IsConstraintInArc(e.SymEdge.Face, new TArc2DWithRadius(v1.Point, v2.Point, p, 2.0 * radius));
            bOk = bOk && !IsConstraintInArc(e.SymEdge.Face, new TArc2DWithRadius(v2.Point, v1.Point, p, 2.0 * radius));

            return bOk;
        }

        /// <summary>
        /// A* search in which each node is a mesh edge carrying the point where the path crosses
        /// it, computed with ProjectionOnShortenedSegment and radius. Returns a prepared
        /// TDelaunayPath: a direct one with no nodes when both points lie in one triangle,
        /// otherwise the chain of crossed edges. Returns null when the queue empties or no goal
        /// edge is reached within nbIterLimit + 1 expansions.
        /// </summary>
        public TDelaunayPath FindPath(TDelaunayFace iniface, TVector2D pBegin, TVector2D pEnd, double radius, Func<TArc2DWithRadius, bool> fastIsNotConstraintInArcOrNull, int nbIterLimit)
        {
            TDelaunaySymEdge ream;

            // pEnd is located first, from iniface, and its face becomes the start for locating
            // pBegin: ream and locResultBegin describe pEnd, while endSymEdge and locResultEnd
            // describe pBegin.
            EDelaunayLocateResult locResultBegin = this.LocatePoint(iniface, pEnd, out ream);
            iniface = ream.Face;

            TDelaunaySymEdge endSymEdge;

            EDelaunayLocateResult locResultEnd = this.LocatePoint(iniface, pBegin, out endSymEdge);

            // begin and end are in fact in the same triangle. No need to calculate a path, they are directly connected
            if (THelperGeom.IsPointInTriangle(endSymEdge.Vertex.Point, endSymEdge.Nxt.Vertex.Point, endSymEdge.Pri.Vertex.Point, pEnd, false))
            {
                // Zero is passed as the elapsed time, since no search ran.
                TDelaunayPath path = new TDelaunayPath(pBegin, pEnd, radius, 0);
                path.Prepare(m_Epsilon, this);
                return path;
            }


            int nbIter = 0;

            TList<TDelaunayEdge> endDelaunayEdgeList = new TList<TDelaunayEdge>();
            // Holds the face that contains pEnd when pEnd was found strictly inside a face,
            // otherwise null; a goal edge must be entered from a face other than this one.
            TDelaunayFace iniFaceBeginWithoutRad = null;
            // Goal edges are the sides of pEnd's triangle from which a disc can reach pEnd; when
            // pEnd lies on a vertex or a side, or outside any face, only the located symedge's
            // edge is a goal.
            if (locResultBegin == EDelaunayLocateResult.FaceFound)
            {
                iniFaceBeginWithoutRad = ream.Face;
                if (CanReachEdgeFromPoint(ream.Edge, pEnd, radius))
                    endDelaunayEdgeList.Add(ream.Edge);
                if (CanReachEdgeFromPoint(ream.Nxt.Edge, pEnd, radius))
                    endDelaunayEdgeList.Add(ream.Nxt.Edge);
                if (CanReachEdgeFromPoint(ream.Pri.Edge, pEnd, radius))
                    endDelaunayEdgeList.Add(ream.Pri.Edge);
            }
            else
            {
                // all edges are possible
                endDelaunayEdgeList.Add(ream.Edge);
            }


            TList<TDelaunayEdge> beginDelaunayEdgeList = new TList<TDelaunayEdge>();

            // Start edges are chosen the same way from pBegin's triangle, with the same
            // single-edge case when pBegin is not strictly inside a face.
            if (locResultEnd == EDelaunayLocateResult.FaceFound)
            {
                if (CanReachEdgeFromPoint(endSymEdge.Edge, pBegin, radius))
                    beginDelaunayEdgeList.Add(endSymEdge.Edge);
                if (CanReachEdgeFromPoint(endSymEdge.Nxt.Edge, pBegin, radius))
                    beginDelaunayEdgeList.Add(endSymEdge.Nxt.Edge);
                if (CanReachEdgeFromPoint(endSymEdge.Pri.Edge, pBegin, radius))
                    beginDelaunayEdgeList.Add(endSymEdge.Pri.Edge);
            }
            else
            {
                beginDelaunayEdgeList.Add(endSymEdge.Edge);
            }






            TDictionary<TDelaunayEdge, TDelaunayAStarNode> edgeToNodeDico = new TDictionary<TDelaunayEdge, TDelaunayAStarNode>();

            // H is scaled by q = 1.2, which pulls the search toward pEnd; with a weight above 1
            // the first path found need not be the shortest.
            double q = 1.2;
            // queue orders open nodes by G + H, queueSet answers whether a node is open, and
            // visitSet holds expanded nodes, which are never reopened.
            TSortedSet<TDelaunayAStarNode> queue = new TSortedSet<TDelaunayAStarNode>();
            TSet<TDelaunayAStarNode> queueSet = new TSet<TDelaunayAStarNode>();
            TSet<TDelaunayAStarNode> visitSet = new TSet<TDelaunayAStarNode>();

            foreach (TDelaunayEdge edge in beginDelaunayEdgeList)
            {
                // Start edges must be unconstrained and at least 2 * radius long, the same tests
                // IsAllowedNeighbour applies to later edges.
                if (edge.IsConstrained())
                    continue;

                if (edge.Length >= 2.0 * radius)
                {
                    TDelaunayAStarNode node = GetOrCreateAStarNode(edge, edgeToNodeDico);
                    node.Parent = null;
                    // A start node's ParentFace is pBegin's triangle, so its first expansion won't
                    // step back into that triangle; it is null when pBegin was not strictly inside
                    // a face.
                    if (locResultEnd == EDelaunayLocateResult.FaceFound)
                        node.ParentFace = endSymEdge.Face;
                    else
                        node.ParentFace = null;

                    TVector2D proj;
                    THelperGeom.ProjectionOnShortenedSegment(edge.P1, edge.P2, pBegin, radius, out proj, m_Epsilon);

                    node.Point = proj;

                    // Example: pBegin at (0,0) projecting to (3,4), with pEnd at (6,8), gives G =
                    // 5 and H = 5 * 1.2 = 6, so the node is queued with score 11.
                    node.G = THelperGeom.Distance2D(pBegin, proj);
                    node.H = THelperGeom.Distance2D(pEnd, proj) * q;

                    queue.Add(node, node.G + node.H);
                    queueSet.Add(node);
                }


            }

            // Start tick for the elapsed milliseconds stored in the returned path.
            long startTick = TPerf.TickGenerator.GetCurrentTick();

            // At most nbIterLimit + 1 expansions run, because nbIter starts at 0 and is tested
            // before the increment; nbIterLimit = 0 still allows one.
            while (nbIter <= nbIterLimit)
            {
                ++nbIter;

                // An empty open set means every reachable edge has been expanded without reaching
                // a goal.
                if (queue.IsEmpty())
                    return null;

                TDelaunayAStarNode bestNode = queue.RemoveLowest();
                queueSet.Remove(bestNode);
                visitSet.Add(bestNode);

                // Goal test: the edge is a side of pEnd's triangle and was reached through a face
                // other than that triangle. When both values are null, for a start node with
                // neither point strictly inside a face, the test fails.
                if (endDelaunayEdgeList.Contains(bestNode.Edge) && iniFaceBeginWithoutRad != bestNode.ParentFace)
                {
                    double diff_ms = TPerf.TickGenerator.GetMillisecondsFromTick( TPerf.TickGenerator.GetCurrentTick()- startTick);
                    
                    TDelaunayPath path = new TDelaunayPath(pBegin, pEnd, radius, diff_ms );
                    TStack<TDelaunayAStarNode> stackP = new TStack<TDelaunayAStarNode>();

                    // Parent links lead back to a start node, whose Parent is null; the stack
                    // reverses them so nodes are added from pBegin's side to pEnd's side.
                    while (bestNode != null)
                    {
                        stackP.Push(bestNode);
                        bestNode = bestNode.Parent;
                    }

                    while (stackP.Count > 0)
                    {
                        path.AddNode(stackP.Pop());
                    }

                    path.Prepare(m_Epsilon, this);
                    return path;
                }


                {
                    // -----------------------------------
                    // 5 - Find better node in front of board
                    // -----------------------------------

                    // we look for the 4 edges of the 2 triangles on both sides
                    TList<TDelaunayAStarNode> edgeList = new TList<TDelaunayAStarNode>();

                    {
                        // GetOrCreateAStarNode returns the existing node for an edge already seen,
                        // so these may be nodes that are already open or visited.
                        edgeList.Add( GetOrCreateAStarNode(bestNode.Edge.SymEdge.Nxt.Edge, edgeToNodeDico ) );
                        edgeList.Add( GetOrCreateAStarNode(bestNode.Edge.SymEdge.Pri.Edge, edgeToNodeDico ) );
                        edgeList.Add( GetOrCreateAStarNode(bestNode.Edge.SymEdge.Sym.Nxt.Edge, edgeToNodeDico ) );
                        edgeList.Add( GetOrCreateAStarNode(bestNode.Edge.SymEdge.Sym.Pri.Edge, edgeToNodeDico ) );
                    }

                    foreach (TDelaunayAStarNode nextNode in edgeList)
                    {
                        if (visitSet.Contains(nextNode))
                            continue;

                        // face is the triangle shared by the current edge and the candidate edge,
                        // which the path would cross.
                        TDelaunayFace face = bestNode.Edge.CommonFace(nextNode.Edge);

                        // Skips candidates in the triangle the path just crossed to reach
                        // bestNode, since stepping there would turn back.
                        if (bestNode.ParentFace == face)
                            continue;

                    

                        if (!IsAllowedNeighbour(bestNode.Edge, nextNode.Edge, radius, fastIsNotConstraintInArcOrNull))
                            continue;

                        TVector2D proj;
                        // The crossing point on the next edge is the projection of the current
                        // crossing point, and the cost of the step is the straight distance
                        // between the two.
                        THelperGeom.ProjectionOnShortenedSegment(nextNode.Edge.P1, nextNode.Edge.P2, bestNode.Point, radius, out proj, m_Epsilon);
                        double distance = THelperGeom.Distance2D(bestNode.Point, proj);

                        // A node outside the open and visited sets is not in the queue, so its
                        // fields are overwritten with this route and it is queued.
                        if (!queueSet.Contains(nextNode))
                        {
                            nextNode.Parent = bestNode;
                            nextNode.ParentFace = face;
                            nextNode.Point = proj;

                            nextNode.G = bestNode.G + distance;
                            // add to queue
                            // G=real distance(between point projete a segment precedent et projete a ce segment)
                            // H=distance(between end and point projete a segment)
                            nextNode.H = THelperGeom.Distance2D(nextNode.Point, pEnd) * q;

                            queue.Add(nextNode, nextNode.G + nextNode.H);
                            queueSet.Add(nextNode);
                        }
                        else
                        {
                            // The node is already open: the cheaper route is kept by updating the
                            // parent, crossing point and score in place, and H is recomputed
                            // because the crossing point moved.
                            if (bestNode.G + distance < nextNode.G)
                            {
                                // improve distance
                                nextNode.Parent = bestNode;
                                nextNode.ParentFace = face;
                                nextNode.Point = proj;

                                nextNode.G = bestNode.G + distance;
                                nextNode.H = THelperGeom.Distance2D(nextNode.Point, pEnd) * q;

                                queue.SetScore(nextNode, nextNode.G + nextNode.H);
                            }
                        }


                    }
                }

            }

            return null;
        }

        /// <summary>
        /// With FULL_ASSERT on and after SetInitialized, asserts that each vertex's SymEdge face
        /// not exempted is either not a triangle or has a CCW value above THelperGeom.Epsilon().
        /// Returns true in every case; a failure shows only through Contract.Assert.
        /// </summary>
        internal bool CheckAllFaceAreTriangleCCW()
        {
            if (!TDelaunaySymEdge.FULL_ASSERT)
                return true;
            if (m_IsAssertInvariant)
            {
                foreach (TDelaunayVertex vertex in m_AllVertexList)
                {
                    TDelaunaySymEdge symEdge = vertex.SymEdge;
                    if (!m_FaceNotCCWList.Contains(symEdge.Face.Id))
                    {
                        double distance = THelperGeom.CCW(symEdge.Vertex.Point, symEdge.Nxt.Vertex.Point, symEdge.Nxt.Nxt.Vertex.Point);
                        Contract.Assert(THelperGeom.Epsilon() < distance || !symEdge.IsTriangle());
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Floods outward from the face containing the arc center, crossing only unconstrained
        /// edges that come within the arc radius of the center. Returns true as soon as a
        /// constrained edge has a clipped piece longer than m_Epsilon that lies within that radius,
        /// and also when the center is outside the mesh.
        /// </summary>
        internal bool IsConstraintInArc(TDelaunayFace iniface, TArc2DWithRadius arc2D)
        {
            TDelaunaySymEdge result;
            EDelaunayLocateResult eDelaunayLocResult = this.LocatePoint(iniface, arc2D.Arc.Center, out result);
            if (eDelaunayLocResult == EDelaunayLocateResult.NotFound)
            {
                return true;
            }

            // LocatePoint runs its own marking pass, so it has to come before this BeginMarking;
            // if it were called later it would reset this pass's marks.
            BeginMarking();

            TSet<TDelaunayEdge> edgeToCheck = new TSet<TDelaunayEdge>();
            TList<TDelaunayEdge> faceEdgeList = new TList<TDelaunayEdge>();
            result.Face.FillEdgeList(faceEdgeList);
            edgeToCheck.UnionWith(faceEdgeList);

            Mark(result.Face);

            while (edgeToCheck.Count > 0 )
            {
                // Edges are marked when they are popped, not when queued, and the set keeps one
                // copy of each pending edge; the pop order does not change the answer, since only
                // the existence of a blocking constraint matters.
                TDelaunayEdge edge = edgeToCheck.PopRandom();
                Mark(edge);

                // Comparing squared distances avoids a square root; only edges closer to the
                // center than the radius are inspected or crossed.
                bool isInRadius = THelperGeom.DistancePointSegmentSquared(arc2D.Arc.Center, edge.P1,
                    edge.P2) < arc2D.Radius * arc2D.Radius;

                if (isInRadius)
                {
                    if (edge.IsConstrained())
                    {

                        TVector2D pdown;
                        TVector2D pup;
                        if (THelperGeom.ClipSegmentByArc(arc2D.Arc, edge.P1, edge.P2, out pdown, out pup))
                        {
                            // seulement si la partie de la contrainte contenu dans l'arc n'est pas negligeable
                            if (!THelperGeom.IsDistance2DLessThan(pdown, pup, m_Epsilon))
                            {
                                // Both conditions are needed: the clipped piece must be longer
                                // than m_Epsilon and must still lie within the radius of the
                                // center.
                                bool isInRadius2 = THelperGeom.DistancePointSegmentSquared(arc2D.Arc.Center, pdown,
                                pup) < arc2D.Radius * arc2D.Radius;

                                if (isInRadius2)
                                {
                                    EndMarking();
                                    return true;
                                }
                            }
                        }
                    }

                    else
                        if (IsMarked(edge.SymEdge.Face))
                    {
                        // The flood crosses into whichever side is not already marked, moving to
                        // the Sym face when SymEdge's face is marked, then queues the unmarked
                        // edges of that face by walking its Nxt cycle.
                        Mark(edge.SymEdge.Sym.Face);
                        TDelaunaySymEdge ream1 = edge.SymEdge.Sym.Face.SymEdge;
                        TDelaunaySymEdge ream2 = ream1;
                        do
                        {
                            if (!IsMarked(ream2.Edge))
                                edgeToCheck.Add(ream2.Edge);
                            ream2 = ream2.Nxt;
                        }
                        while (ream1 != ream2);
                    }
                    else
                    {
                        Mark(edge.SymEdge.Face);
                        TDelaunaySymEdge ream1 = edge.SymEdge.Face.SymEdge;
                        TDelaunaySymEdge ream2 = ream1;
                        do
                        {
                            if (!IsMarked(ream2.Edge))
                                edgeToCheck.Add(ream2.Edge);
                            ream2 = ream2.Nxt;
                        }
                        while (ream1 != ream2);
                    }
                }


            }



            EndMarking();

            return false;

        }

        /// <summary>
        /// Returns a triangular face to start a walk from: the grid cache's face when iniface is
        /// null, and when that face is not a triangle, the next face in list order that is. At
        /// least one triangular face must exist for this loop to end.
        /// </summary>
        private TDelaunayFace FindIniFace(TDelaunayFace iniface, TVector2D position)
        {
            if (iniface == null)
            {
                iniface = RetrieveIniFace(position);
            }

            if (!iniface.SymEdge.IsTriangle())
            {
                LinkedListNode<TDelaunayFace> face = m_DicoFaceToNode[iniface];
                face = face.Next_Cycling_IFN();

                int count = 0;
                while (!face.Value.SymEdge.IsTriangle())
                {
                    face = face.Next_Cycling_IFN();
                    ++count;
                }

                iniface = face.Value;
            }

            return iniface;
        }

        /// <summary>
        /// Walks from s toward position one triangle at a time, marking faces to catch cycles.
        /// Returns true with FaceFound when position is on no side's outer half-plane, and true
        /// with NotFound when the only outer sides lead to non-triangular faces. Returns false when
        /// it meets three outer sides, revisits a face or exceeds the step budget, and LocatePoint
        /// then falls back to LinearSearch.
        /// </summary>
        private bool TriangleSearch(ref TDelaunaySymEdge s, TVector2D position,
                            out EDelaunayLocateResult sres, out TDelaunayVertex v1, out TDelaunayVertex v2, out TDelaunayVertex v3)
        {
            BeginMarking();

            Mark(s.Face);
            TDelaunaySymEdge s1, s2;

            // Step budget: the walk stops once nIgnore, compared before its increment, exceeds the
            // face count.
            int nMax = this.NbFace;
            int nIgnore = 0;

            sres = EDelaunayLocateResult.NotFound;
            bool bOk = false;

            while (true)
            {
                s1 = s.Nxt;
                s2 = s1.Nxt;

                v1 = s.Vertex;
                v2 = s1.Vertex;
                v3 = s2.Vertex;

                TListStruct10<TDelaunaySymEdge> candidates = new TListStruct10<TDelaunaySymEdge>();
                int nbCCW = 0;
                // A positive CCW(position, end, start) means position lies on the outer side of
                // that side of a counterclockwise triangle; the neighbor across it is a candidate
                // only if that neighbor is a triangle.
                if (THelperGeom.CCW(position, v2.Point, v1.Point) > 0.0)
                {
                    ++nbCCW;
                    if (s.Sym.IsTriangle())
                        candidates.Add(s.Sym);
                }

                if (THelperGeom.CCW(position, v3.Point, v2.Point) > 0.0)
                {
                    ++nbCCW;
                    if (s1.Sym.IsTriangle())
                        candidates.Add(s1.Sym);
                }

                if (THelperGeom.CCW(position, v1.Point, v3.Point) > 0.0)
                {
                    ++nbCCW;
                    if (s2.Sym.IsTriangle())
                    {
                        candidates.Add(s2.Sym);
                    }
                }

                // No candidate: zero outer sides means position is inside or on the triangle;
                // otherwise the walk has reached the edge of the triangulated part.
                if (candidates.Count == 0)
                {
                    sres = (nbCCW == 0)? EDelaunayLocateResult.FaceFound : EDelaunayLocateResult.NotFound;
                    bOk = true;
                    break;
                }

                // With two candidates the first is taken unless its face is already marked; the
                // check below ends the walk if the chosen face was visited as well.
                if (candidates.Count == 1)
                {
                    s = candidates[0];
                }
                else if (candidates.Count == 2)
                {
                    s = IsMarked(candidates[0].Face) ? candidates[1] : candidates[0];
                }
                else
                {
                    // Three outer sides can happen only with a degenerate or clockwise triangle.
                    bOk = false;
                    break;
                }

                // Returning to a face already visited in this pass means the walk is circling.
                if (IsMarked(s.Face))
                {
                    bOk = false;
                    break;
                }

                if (nIgnore++ > nMax)
                {
                    bOk = false;
                    break;
                }

                Mark(s.Face);
            }

            EndMarking();

            return bOk;
        }

        /// <summary>
        /// Fallback that scans every face in list order starting at s.Face, first for a triangle
        /// that strictly contains position and then for a triangle with a vertex or side within
        /// m_Epsilon of it. On success s sits on the matching face, adjusted by TestBoundary in the
        /// second pass; on failure s is the symedge of the last face scanned and sres is NotFound.
        /// </summary>
        private bool LinearSearch(ref TDelaunaySymEdge s, TVector2D position, out EDelaunayLocateResult sres, out TDelaunayVertex v1,
                                 out TDelaunayVertex v2, out TDelaunayVertex v3)
        {
            LinkedListNode<TDelaunayFace> beginNode = m_DicoFaceToNode[s.Face];
            LinkedListNode<TDelaunayFace> node = beginNode;
            do
            {
                s = node.Value.SymEdge;
                TDelaunaySymEdge s1 = s.Nxt;
                TDelaunaySymEdge s2 = s1.Nxt;
                v1 = s.Vertex;
                v2 = s1.Vertex;
                v3 = s2.Vertex;
                // s2.Nxt == s requires the face cycle to close after three steps, as a triangle's
                // does, so larger faces are skipped.
                if ((s2.Nxt == s) && THelperGeom.IsPointInTriangle(v1.Point, v2.Point, v3.Point, position, false))
                {
                    sres = EDelaunayLocateResult.FaceFound;
                    return true;
                }

                node = node.Next_Cycling_IFN();
            } while (node != beginNode);

            // The second pass runs only when no triangle strictly contains position, which catches
            // points on shared sides or corners.
            node = beginNode;
            do
            {
                s = node.Value.SymEdge;
                TDelaunaySymEdge s1 = s.Nxt;
                TDelaunaySymEdge s2 = s1.Nxt;
                v1 = s.Vertex;
                v2 = s1.Vertex;
                v3 = s2.Vertex;
                if (s2.Nxt == s)
                {
                    sres = this.TestBoundary(v1, v2, v3, position, m_Epsilon, ref s);
                    if (sres != EDelaunayLocateResult.NotFound)
                        return true;
                }

                node = node.Next_Cycling_IFN();
            } while (node != beginNode);

            sres = EDelaunayLocateResult.NotFound;
            return false;
        }

        /// <summary>
        /// Returns how position relates to the mesh and sets result to a symedge on it: starting at
        /// the vertex for VertexFound, running along the side for EdgeFound, inside the triangle
        /// for FaceFound, and wherever the search stopped for NotFound. A walk that ends at the
        /// edge of the mesh returns NotFound without the full scan.
        /// </summary>
        public EDelaunayLocateResult LocatePoint(TDelaunayFace iniface, TVector2D position, out TDelaunaySymEdge result)
        {
            TPerf.Start("TDelaunayMesh: LocatePoint");

            iniface = FindIniFace(iniface, position);
            TDelaunaySymEdge s = iniface.SymEdge;

            EDelaunayLocateResult sres;
            TDelaunayVertex v1, v2, v3;
            bool bOk = TriangleSearch(ref s, position, out sres, out v1, out v2, out v3);

            if (!bOk)
            {
                LinearSearch(ref s, position, out sres, out v1, out v2, out v3);
            }

            // A face hit is refined to a vertex or side within m_Epsilon, and it stays FaceFound
            // when neither is close.
            if (sres == EDelaunayLocateResult.FaceFound)
            {
                sres = this.TestBoundary(v1, v2, v3, position, m_Epsilon, ref s);
                if (sres == EDelaunayLocateResult.NotFound)
                {
                    sres = EDelaunayLocateResult.FaceFound;
                }
            }

            result = s;

            TPerf.Stop("TDelaunayMesh: LocatePoint");
            return sres;
        }


        /// <summary>
        /// Vertices are tested before sides, so a point near a corner reports VertexFound even
        /// though it also lies on two sides. s is advanced so that the hit becomes s.Vertex, or so
        /// that s runs along the side hit: a point within eps of v3 gives s = s.Nxt.Nxt, whose
        /// vertex is v3, and a point on side v2 to v3 gives s = s.Nxt.
        /// </summary>
        private EDelaunayLocateResult TestBoundary(TDelaunayVertex v1, TDelaunayVertex v2, TDelaunayVertex v3, TVector2D p, double eps, ref TDelaunaySymEdge s)
        {
            if (THelperGeom.IsDistance2DLessThan(v1.Point, p, eps))
            {
                return EDelaunayLocateResult.VertexFound;
            }

            if (THelperGeom.IsDistance2DLessThan(v2.Point, p, eps))
            {
                s = s.Nxt;
                return EDelaunayLocateResult.VertexFound;
            }

            if (THelperGeom.IsDistance2DLessThan(v3.Point, p, eps))
            {
                s = s.Nxt.Nxt;
                return EDelaunayLocateResult.VertexFound;
            }

            if (THelperGeom.IsPointOnSegment(v1.Point, v2.Point, p, eps))
            {
                return EDelaunayLocateResult.EdgeFound;
            }
            if (THelperGeom.IsPointOnSegment(v2.Point, v3.Point, p, eps))
            {
                s = s.Nxt;
                return EDelaunayLocateResult.EdgeFound;
            }
            if (THelperGeom.IsPointOnSegment(v3.Point, v1.Point, p, eps))
            {
                s = s.Nxt.Nxt;
                return EDelaunayLocateResult.EdgeFound;
            }

            return EDelaunayLocateResult.NotFound;


        }

        /// <summary>
        /// Asserts that each vertex, edge and face anchor symedge points back to its element,
        /// checking both halves for edges, then walks the Nxt and Rot orbits from both halves of
        /// every edge.
        /// </summary>
        public void FullCheck()
        {
            CheckInvariant2();

           

            foreach (TDelaunayVertex vertex in m_AllVertexList)
            {
                Contract.Assert(vertex.SymEdge.Vertex == vertex);
            }

            foreach (TDelaunayEdge edge in m_AllEdgeList)
            {
                Contract.Assert(edge.SymEdge.Edge == edge);
                Contract.Assert(edge.SymEdge.Sym.Edge == edge);
            }

            foreach (TDelaunayFace face in m_AllFaceList)
            {
                Contract.Assert(face.SymEdge.Face == face);
            }


            foreach (TDelaunayEdge edge in m_AllEdgeList)
            {
                this.Check(edge.SymEdge, false);
                this.Check(edge.SymEdge.Sym, false);
            }
        }


        /// <summary>
        /// Returns true in every case and checks nothing.
        /// </summary>
        internal bool CheckInvariant2()
        {
            if (!TDelaunaySymEdge.FULL_ASSERT)
                return true;

            return true;
        }

        /// <summary>
        /// With FULL_ASSERT set, walks the orbits of both halves of every edge under a TPerf timer;
        /// onlyTriangle is replaced by false, and Check does not read it. Returns true in every
        /// case.
        /// </summary>
        internal bool CheckInvariant(bool onlyTriangle)
        {
            if (!TDelaunaySymEdge.FULL_ASSERT)
                return true;

            TPerf.Start("TDelaunayMesh: CheckInvariant");

            onlyTriangle = false;

            foreach (TDelaunayEdge edge in m_AllEdgeList)
            {
                Check(edge.SymEdge, onlyTriangle);
                Check(edge.SymEdge.Sym, onlyTriangle);
            }

            TPerf.Stop("TDelaunayMesh: CheckInvariant");

            return true;
        }

        /// <summary>
        /// Walks x's Nxt orbit and then its Rot orbit back to x, counting steps into values that
        /// are never returned; the call ends only if both orbits close on x.
        /// </summary>
        private void Check(TDelaunaySymEdge x, bool onlyTriangle)
        {
            TDelaunaySymEdge ream1;
            int count;

            count = 0;
            ream1 = x;
            x = ream1.Nxt;
            while (x != ream1)
            {
                x = x.Nxt;
                ++count;
            }

            count = 0;
            ream1 = x;
            x = ream1.Rot;
            while (x != ream1)
            {
                ++count;
                x = x.Rot;
            }

            return;
        }

        /// <summary>
        /// Starts a pass by moving to a new index, which unmarks every element at once; passes
        /// don't nest, so a pass begun inside another voids the outer pass's marks.
        /// </summary>
        internal void BeginMarking()
        {
            m_IsMarking = true;
            ++m_MarkingIndex;
        }

        /// <summary>
        /// An element counts as marked only if it was stamped during the current pass.
        /// </summary>
        internal void Mark(TDelaunayElement e)
        {
            e.MarkingIndex = m_MarkingIndex;
        }

        internal bool IsMarked(TDelaunayElement e)
        {
            return e.MarkingIndex == m_MarkingIndex;
        }

        /// <summary>
        /// Clears the flag but keeps the index, so marks stay readable until the next BeginMarking.
        /// </summary>
        internal void EndMarking()
        {
            m_IsMarking = false;
        }

        #region euler operator

        //
        //  These are the Euler operators implemented for
        //  the simplicial complexes (mev, mef, kev, kef).
        //
        internal TDelaunaySymEdge mev(TDelaunaySymEdge s)
        {
            // Adds a dangling edge from s.Vertex to a new vertex inside s.Face: after the splice
            // the face cycle runs s.Pri, symEdge1, symEdge2, s, and s.Rot becomes symEdge1.
            // Returns symEdge2, which starts at the new vertex.
            TDelaunaySymEdge symEdge1, symEdge2;
            CreateSymEdgePair(out symEdge1, out symEdge2);
            symEdge1.SetVertex(s.Vertex);
            CreateVertex(symEdge2);
            symEdge1.SetVertex(s.Vertex);
            CreateEdge(symEdge2);
            symEdge1.SetEdge(symEdge2.Edge);
            symEdge1.SetFace(s.Face);
            symEdge2.SetFace(s.Face);

            Splice(s.Pri, symEdge2);

            return symEdge2;
        }

        /// <summary>
        /// Creates an edge s3/s4 with s3 at a new vertex and s4 at s2.Vertex, splices it in at
        /// s1.Sym and s2.Sym, then walks Rot from s1 to s3 and moves each symedge it passes onto
        /// the new vertex. s3 must lie on s1's Rot orbit after the splices for that loop to end.
        /// Returns s3.
        /// </summary>
        internal TDelaunaySymEdge mev(TDelaunaySymEdge s1, TDelaunaySymEdge s2)
        {
            TDelaunaySymEdge s3, s4;
            CreateSymEdgePair(out s3, out s4);
            CreateVertex(s3);
            s4.SetVertex(s2.Vertex);
            CreateEdge(s3);
            s4.SetEdge(s3.Edge);
            s3.SetFace(s1.Sym.Face);
            s4.SetFace(s2.Sym.Face);

            s2.Vertex.SetSymEdge(s2);
            Splice(s1.Sym, s4);
            Splice(s2.Sym, s3);
            Splice(s3, s4);

            while (s1 != s3)
            {
                s1.SetVertex(s3.Vertex);
                s1 = s1.Rot;
            }

            return s3;
        }

        /// <summary>
        /// Adds an edge between s1.Vertex and s2.Vertex across their shared face and splits the
        /// face. From the cycle s1.Pri, s1, ..., s2.Pri, s2, ... the splices produce s3, s1, ...,
        /// s2.Pri, which keeps the old face, and s4, s2, ..., s1.Pri, which takes the face created
        /// on s4; the loop stamps that face from s2 up to s4. s1 and s2 must be distinct symedges
        /// of one face.
        /// </summary>
        internal TDelaunaySymEdge SplitFaceByCreatingNewEdgeBetweenVertices(TDelaunaySymEdge s1, TDelaunaySymEdge s2)
        {
            TDelaunaySymEdge s3, s4;
            CreateSymEdgePair(out s3, out s4);
            s3.SetVertex(s2.Vertex);
            s4.SetVertex(s1.Vertex);
            CreateEdge(s3);
            s4.SetEdge(s3.Edge);
            CreateFace(s4);
            s3.SetFace(s1.Face);
            // The old face is re-anchored on s3, because its previous anchor may be in the part
            // that moves to the new face.
            s1.Face.SetSymEdge(s3);

            Splice(s1.Pri, s3);
            Splice(s2.Pri, s4);

            int count = 0;
            while (s2 != s4)
            {
                ++count;
                s2.SetFace(s4.Face);
                s2 = s2.Nxt;
            }

            return s4;
        }

        /// <summary>
        /// Removes x's edge when its two sides are different faces, merging x's face into
        /// symEdge2's face. Face anchors move to the symedge before each half and vertex anchors to
        /// the one after the other half; the splices cut both halves out, and the loop relabels the
        /// part that came from x's face. No vertex is removed. When both sides are one face nothing
        /// changes and both results are x.
        /// </summary>
        internal TDelaunaySymEdge JoinFaceByDeletingGivenEdge(TDelaunaySymEdge x, out TDelaunaySymEdge s)
        {
            TDelaunaySymEdge symEdge2 = x.Sym;
            // angle between x and symEdge2, to the left of x
            TDelaunaySymEdge xPri = x.Pri;
            // angle between x and symEdge2 to the left of symEdge2
            TDelaunaySymEdge symEdge2Pri = symEdge2.Pri;
            if (x.Face != symEdge2.Face)
            {
                x.Face.SetSymEdge(xPri);
                symEdge2.Face.SetSymEdge(symEdge2Pri);
                x.Vertex.SetSymEdge(symEdge2.Nxt);
                symEdge2.Vertex.SetSymEdge(x.Nxt);
                DeleteEdge(x.Edge);
                DeleteFace(x.Face);
                Splice(symEdge2Pri, x);
                Splice(xPri, symEdge2);

                TDelaunaySymEdge temp_to_return = x;

                // building external face merge
                TDelaunaySymEdge s1 = xPri.Nxt;
                // s1, the symedge after xPri, already belongs to the surviving face; the walk
                // starts at x's former successor and stops at s1.
                TDelaunaySymEdge s2 = symEdge2 = symEdge2Pri.Nxt;
                int count = 0;
                while (s2 != s1)
                {
                    ++count;
                    s2.SetFace(s1.Face);
                    s2 = s2.Nxt;
                }

                s = symEdge2;

                DeleteSymEdgePair(temp_to_return, temp_to_return.Sym);

                return s1;
            }
            else
            {
                s = x;
                return x;
            }
        }

        /// <summary>
        /// Turns the edge of s, which must lie between two triangles, so that it joins the two
        /// vertices opposite it. With s running a to b in triangle a, b, c and its twin in triangle
        /// b, a, d, the first splices leave the quadrilateral c, a, d, b. s is then re-rooted at d
        /// and its twin at c, faces and anchors are reset, and the last splices put both halves
        /// back. Returns the twin, which now starts at c.
        /// </summary>
        internal TDelaunaySymEdge Flip(TDelaunaySymEdge s)
        {
            TDelaunaySymEdge symEdge2 = s.Sym;
            TDelaunaySymEdge s3 = s.Pri;
            TDelaunaySymEdge s4 = symEdge2.Pri;
            Splice(s4, s);
            Splice(s3, symEdge2);
            s3 = s3.Nxt;
            s4 = s4.Nxt;
            s.SetVertex(s3.Nxt.Vertex);
            symEdge2.SetVertex(s4.Nxt.Vertex);
            s4.SetFace(symEdge2.Face);
            s3.SetFace(s.Face);
            s3.Vertex.SetSymEdge(s3);
            s4.Vertex.SetSymEdge(s4);
            s4.Face.SetSymEdge(s4);
            s3.Face.SetSymEdge(s3);
            Splice(s3, symEdge2);
            Splice(s4, s);
            return symEdge2;
        }

        #endregion euler operator

        #region memory allocation

        /// <summary>
        /// Makes a vertex marked as fake that is not added to the vertex list or map, so NbVertex
        /// and the list don't include it.
        /// </summary>
        internal TDelaunayVertex CreateFakeVertex()
        {
            TDelaunayVertex vertex = TDelaunayVertex.GetOrCreate();
            vertex.SetFake();
            return vertex;
        }

        /// <summary>
        /// Links a new vertex and s to each other and registers the vertex; CreateEdge follows the
        /// same pattern with the edge list and map.
        /// </summary>
        private void CreateVertex(TDelaunaySymEdge s)
        {
            TDelaunayVertex vertex = TDelaunayVertex.GetOrCreate();
            vertex.SetSymEdge(s);
            s.SetVertex(vertex);
            LinkedListNode<TDelaunayVertex> node = m_AllVertexList.AddLast(vertex);
            m_DicoVertexToNode[vertex] = node;
        }

        private void CreateEdge(TDelaunaySymEdge s)
        {
            TDelaunayEdge edge = TDelaunayEdge.GetOrCreate();
            edge.SetSymEdge(s);
            s.SetEdge(edge);
            LinkedListNode<TDelaunayEdge> node = m_AllEdgeList.AddLast(edge);
            m_DicoEdgeToNode[edge] = node;
        }

        /// <summary>
        /// Faces come from m_PoolFace rather than a GetOrCreate call, and DeleteFace is the
        /// matching release.
        /// </summary>
        private void CreateFace(TDelaunaySymEdge s)
        {
            TDelaunayFace face = m_PoolFace.Alloc();
            face.SetSymEdge(s);
            s.SetFace(face);
            LinkedListNode<TDelaunayFace> node = m_AllFaceList.AddLast(face);
            m_DicoFaceToNode[face] = node;
        }

        /// <summary>
        /// Two symedges, each the other's Nxt and each its own Rot: a closed two-sided loop with
        /// each end alone at its vertex, ready to be spliced in.
        /// </summary>
        private void CreateSymEdgePair(out TDelaunaySymEdge ne1, out TDelaunaySymEdge ne2)
        {
            ne1 = new TDelaunaySymEdge();
            ne2 = new TDelaunaySymEdge();
            ne1.SetNext(ne2);
            ne1.SetRotate(ne1);
            ne2.SetNext(ne1);
            ne2.SetRotate(ne2);
        }

        /// <summary>
        /// Clears every link of both symedges before Kill; they must already be cut out of all
        /// cycles, as JoinFaceByDeletingGivenEdge does before calling this.
        /// </summary>
        public void DeleteSymEdgePair(TDelaunaySymEdge symEdge, TDelaunaySymEdge symEdge2)
        {
            symEdge.SetNext(null);
            symEdge.SetRotate(null);
            symEdge2.SetNext(null);
            symEdge2.SetRotate(null);
            symEdge.Kill();
            symEdge2.Kill();
        }

        /// <summary>
        /// Only unregisters the vertex from its list and map; symedges that point at it are left
        /// unchanged, and DeleteEdge does the same for edges.
        /// </summary>
        internal void DeleteVertex(TDelaunayVertex v)
        {
            LinkedListNode<TDelaunayVertex> node = m_DicoVertexToNode[v];
            m_DicoVertexToNode.Remove(v);
            m_AllVertexList.Remove(node);
        }

        internal void DeleteEdge(TDelaunayEdge e)
        {
            LinkedListNode<TDelaunayEdge> node = m_DicoEdgeToNode[e];
            m_DicoEdgeToNode.Remove(e);
            m_AllEdgeList.Remove(node);
        }

        /// <summary>
        /// Besides unregistering the face, hands it back to the pool used by CreateFace.
        /// </summary>
        internal void DeleteFace(TDelaunayFace f)
        {
            LinkedListNode<TDelaunayFace> node = m_DicoFaceToNode[f];
            m_DicoFaceToNode.Remove(f);
            m_AllFaceList.Remove(node);

            m_PoolFace.Free(f);
        }

        /// <summary>
        /// Swaps the Nxt successors of x and y, then swaps the Rot links of those two successors.
        /// Swapping successors splits a cycle in two when x and y are in the same cycle and joins
        /// two cycles otherwise; calling Splice twice with the same arguments restores all four
        /// links.
        /// </summary>
        private void Splice(TDelaunaySymEdge x, TDelaunaySymEdge y)
        {
            TDelaunaySymEdge s1 = x.Nxt;
            TDelaunaySymEdge s2 = y.Nxt;
            TDelaunaySymEdge s3 = x.Nxt.Rot;
            TDelaunaySymEdge s4 = y.Nxt.Rot;

            x.SetNext(s2);
            y.SetNext(s1);

            s1.SetRotate(s4);
            s2.SetRotate(s3);
        }

        #endregion memory allocation
    }
}
