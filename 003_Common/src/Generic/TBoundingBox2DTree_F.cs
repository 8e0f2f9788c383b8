namespace Common.Generic
{
	using System;
	using System.Collections.Generic;
	using Common.Geom;
	using Common.Helper;

	/// <summary>
	/// Dynamic bounding-volume tree over fattened boxes: leaves hold one element each, inner nodes
	/// hold exactly two children whose boxes they enclose. Node ids are pool indices and id 0 means
	/// "none", so a valid node id is always greater than zero.
	/// </summary>
	public class TBoundingBox2DTree_F<T>: TSuper, IGIS_F<T> where T: class
	{
		private int m_RootNode;
		private TDictionary<T, int> m_DicoElementToNode;
		private TPoolOfStruct<TBoundingBox2DTreeNode_F<T>> m_Pool;
		private float m_FatFactor;

		public TBoundingBox2DTree_F(float fatFactor)
		{
			this.m_RootNode = 0;
			this.m_FatFactor = fatFactor;
			this.m_DicoElementToNode = new TDictionary<T, int>();
			this.m_Pool = new TPoolOfStruct<TBoundingBox2DTreeNode_F<T>>(10 * 100);
			// Burns pool slot 0 so that the first real node gets an id above zero and 0 can stand
			// for "no node" in Parent, Child1, Child2 and m_RootNode.
			this.m_Pool.Alloc();
		}

		public int Count
		{
			get { return m_DicoElementToNode.Count; }
		}

		public void Clear()
		{
			this.m_RootNode = 0;
			this.m_DicoElementToNode.Clear();
			this.m_Pool.Clear();
			// Slot 0 must be reserved again after the pool is cleared, or the next Add would get
			// id 0 and be taken for an empty tree.
			this.m_Pool.Alloc();
		}

		public TBoundingBox2D_F Add(T t, TBoundingBox2D_F boundingBox)
		{
			int z = m_Pool.Alloc();
			var node = new TBoundingBox2DTreeNode_F<T>();
			node.Parent = 0;
			node.Child1 = 0;
			node.Child2 = 0;
			node.UserData = t;

			// remplit la boite et la fat un peu
			node.FattenedBoundingBox2D = boundingBox.Fat(m_FatFactor);
			m_Pool.Elements[z] = node;

			// On insere la feuille en bas de l'arbre
			InsertLeaf(z);
			// Adding an element already present leaves its old leaf in the tree while the
			// dictionary now points only at the new one.
			m_DicoElementToNode[t] = z;

			// On rebalance l'arbre systematiquement
			// Methode partielle mais peut etre suffisante
			Rebalance_IFN();
			// Returns the fattened box of the whole tree after the insert and rebalance.
			return m_Pool.Elements[m_RootNode].FattenedBoundingBox2D;
		}

		public TBoundingBox2D_F Move(T t, TBoundingBox2D_F newBoundingBox)
		{
			// Throws if t was never added, since the dictionary indexer is used.
			int nodeId = m_DicoElementToNode[t];
			TBoundingBox2DTreeNode_F<T> node = m_Pool.Elements[nodeId];

			// Si la nouvelle boite ne rentre pas dans le fat, on refait tout
			if (node.FattenedBoundingBox2D.Contains(newBoundingBox) == false)
			{
				this.Remove(t);
				// Add fattens the box.
				this.Add(t, newBoundingBox);
			}
			return m_Pool.Elements[m_RootNode].FattenedBoundingBox2D;
		}

		public bool Contains(T t)
		{
			return m_DicoElementToNode.ContainsKey(t);
		}

		public void Remove(T t)
		{
			int handle = m_DicoElementToNode[t];
			m_DicoElementToNode.Remove(t);
			// The leaf must be detached from its parent before its slot is released, because
			// RemoveLeaf still reads its Parent.
			RemoveLeaf(handle);
			m_Pool.Free(handle);

			Rebalance_IFN();
		}

		/// <summary>
		/// Lazy depth-first search; the returned elements are leaves whose fattened box intersects
		/// the query, so they may not touch it with their exact box.
		/// </summary>
		public IEnumerable<T> Select(TBoundingBox2D_F boundingBox)
		{
			if (m_RootNode > 0)
			{
				TStackStruct<int> stack = new TStackStruct<int>();

				// Parcours depth first
				stack.Push(m_RootNode);
				while (stack.Count > 0)
				{
					int nodeId = stack.Pop();
					TBoundingBox2DTreeNode_F<T> node = m_Pool.Elements[nodeId];
					if (node.FattenedBoundingBox2D.Intersect(boundingBox))
					{
						if (node.IsLeaf)
						{
							yield return node.UserData;
						}
						else
						{
							stack.Push(node.Child1);
							stack.Push(node.Child2);
						}
					}
				}
				// Reached only when enumeration runs to the end; a caller that stops early never
				// releases the stack.
				stack.Release();
			}
		}

		public void Select(TBoundingBox2D_F boundingBox, ref TListStruct10<T> listToFill)
		{
			if (m_RootNode > 0)
			{
				TStackStruct<int> stack = new TStackStruct<int>();

				// Parcours depth first
				stack.Push(m_RootNode);
				while (stack.Count > 0)
				{
					int nodeId = stack.Pop();
					TBoundingBox2DTreeNode_F<T> node = m_Pool.Elements[nodeId];
					if (node.FattenedBoundingBox2D.Intersect(boundingBox))
					{
						if (node.IsLeaf)
						{
							listToFill.Add(node.UserData);
						}
						else
						{
							stack.Push(node.Child1);
							stack.Push(node.Child2);
						}
					}
				}
				stack.Release();
			}
		}

		/// <summary>
		/// Stops at the first intersecting leaf, so it is cheaper than counting Select results.
		/// </summary>
		public bool HasSomething(TBoundingBox2D_F boundingBox)
		{
			if (m_RootNode > 0)
			{
				TStackStruct<int> stack = new TStackStruct<int>();

				// Parcours depth first
				stack.Push(m_RootNode);
				while (stack.Count > 0)
				{
					int nodeId = stack.Pop();
					TBoundingBox2DTreeNode_F<T> node = m_Pool.Elements[nodeId];
					if (node.FattenedBoundingBox2D.Intersect(boundingBox))
					{
						if (node.IsLeaf)
						{
							return true;
						}
						else
						{
							stack.Push(node.Child1);
							stack.Push(node.Child2);
						}
					}
				}
				// An early return true skips this release.
				stack.Release();
			}
			return false;
		}

		public void Pick(TVector2D_F position, ref TListStruct10<T> listToFill)
		{
			// A box built from a single point, so picking is a degenerate area query.
			TBoundingBox2D_F boundingBox = new TBoundingBox2D_F(position);
			Select(boundingBox, ref listToFill);
		}

		public IEnumerable<T> Pick(TVector2D_F position)
		{
			TBoundingBox2D_F boundingBox = new TBoundingBox2D_F(position);
			// Walks the tree twice when something is found, once to test and once inside the lazy
			// Select.
			if (HasSomething(boundingBox))
			{
				return Select(boundingBox);
			}

			// Returns null rather than an empty sequence when nothing is hit, so callers must
			// check for null.
			return null;
		}

		// Le rebalance aleatoire, un peu brutal mais a priori efficace
		private void Rebalance_IFN()
		{
			if (m_RootNode > 0)
			{
				int leafId = m_Pool.Elements[m_RootNode].GetRandomLeaf(m_RootNode);
				RemoveLeaf(leafId);
				InsertLeaf(leafId);
			}
		}

		private void RemoveLeaf(int nodeId)
		{
			// A single-leaf tree becomes empty.
			if (nodeId == m_RootNode)
			{
				m_RootNode = 0;
				return;
			}

			// On retrouve le parent et le sibling,
			// le sibling ne doit pas etre le root sinon on a un soucis
			int parentId = m_Pool.Elements[nodeId].Parent;

			int siblingId;
			if (m_Pool.Elements[parentId].Child1 == nodeId)
			{
				siblingId = m_Pool.Elements[parentId].Child2;
			}
			else
			{
				siblingId = m_Pool.Elements[parentId].Child1;
			}

			// On recupere le grand parent.

			// Si le parent n'est pas mon sibling, 
			// ca veut dire que je ne suis pas le root.
			// donc j'ai un grand parent
			int grandParentId = m_Pool.Elements[parentId].Parent;
			// A parent with no grandparent is the root; that case is handled in the else branch.
			if (grandParentId > 0)
			{
				// Je suis un fils de mon grand pere
				if (m_Pool.Elements[grandParentId].Child1 == parentId)
				{
					m_Pool.Elements[grandParentId].Child1 = siblingId;
				}
				else
				{
					m_Pool.Elements[grandParentId].Child2 = siblingId;
				}

				// auto destruction
				m_Pool.Free(parentId);

				// mon sibling devient le fils du grand parent
				m_Pool.Elements[siblingId].Parent = grandParentId;

				// mon grand pere etant maintenant avec un fils en moins, 
				// il faut surement mettre a jour ses dimensions
				while (grandParentId > 0)
				{
					TBoundingBox2D_F previousFat = m_Pool.Elements[grandParentId].FattenedBoundingBox2D;
					TBoundingBox2D_F newFat = TBoundingBox2D_F.Combine(
						m_Pool.Elements[m_Pool.Elements[grandParentId].Child1].FattenedBoundingBox2D,
						m_Pool.Elements[m_Pool.Elements[grandParentId].Child2].FattenedBoundingBox2D);

					m_Pool.Elements[grandParentId].FattenedBoundingBox2D = newFat;
					// If the recomputed box still lies inside the old one, every ancestor already
					// encloses it, so the climb can stop.
					if (previousFat.Contains(newFat))
					{
						break;
					}

					// je cherche plus haut si je ne suis pas rentre 
					// dans ma boite avant
					grandParentId = m_Pool.Elements[grandParentId].Parent;
				}
			}

			// Sinon, c'est moi le root, et je meur.
			// Le sibling devient le root
			else
			{
				// The root here is the parent of the removed leaf, and the sibling takes its
				// place.
				m_Pool.Free(m_RootNode);
				m_RootNode = siblingId;
				m_Pool.Elements[siblingId].Parent = 0;
			}
		}

		private void InsertLeaf(int nodeId)
		{
			// Premier insert, l'arbre devient la feuille
			if (m_RootNode == 0)
			{
				m_RootNode = nodeId;
				m_Pool.Elements[nodeId].Parent = 0;
				return;
			}

			// Descent uses the Chebyshev distance between centres, not box growth. For example,
			// from (0,0) to (3,1) the distance is 3.
			TVector2D_F center = m_Pool.Elements[nodeId].FattenedBoundingBox2D.Center;

			// On descent l'arbre pour trouver la feuille 
			// la plus proche de moi
			int targetId = m_RootNode;
			TBoundingBox2DTreeNode_F<T> targetNode = m_Pool.Elements[targetId];
			while (targetNode.IsLeaf == false)
			{
				double distance1 = THelperGeom_F.DistanceNormeInfinite(center, m_Pool.Elements[targetNode.Child1].FattenedBoundingBox2D.Center);
				double distance2 = THelperGeom_F.DistanceNormeInfinite(center, m_Pool.Elements[targetNode.Child2].FattenedBoundingBox2D.Center);
				// On a tie, Child2 is taken.
				if (distance1 < distance2)
				{
					targetId = targetNode.Child1;
				}
				else
				{
					targetId = targetNode.Child2;
				}
				targetNode = m_Pool.Elements[targetId];
			}

			// On cree un noeud ou sa feuille et moi on va etre dedans
			int insertPairId = m_Pool.Alloc();
			var insertPairNode = new TBoundingBox2DTreeNode_F<T>();

			// reset le node cree
			insertPairNode.Parent = targetNode.Parent;
			insertPairNode.Child1 = 0;
			insertPairNode.Child2 = 0;
			insertPairNode.UserData = default(T);

			// le node group fait la take des deux 
			insertPairNode.FattenedBoundingBox2D = targetNode.FattenedBoundingBox2D.Combine(m_Pool.Elements[nodeId].FattenedBoundingBox2D);

			m_Pool.Elements[insertPairId] = insertPairNode;

			if (targetNode.Parent > 0)
			{
				if (m_Pool.Elements[targetNode.Parent].Child1 == targetId)
				{
					m_Pool.Elements[targetNode.Parent].Child1 = insertPairId;
				}
				else
				{
					m_Pool.Elements[targetNode.Parent].Child2 = insertPairId;
				}

				// On insere la particule et le target dans le node father
				m_Pool.Elements[insertPairId].Child1 = targetId;
				m_Pool.Elements[insertPairId].Child2 = nodeId;
				m_Pool.Elements[targetId].Parent = insertPairId;
				m_Pool.Elements[nodeId].Parent = insertPairId;

				// maintenant on met a jour tous les bbox en descendant
				// on prends le parent de la feuille cible
				do
				{
					TBoundingBox2DTreeNode_F<T> parentNode = m_Pool.Elements[targetNode.Parent];

					// Si on est inclus deja dans ce rectangle, on arrete tout
					// car tout les parents sont inclus
					if (parentNode.FattenedBoundingBox2D.Contains(m_Pool.Elements[insertPairId].FattenedBoundingBox2D))
					{
						break;
					}

					//Sinon on modifie son volume pour englober le noeud nouvellement ajoute
					m_Pool.Elements[targetNode.Parent].FattenedBoundingBox2D = TBoundingBox2D_F.Combine(
						m_Pool.Elements[parentNode.Child1].FattenedBoundingBox2D,
						m_Pool.Elements[parentNode.Child2].FattenedBoundingBox2D);

					parentNode = m_Pool.Elements[targetNode.Parent];
					// Reuses insertPairId as the cursor for the node just refit, so its original
					// value is lost after the first pass.
					insertPairId = targetNode.Parent;
					targetNode = m_Pool.Elements[insertPairId];
				}
				while (targetNode.Parent > 0); // On remonte jusqu'a la racine
			}

			// Sinon, le target etait le root, le pair devient le root
			else
			{
				m_Pool.Elements[insertPairId].Child1 = targetId;
				m_Pool.Elements[insertPairId].Child2 = nodeId;
				m_Pool.Elements[targetId].Parent = insertPairId;
				m_Pool.Elements[nodeId].Parent = insertPairId;
				m_RootNode = insertPairId;
			}
		}

		// Pour la validation, pour voir la proportion de l'arbre
		public int Height()
		{
			if (m_RootNode > 0)
			{
				return m_Pool.Elements[m_RootNode].Height(m_Pool);
			}
			return 0;
		}

		public TBoundingBox2D_F GetBoundingBox()
		{
			if (m_RootNode > 0)
			{
				return m_Pool.Elements[m_RootNode].FattenedBoundingBox2D;
			}
			// An empty tree yields a default box.
			return new TBoundingBox2D_F();
		}

		public TList<T> AllElementSnapshot()
		{
			TList<T> list = new TList<T>(m_DicoElementToNode.Count);
			list.AddRange(m_DicoElementToNode.Keys);
			return list;
		}

	}
}
