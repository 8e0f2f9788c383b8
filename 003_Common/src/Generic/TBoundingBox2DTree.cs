/*
 * Implements a dynamic bounding-box hierarchy over 2D boxes. Nodes are structs kept in a
 * TPoolOfStruct and linked by integer ids, with id 0 meaning no node. Leaves hold the user
 * element, and internal nodes hold the union of their two children's boxes. Add stores a fattened
 * box, InsertLeaf splices in a new parent beside the nearest leaf, and RemoveLeaf splices a parent
 * out; both refit ancestor boxes upwards. A dictionary maps elements to leaf ids for Move and
 * Remove, and queries walk the tree with an explicit stack.
 */
namespace Common.Generic
{
    #region Head

    using System;
    using System.Collections.Generic;
    using Common.Geom;
    using Common.Helper;

    #endregion

    /// <summary>
    /// A fixed list of ten values held in fields rather than an array. As a struct it is copied on
    /// assignment, so changes made through a copy leave the original unchanged.
    /// </summary>
    public struct T10Struct<T>
    {
        private int m_Count;
        private T m_0;
        private T m_1;
        private T m_2;
        private T m_3;
        private T m_4;
        private T m_5;
        private T m_6;
        private T m_7;
        private T m_8;
        private T m_9;

        public int Count
        {
            get
            {
                return m_Count;
            }
        }

        /// <summary>
        /// Indexes 0 to 9 map to the ten fields regardless of Count. Any other index reads as
        /// default(T), and writes to it are ignored.
        /// </summary>
        public T this[int index]
        {
            get
            {
                switch(index)
                {
                    case 0:
                        return m_0;
                    case 1:
                        return m_1;
                    case 2:
                        return m_2;
                    case 3:
                        return m_3;
                    case 4:
                        return m_4;
                    case 5:
                        return m_5;
                    case 6:
                        return m_6;
                    case 7:
                        return m_7;
                    case 8:
                        return m_8;
                    case 9:
                        return m_9;
                }
                return default(T);
            }

            set
            {
                switch(index)
                {
                    case 0:
                        m_0=value;
                        break;
                    case 1:
                        m_1=value;
                        break;
                    case 2:
                        m_2=value;
                        break;
                    case 3:
                        m_3=value;
                        break;
                    case 4:
                        m_4=value;
                        break;
                    case 5:
                        m_5=value;
                        break;
                    case 6:
                        m_6=value;
                        break;
                    case 7:
                        m_7=value;
                        break;
                    case 8:
                        m_8=value;
                        break;
                    case 9:
                        m_9=value;
                        break;
                }
            }
        }

        /// <summary>
        /// Writes at slot Count, then increments Count. Once ten values are stored, a further value
        /// is not kept but Count still grows, so Count can exceed the number of readable values.
        /// </summary>
        public void Add(T t)
        {
            switch(m_Count)
            {
                case 0:
                    m_0=t;
                    break;
                case 1:
                    m_1=t;
                    break;
                case 2:
                    m_2=t;
                    break;
                case 3:
                    m_3=t;
                    break;
                case 4:
                    m_4=t;
                    break;
                case 5:
                    m_5=t;
                    break;
                case 6:
                    m_6=t;
                    break;
                case 7:
                    m_7=t;
                    break;
                case 8:
                    m_8=t;
                    break;
                case 9:
                    m_9=t;
                    break;
            }
            m_Count++;
        }

        /// <summary>
        /// Identical to Add; the name pairs it with Pop for stack use.
        /// </summary>
        public void Push(T t)
        {
            switch(m_Count)
            {
                case 0:
                    m_0=t;
                    break;
                case 1:
                    m_1=t;
                    break;
                case 2:
                    m_2=t;
                    break;
                case 3:
                    m_3=t;
                    break;
                case 4:
                    m_4=t;
                    break;
                case 5:
                    m_5=t;
                    break;
                case 6:
                    m_6=t;
                    break;
                case 7:
                    m_7=t;
                    break;
                case 8:
                    m_8=t;
                    break;
                case 9:
                    m_9=t;
                    break;
            }
            m_Count++;
        }

        /// <summary>
        /// Decrements Count first, then returns the value at the new Count, which is the most
        /// recently pushed value. On an empty struct, Count becomes -1 and default(T) is returned.
        /// </summary>
        public T Pop()
        {
            m_Count--;
            switch(m_Count)
            {
                case 0:
                    return m_0;
                case 1:
                    return m_1;
                case 2:
                    return m_2;
                case 3:
                    return m_3;
                case 4:
                    return m_4;
                case 5:
                    return m_5;
                case 6:
                    return m_6;
                case 7:
                    return m_7;
                case 8:
                    return m_8;
                case 9:
                    return m_9;
            }
            return default(T);
        }
    }

    #region TBoundingBox2DTreeNode

    /// <summary>
    /// A tree node stored by value in the pool. Parent, Child1 and Child2 are pool ids, with 0
    /// meaning none. A leaf has UserData set; an internal node has null UserData and two children,
    /// and its box covers both children's boxes.
    /// </summary>
    internal struct TBoundingBox2DTreeNode<T>
        where T:class
    {
        internal T UserData;
        internal TBoundingBox2D FattenedBoundingBox2D;
        internal int Parent;
        internal int Child1;
        internal int Child2;

        /// <summary>
        /// Leafness is decided by UserData alone, so elements added to the tree must be non-null;
        /// otherwise their node would be treated as an internal node.
        /// </summary>
        internal bool IsLeaf
        {
            get
            {
                return !(UserData==null);
            }
        }

        /// <summary>
        /// Computed recursively: a leaf has height 1, and an internal node adds 1 to the height of
        /// its taller child.
        /// </summary>
        internal int Height(TPoolOfStruct<TBoundingBox2DTreeNode<T>> pool)
        {
            if(IsLeaf)
            {
                return 1;
            }
            return 1+Math.Max(pool.Elements[Child1].Height(pool),pool.Elements[Child2].Height(pool));
        }

        internal bool IsInvariantOk()
        {
            return true;
        }

        /// <summary>
        /// Returns thisId for a leaf. Otherwise it returns one of the two direct children, picked
        /// at random, which may itself be an internal node, so the result is a subtree root and not
        /// necessarily a leaf.
        /// </summary>
        internal int GetRandomLeaf(int thisId)
        {
            if(IsLeaf)
            {
                return thisId;
            }
            if(TSuper.RandomIntBetweenZeroAnd(2)==1)
            {
                return Child2;
            }
            return Child1;
        }
    }
    #endregion

    public class TBoundingBox2DTree<T>:TSuper,IGIS<T>
        where T:class
    {
        /// <summary>
        /// Pool id of the root; 0 when the tree is empty.
        /// </summary>
        private int m_RootNode;
        /// <summary>
        /// Passed to TBoundingBox2D.Fat when a leaf is added. Larger values let Move skip more
        /// updates but make query hits looser.
        /// </summary>
        private double m_FatFactor;
        /// <summary>
        /// Maps each element to its leaf id. It is also the source of Count and AllElementSnapshot.
        /// </summary>
        private TDictionary<T,int> m_DicoElementToNode;
        private TPoolOfStruct<TBoundingBox2DTreeNode<T>> m_Pool;

        public TBoundingBox2DTree(double fatFactor):
            base()
        {
            m_RootNode=0;
            m_FatFactor=fatFactor;
            m_DicoElementToNode=new TDictionary<T,int>();
            m_Pool=new TPoolOfStruct<TBoundingBox2DTreeNode<T>>(1000);
            // This first slot is allocated before any node, since the code treats id 0 as "no
            // node" for the root and for every link.
            m_Pool.Alloc();
        }

        public int Count
        {
            get
            {
                return m_DicoElementToNode.Count;
            }
        }

        public void Clear()
        {
            // Resets to the same state as a new tree, including the reserved first slot.
            m_RootNode=0;
            m_DicoElementToNode.Clear();
            m_Pool.Clear();
            m_Pool.Alloc();
        }

        /// <summary>
        /// Re-places one subtree picked by GetRandomLeaf from the root. Detaching it and inserting
        /// it again lets InsertLeaf choose a new position for it, and this is done after each Add
        /// and Remove. When the root is a leaf, it is removed and reinserted as root, which changes
        /// nothing.
        /// </summary>
        private void Rebalance_IFN()
        {
            if(m_RootNode>0)
            {
                int nodeId=m_Pool.Elements[m_RootNode].GetRandomLeaf(m_RootNode);
                RemoveLeaf(nodeId);
                InsertLeaf(nodeId);
            }
        }

        /// <summary>
        /// Detaches the subtree at nodeId without freeing nodeId itself; the caller either frees it
        /// or reinserts it. The node's parent is freed and its sibling takes the parent's place.
        /// </summary>
        private void RemoveLeaf(int nodeId)
        {
            // A lone root just empties the tree.
            if(nodeId==m_RootNode)
            {
                m_RootNode=0;
                return;
            }
            int parentId=m_Pool.Elements[nodeId].Parent;
            int sibling;
            if(m_Pool.Elements[parentId].Child1==nodeId)
            {
                sibling=m_Pool.Elements[parentId].Child2;
            }
            else
            {
                sibling=m_Pool.Elements[parentId].Child1;
            }

            int grandParentId=m_Pool.Elements[parentId].Parent;
            if(grandParentId>0)
            {
                if(m_Pool.Elements[grandParentId].Child1==parentId)
                {
                    m_Pool.Elements[grandParentId].Child1=sibling;
                }
                else
                {
                    m_Pool.Elements[grandParentId].Child2=sibling;
                }
                m_Pool.Free(parentId);

                m_Pool.Elements[sibling].Parent=grandParentId;
                while(grandParentId>0)
                {
                    TBoundingBox2D oldBoundingBox=m_Pool.Elements[grandParentId].FattenedBoundingBox2D;
                    TBoundingBox2D newBoundingBox=
                    TBoundingBox2D.Combine(
                        m_Pool.Elements[m_Pool.Elements[grandParentId].Child1].FattenedBoundingBox2D,
                        m_Pool.Elements[m_Pool.Elements[grandParentId].Child2].FattenedBoundingBox2D);
                    m_Pool.Elements[grandParentId].FattenedBoundingBox2D=newBoundingBox;
                    // If the refitted box lies inside the old one, the higher boxes, which contain
                    // the old one, still cover it, so the walk stops. Those ancestors may stay
                    // larger than needed.
                    if(oldBoundingBox.Contains(newBoundingBox))
                    {
                        return;
                    }
                    grandParentId=m_Pool.Elements[grandParentId].Parent;
                }
            }
            else
            {
                // Here the parent was the root, so the sibling becomes the new root.
                m_Pool.Free(m_RootNode);

                m_RootNode=sibling;

                m_Pool.Elements[sibling].Parent=0;
            }
        }

        /// <summary>
        /// Attaches the node, which may be a leaf or a whole subtree, next to an existing leaf
        /// under a new internal parent, then widens ancestor boxes as needed.
        /// </summary>
        private void InsertLeaf(int nodeId)
        {
            if(m_RootNode==0)
            {
                m_RootNode=nodeId;
                m_Pool.Elements[nodeId].Parent=0;
                return;
            }

            TVector2D center=m_Pool.Elements[nodeId].FattenedBoundingBox2D.Center;
            int bestSiblingId=m_RootNode;
            TBoundingBox2DTreeNode<T> bestSibling=m_Pool.Elements[bestSiblingId];
            // Descends to a leaf. At each level it follows the child whose box center is closer to
            // the new node's center according to THelperGeom.DistanceNormeInfinite; ties go to
            // Child2.
            while(!bestSibling.IsLeaf)
            {
                double distChild1=THelperGeom.DistanceNormeInfinite(center,m_Pool.Elements[bestSibling.Child1].FattenedBoundingBox2D.Center);
                double distChild2=THelperGeom.DistanceNormeInfinite(center,m_Pool.Elements[bestSibling.Child2].FattenedBoundingBox2D.Center);
                if(distChild1<distChild2)
                {
                    bestSiblingId=bestSibling.Child1;
                }
                else
                {
                    bestSiblingId=bestSibling.Child2;
                }
                bestSibling=m_Pool.Elements[bestSiblingId];
            }
            int newParentId=m_Pool.Alloc();
            TBoundingBox2DTreeNode<T> newParent=new TBoundingBox2DTreeNode<T>();
            // The new parent takes the sibling's place, so it inherits the sibling's old parent.
            newParent.Parent=bestSibling.Parent;
            newParent.Child1=0;
            newParent.Child2=0;
            newParent.UserData=null;
            newParent.FattenedBoundingBox2D=bestSibling.FattenedBoundingBox2D.Combine(m_Pool.Elements[nodeId].FattenedBoundingBox2D);
            m_Pool.Elements[newParentId]=newParent;

            if(bestSibling.Parent>0)
            {
                if(m_Pool.Elements[bestSibling.Parent].Child1==bestSiblingId)
                {
                    m_Pool.Elements[bestSibling.Parent].Child1=newParentId;
                }
                else
                {
                    m_Pool.Elements[bestSibling.Parent].Child2=newParentId;
                }
                m_Pool.Elements[newParentId].Child1=bestSiblingId;
                m_Pool.Elements[newParentId].Child2=nodeId;
                m_Pool.Elements[bestSiblingId].Parent=newParentId;
                m_Pool.Elements[nodeId].Parent=newParentId;
                // bestSibling is a copy taken before its Parent was rewired, so bestSibling.Parent
                // still names the ancestor that is now above the new parent. Each pass stops if
                // that ancestor already contains the box below it. Otherwise it refits the
                // ancestor from its two children and moves up one level, until the root has been
                // refitted.
                while(true)
                {
                    TBoundingBox2DTreeNode<T> brother=m_Pool.Elements[bestSibling.Parent];
                    if(brother.FattenedBoundingBox2D.Contains(m_Pool.Elements[newParentId].FattenedBoundingBox2D))
                    {
                        return;
                    }
                    m_Pool.Elements[bestSibling.Parent].FattenedBoundingBox2D=
                        TBoundingBox2D.Combine(m_Pool.Elements[brother.Child1].FattenedBoundingBox2D,m_Pool.Elements[brother.Child2].FattenedBoundingBox2D);
                    brother=m_Pool.Elements[bestSibling.Parent];
                    newParentId=bestSibling.Parent;
                    bestSibling=m_Pool.Elements[newParentId];
                    if(bestSibling.Parent==0)
                    {
                        break;
                    }
                }
            }
            else
            {
                // The sibling was the root, so the new parent becomes the root.
                m_Pool.Elements[newParentId].Child1=bestSiblingId;
                m_Pool.Elements[newParentId].Child2=nodeId;
                m_Pool.Elements[bestSiblingId].Parent=newParentId;
                m_Pool.Elements[nodeId].Parent=newParentId;
                m_RootNode=newParentId;
            }
        }

        /// <summary>
        /// Height of the tree, or 0 when empty; it recurses through every node.
        /// </summary>
        public int Height()
        {
            if(m_RootNode>0)
            {
                return m_Pool.Elements[m_RootNode].Height(m_Pool);
            }
            return 0;
        }

        public TBoundingBox2D GetBoundingBox()
        {
            if(m_RootNode>0)
            {
                return m_Pool.Elements[m_RootNode].FattenedBoundingBox2D;
            }
            // An empty tree returns the default box.
            return default(TBoundingBox2D);
        }

        /// <summary>
        /// Adds t as a new leaf with its box fattened by m_FatFactor, and returns the root's box
        /// after rebalancing. t must be non-null and not already present: adding it again would
        /// point the dictionary at the new leaf while the old leaf stays in the tree.
        /// </summary>
        public TBoundingBox2D Add(T t,TBoundingBox2D boundingBox)
        {
            int nodeId=m_Pool.Alloc();

            TBoundingBox2DTreeNode<T> node=new TBoundingBox2DTreeNode<T>();
            node.Parent=0;
            node.Child1=0;
            node.Child2=0;
            node.UserData=t;
            node.FattenedBoundingBox2D=boundingBox.Fat(m_FatFactor);
            m_Pool.Elements[nodeId]=node;
            InsertLeaf(nodeId);
            m_DicoElementToNode[t]=nodeId;
            Rebalance_IFN();
            return m_Pool.Elements[m_RootNode].FattenedBoundingBox2D;
        }

        /// <summary>
        /// If the stored fattened box still contains newBoundingBox, nothing changes and the old
        /// box is kept. Otherwise t is removed and re-added with a box fattened around the new one.
        /// t must already be in the tree.
        /// </summary>
        public TBoundingBox2D Move(T t,TBoundingBox2D newBoundingBox)
        {
            int nodeId;
            nodeId=m_DicoElementToNode[t];
            TBoundingBox2DTreeNode<T> node=m_Pool.Elements[nodeId];
            if(!node.FattenedBoundingBox2D.Contains(newBoundingBox))
            {
                Remove(t);
                Add(t,newBoundingBox);
            }
            return m_Pool.Elements[m_RootNode].FattenedBoundingBox2D;
        }

        public bool Contains(T t)
        {
            return m_DicoElementToNode.ContainsKey(t);
        }

        /// <summary>
        /// Order matters here: the leaf is detached before its slot is freed, and Rebalance_IFN
        /// runs only once the tree is linked up again. t must be present.
        /// </summary>
        public void Remove(T t)
        {
            int nodeId;
            nodeId=m_DicoElementToNode[t];
            m_DicoElementToNode.Remove(t);
            RemoveLeaf(nodeId);
            m_Pool.Free(nodeId);
            Rebalance_IFN();
        }

        /// <summary>
        /// A lazy depth-first walk that yields every leaf whose fattened box intersects
        /// boundingBox, so results may include elements whose exact box does not overlap it. The
        /// tree must not be changed while the sequence is being enumerated. Release is reached only
        /// when the enumeration runs to its end.
        /// </summary>
        public IEnumerable<T> Select(TBoundingBox2D boundingBox)
        {
            if(m_RootNode>0)
            {
                TStackStruct<int> stackStruct=new TStackStruct<int>();

                stackStruct.Push(m_RootNode);
                while(stackStruct.Count>0)
                {
                    int nodeId=stackStruct.Pop();
                    TBoundingBox2DTreeNode<T> node=m_Pool.Elements[nodeId];

                    if(node.FattenedBoundingBox2D.Intersect(boundingBox))
                    {
                        if(node.IsLeaf)
                        {
                            yield return node.UserData;
                        }
                        else
                        {
                            stackStruct.Push(node.Child1);
                            stackStruct.Push(node.Child2);
                        }
                    }
                }
                stackStruct.Release();
            }
        }

        /// <summary>
        /// The same walk as the lazy Select, but eager: every hit is appended to listToFill.
        /// </summary>
        public void Select(TBoundingBox2D boundingBox,ref TListStruct10<T> listToFill)
        {
            if(m_RootNode>0)
            {
                TStackStruct<int> stackStruct=new TStackStruct<int>();

                stackStruct.Push(m_RootNode);
                while(stackStruct.Count>0)
                {
                    int nodeId=stackStruct.Pop();
                    TBoundingBox2DTreeNode<T> node=m_Pool.Elements[nodeId];

                    if(node.FattenedBoundingBox2D.Intersect(boundingBox))
                    {
                        if(node.IsLeaf)
                        {
                            listToFill.Add(node.UserData);
                        }
                        else
                        {
                            stackStruct.Push(node.Child1);
                            stackStruct.Push(node.Child2);
                        }
                    }
                }
                stackStruct.Release();
            }
        }

        /// <summary>
        /// Stops at the first intersecting leaf. An internal node that does not intersect prunes
        /// its whole subtree.
        /// </summary>
        public bool HasSomething(TBoundingBox2D boundingBox)
        {
            if(m_RootNode>0)
            {
                TStackStruct<int> stackStruct=new TStackStruct<int>();

                stackStruct.Push(m_RootNode);
                while(stackStruct.Count>0)
                {
                    int nodeId=stackStruct.Pop();
                    TBoundingBox2DTreeNode<T> node=m_Pool.Elements[nodeId];

                    if(node.FattenedBoundingBox2D.Intersect(boundingBox))
                    {
                        if(node.IsLeaf)
                        {
                            return true;
                        }
                        else
                        {
                            stackStruct.Push(node.Child1);
                            stackStruct.Push(node.Child2);
                        }
                    }
                }
                stackStruct.Release();
            }
            return false;
        }

        public void Pick(TVector2D position,ref TListStruct10<T> listToFill)
        {
            TBoundingBox2D boundingBox;
            boundingBox=new TBoundingBox2D(position);

            Select(boundingBox,ref listToFill);
        }

        /// <summary>
        /// Returns null instead of an empty sequence when nothing is hit, so callers must check for
        /// null. When something is hit, the walk runs twice: once in HasSomething and once in
        /// Select.
        /// </summary>
        public IEnumerable<T> Pick(TVector2D position)
        {
            TBoundingBox2D boundingBox;
            boundingBox=new TBoundingBox2D(position);
            if(HasSomething(boundingBox))
            {
                return Select(new TBoundingBox2D(position));
            }
            return null;
        }

        /// <summary>
        /// Builds a new list from the dictionary keys, so later Add or Remove calls do not change
        /// it.
        /// </summary>
        public TList<T> AllElementSnapshot()
        {
            TList<T> result=new TList<T>(m_DicoElementToNode.Count);
            result.AddRange(m_DicoElementToNode.Keys);
            return result;
        }
    }

    #region TBoundingBox2DTreeNode_F

    /// <summary>
    /// Float counterpart of TBoundingBox2DTreeNode, with the same id links, leaf rule and helpers,
    /// working over TBoundingBox2D_F.
    /// </summary>
    internal struct TBoundingBox2DTreeNode_F<T>
        where T:class
    {
        internal T UserData;
        internal TBoundingBox2D_F FattenedBoundingBox2D;
        internal int Parent;
        internal int Child1;
        internal int Child2;

        internal bool IsLeaf
        {
            get
            {
                return !(UserData==null);
            }
        }

        internal int Height(TPoolOfStruct<TBoundingBox2DTreeNode_F<T>> pool)
        {
            if(IsLeaf)
            {
                return 1;
            }
            return 1+Math.Max(pool.Elements[Child1].Height(pool),pool.Elements[Child2].Height(pool));
        }

        internal bool IsInvariantOk()
        {
            return true;
        }

        internal int GetRandomLeaf(int thisId)
        {
            if(IsLeaf)
            {
                return thisId;
            }
            if(TSuper.RandomIntBetweenZeroAnd(2)==1)
            {
                return Child2;
            }
            return Child1;
        }
    }
    #endregion


}
