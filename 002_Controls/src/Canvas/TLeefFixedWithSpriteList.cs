/*
 * Batches many static sprites that share one image into a single Unity mesh on a hidden
 * GameObject, so they draw with one material. AddStaticLeef finds or creates one instance per
 * image id and z-index in the world's DicoFree dictionary, links a new instance to the view, then
 * queues the sprite through AddSprite. Queued sprites wait in m_ListToBuild until BuildMesh_IFN
 * appends them as quads to the existing mesh arrays and clears the queue. If the image texture is
 * not ready at construction, the instance polls through OnUpdate until the loader returns it, then
 * builds the material and unregisters. Remove destroys the material, GameObject and mesh.
 */
using System;
using System.Collections.Generic;
using Client.View;
using Common.Geom;
using UnityEngine;
using Common.Base;
using Common.World;
using Loader;
using Common;
using Common.Unit;
using Common.Generic;

namespace Canvas
{
	public class TLeefFixedWithSpriteList: TLeefCommon, IUnitySprite, Player.IOnUpdate
	{
		#region Constructor

		public TLeefFixedWithSpriteList(TMobile mobile, int idImageVer, int limitPixel, int zIndex, double worldSizeY)
			: base(mobile, zIndex)
		{
			m_IdImageVer = idImageVer;
			m_LimitPixel = limitPixel;
			m_WorldSizeY = worldSizeY;
			m_ListToBuild = new TList<TSpriteStatic>();

			// The renderer starts disabled and is switched only through the IsVisible property.
			m_GameObject = new GameObject("TUnitySpriteMeshList");
			TSuper.IncHeapCounter(m_GameObject);
			m_GameObject.AddComponent<MeshRenderer>();
			m_GameObject.renderer.enabled = false;
			m_GameObject.hideFlags = HideFlags.HideAndDontSave;

			m_MeshFilter = m_GameObject.AddComponent<MeshFilter>();

			m_Mesh = new Mesh();
			m_MeshFilter.mesh = m_Mesh;

			// Construit un mesh
			Vector3[] listVector = new Vector3[0];
			// Empty vertex, UV and triangle arrays let BuildMesh_IFN always copy the current
			// arrays and append after them, even on the first build.
			m_Mesh.vertices = listVector;

			Vector2[] listUV = new Vector2[0];
			m_Mesh.uv = listUV;

			int[] listTriangle = new int[0];
			m_Mesh.triangles = listTriangle;

			// Sets z-index
			m_GameObject.renderer.material = TUnitySprite.DEFAULT_MATERIAL;
			float zAdd = 0;
			// Each z-index step adds 1e-5 to the depth; for example BasicZIndex 3 gives DELTA_Z +
			// 0.00003 = 100.00003, while zero or a negative z-index leaves the object at DELTA_Z.
			if (BasicZIndex > 0)
			{
				zAdd = 1e-5f*BasicZIndex;
			}
			m_GameObject.transform.position = new Vector3(0, 0, DELTA_Z + zAdd);
			m_GameObject.transform.localScale = new Vector3(1f, 1f, 1f);

			bool hasNewLoad;
			// A null result means the image is not loaded yet, so material creation is deferred to
			// OnUpdate through the update list.
			IApplyTexture2D applyTexture = TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(idImageVer, limitPixel, out hasNewLoad);
			if (applyTexture != null)
			{
				m_Material = THelperUnity.CreateMaterial(applyTexture.GetTexture2D(), 1, EShaderType.Background);
				m_GameObject.renderer.material = m_Material;
			}
			else
			{
				// We must install this leef until material is loaded
				Player.TScene.CurrentScene.OnUpdateList.Add_IFN(this);
			}
		}
		#endregion

		#region Members
		private int m_IdImageVer;
		private int m_LimitPixel;

		private Mesh m_Mesh;
		private MeshFilter m_MeshFilter;
		private GameObject m_GameObject;
		private Material m_Material;
		/// <summary>
		/// Static and shared by all instances; it is read only in the constructor, so a change
		/// affects only instances created afterwards.
		/// </summary>
		public static float DELTA_Z = 100;

		/// <summary>
		/// Sprites added since the last BuildMesh_IFN call; they are not in the mesh until that
		/// call runs.
		/// </summary>
		private TList<TSpriteStatic> m_ListToBuild;

		private double m_WorldSizeY;

		#endregion

		#region Methods

        public override void OnRemoveFromVisualTree()
        {
            base.OnRemoveFromVisualTree();
            // Unregistering here stops OnUpdate polling once the leaf leaves the visual tree, even
            // if the texture never arrived.
            Player.TScene.CurrentScene.OnUpdateList.Remove(this);
        }

        /// <summary>
        /// Polls the loader every frame; on the first non-null texture it builds the material and
        /// removes itself from the update list, so it runs no further.
        /// </summary>
        public void OnUpdate()
		{
			bool hasNewLoad;
			IApplyTexture2D applyTexture = TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(m_IdImageVer, m_LimitPixel, out hasNewLoad);
			if (applyTexture != null)
			{
				m_Material = THelperUnity.CreateMaterial(applyTexture.GetTexture2D(), 1, EShaderType.Background);
				m_GameObject.renderer.material = m_Material;
				Player.TScene.CurrentScene.OnUpdateList.Remove(this);
			}
		}

		override public Boolean IsVisibleForPlayer()
		{
			return true;
		}

		override public bool IsVolatile
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Just call SetBoundingBox with bounding box computed.
		/// </summary>
		override public void VirtualRecalcBoundingBox()
		{
			// The mesh can hold sprites anywhere in the world, so the box is the world's own
			// bounding box.
			m_BoundingBox = Mobile.World.GetBoundingBox();
		}

		#region Build Mesh
		/// <summary>
		/// Static and shared by all instances; AddSprite on any instance sets it, and nothing in
		/// this class clears it.
		/// </summary>
		public static bool IsDirty = false;
		/// <summary>
		/// Grows the mesh rather than rebuilding it: every queued sprite becomes 4 vertices, 4 UVs
		/// and 6 triangle indices placed after the existing data. For example a mesh holding 2
		/// sprites (8 vertices, 12 indices) with 3 queued ends with 20 vertices and 30 indices.
		/// Does nothing when the queue is empty.
		/// </summary>
		public void BuildMesh_IFN()
		{
			if (m_ListToBuild.Count > 0)
			{
				// Repositionne vertices
				Vector3[] actualVectors = new Vector3[m_Mesh.vertices.Length + 4 * m_ListToBuild.Count];
				Array.Copy(m_Mesh.vertices, actualVectors, m_Mesh.vertices.Length);

				Vector2[] actualUVs = new Vector2[m_Mesh.uv.Length + 4 * m_ListToBuild.Count];
				Array.Copy(m_Mesh.uv, actualUVs, m_Mesh.uv.Length);

				int[] actualTriangles = new int[m_Mesh.triangles.Length + 6 * m_ListToBuild.Count];
				Array.Copy(m_Mesh.triangles, actualTriangles, m_Mesh.triangles.Length);

				int cpt = 0;
				foreach (TSpriteStatic spriteStatic in m_ListToBuild)
				{
					// Corners of a unit square centred on the origin, in the order (-,-), (+,-),
					// (+,+), (-,+), are taken through the sprite's local-to-world matrix; all four
					// get the depth computed in AddSprite.
					TVector2D_F tempVector = spriteStatic.Matrix.Multiply(new TVector2D_F(-0.5f, -0.5f));
					actualVectors[m_Mesh.vertices.Length + 4 * cpt] = new Vector3(tempVector.X, tempVector.Y, spriteStatic.Z);

					tempVector = spriteStatic.Matrix.Multiply(new TVector2D_F(+0.5f, -0.5f));
					actualVectors[m_Mesh.vertices.Length + 4 * cpt + 1] = new Vector3(tempVector.X, tempVector.Y, spriteStatic.Z);

					tempVector = spriteStatic.Matrix.Multiply(new TVector2D_F(+0.5f, +0.5f));
					actualVectors[m_Mesh.vertices.Length + 4 * cpt + 2] = new Vector3(tempVector.X, tempVector.Y, spriteStatic.Z);

					tempVector = spriteStatic.Matrix.Multiply(new TVector2D_F(-0.5f, +0.5f));
					actualVectors[m_Mesh.vertices.Length + 4 * cpt + 3] = new Vector3(tempVector.X, tempVector.Y, spriteStatic.Z);

					// Mirroring is done by choosing which corner gets which UV. With no flag,
					// corner 0 gets (0,1) and corner 2 gets (1,0); HorizontalSymetry swaps u,
					// VerticalSymetry swaps v, and both together swap both.
					if (spriteStatic.HorizontalSymetry == true)
					{
						if (spriteStatic.VerticalSymetry == true)
						{
							actualUVs[m_Mesh.uv.Length + 4 * cpt + 1] = new Vector2(0f, 0f);
							actualUVs[m_Mesh.uv.Length + 4 * cpt + 2] = new Vector2(0f, 1f);
							actualUVs[m_Mesh.uv.Length + 4 * cpt + 3] = new Vector2(1f, 1f);
							actualUVs[m_Mesh.uv.Length + 4 * cpt] = new Vector2(1f, 0f);
						}
						else
						{
							actualUVs[m_Mesh.uv.Length + 4 * cpt + 2] = new Vector2(0f, 0f);
							actualUVs[m_Mesh.uv.Length + 4 * cpt + 1] = new Vector2(0f, 1f);
							actualUVs[m_Mesh.uv.Length + 4 * cpt] = new Vector2(1f, 1f);
							actualUVs[m_Mesh.uv.Length + 4 * cpt + 3] = new Vector2(1f, 0f);
						}
					}
					else
					{
						if (spriteStatic.VerticalSymetry == true)
						{
							actualUVs[m_Mesh.uv.Length + 4 * cpt] = new Vector2(0f, 0f);
							actualUVs[m_Mesh.uv.Length + 4 * cpt + 3] = new Vector2(0f, 1f);
							actualUVs[m_Mesh.uv.Length + 4 * cpt + 2] = new Vector2(1f, 1f);
							actualUVs[m_Mesh.uv.Length + 4 * cpt + 1] = new Vector2(1f, 0f);

						}
						else
						{
							actualUVs[m_Mesh.uv.Length + 4 * cpt + 3] = new Vector2(0, 0);
							actualUVs[m_Mesh.uv.Length + 4 * cpt] = new Vector2(0, 1);
							actualUVs[m_Mesh.uv.Length + 4 * cpt + 1] = new Vector2(1, 1);
							actualUVs[m_Mesh.uv.Length + 4 * cpt + 2] = new Vector2(1, 0);
						}
					}

					// Two triangles (0,1,2) and (0,2,3) cover the quad; indices are offset by the
					// old vertex count so they point at this sprite's new vertices.
					actualTriangles[m_Mesh.triangles.Length + 6 * cpt] = m_Mesh.vertices.Length + 4 * cpt;
					actualTriangles[m_Mesh.triangles.Length + 6 * cpt + 1] = m_Mesh.vertices.Length + 4 * cpt + 1;
					actualTriangles[m_Mesh.triangles.Length + 6 * cpt + 2] = m_Mesh.vertices.Length + 4 * cpt + 2;

					actualTriangles[m_Mesh.triangles.Length + 6 * cpt + 3] = m_Mesh.vertices.Length + 4 * cpt;
					actualTriangles[m_Mesh.triangles.Length + 6 * cpt + 4] = m_Mesh.vertices.Length + 4 * cpt + 2;
					actualTriangles[m_Mesh.triangles.Length + 6 * cpt + 5] = m_Mesh.vertices.Length + 4 * cpt + 3;

					cpt++;
				}

				// Vertices are assigned before triangles so the new indices are within the vertex
				// count when the triangle array is set.
				m_Mesh.vertices = actualVectors;
				m_Mesh.uv = actualUVs;
				m_Mesh.triangles = actualTriangles;

				m_Mesh.RecalculateNormals();
				// Clearing the queue keeps the next call from appending the same sprites again.
				m_ListToBuild.Clear();
			}
			
		}

		internal void AddSprite(TMatrix2D matrixLocalToWorld, bool horizontalSymetry, bool verticalSymetry)
		{
			// Depth follows the sprite's world Y: (y / worldSizeY - 0.5) * 0.1, so y from 0 to the
			// world height maps to -0.05 to +0.05; with height 1000 and y 750 the depth is 0.025.
			float z = (float)((matrixLocalToWorld.ExtractTranslate().Y/m_WorldSizeY-0.5)*0.1);
			TSpriteStatic spriteStatic = new TSpriteStatic(matrixLocalToWorld, horizontalSymetry, verticalSymetry, z);
			m_ListToBuild.Add(spriteStatic);
			IsDirty = true;
		}
		#endregion 

		public override void Remove()
		{
			base.Remove();

			if (m_Material != null)
			{
				UnityEngine.Object.Destroy(m_Material);
			}
			m_Material = null;
			// DecHeapCounter balances the IncHeapCounter done when the GameObject was created.
			UnityEngine.Object.Destroy(m_GameObject);
			TSuper.DecHeapCounter(typeof(GameObject));
			m_GameObject = null;
			UnityEngine.Object.Destroy(m_Mesh);
			m_Mesh = null;
		}


		#region IUnitySprite Members

		public bool IsVisible
		{
			get
			{
				return m_GameObject.renderer.enabled;
			}
			set
			{
				// Writes the renderer flag only when it changes.
				if (m_GameObject.renderer.enabled != value)
				{
					m_GameObject.renderer.enabled = value;
				}
			}
		}

		#endregion

		/// <summary>
		/// Vertices are already stored in world coordinates from matrixLocalToWorld, and this
		/// override does no per-frame projection.
		/// </summary>
		public override void Project(TMatrix2D projectionMatrix, TMatrix2D_F projectionMatrixF)
		{
		}

		/// <summary>
		/// x and y are fixed at 0, so the key varies only by image id and z-index; image 42 at
		/// z-index 5 gives "TLeefFixedWithSpriteList_42_5_0_0", and every sprite with that pair
		/// joins one mesh. limitPixelDefinition is used only when the instance is first created.
		/// </summary>
		public static void AddStaticLeef(TWorld world, int idImageVer, int limitPixelDefinition, Client.View.TView view, TLeefZIndex leefZIndex, TMatrix2D matrix, bool horizontalSymetry, bool verticalSymetry)
		{
			int x = 0;
			int y = 0;

			int z = THelperLeef.ZIndex(leefZIndex);
			string key = "TLeefFixedWithSpriteList_" + idImageVer + "_" + z + "_" + x + "_" + y;

			TSuper leef;
			TLeefFixedWithSpriteList leefFixedWithSpriteList;
			if (!world.WorldClientData.DicoFree.TryGetValue(key, out leef))
			{
				// The new mobile's box spans from the origin to the full world size.
				TMobile mobile = new TMobileWorld(new TBoundingBox2D(new TVector2D(0, 0), world.Size), world);
				leefFixedWithSpriteList = new TLeefFixedWithSpriteList(mobile, idImageVer, limitPixelDefinition, z, world.Size.Y);

				world.WorldClientData.DicoFree[key] = leefFixedWithSpriteList;   // key, val
				leefFixedWithSpriteList.Link(view);
			}
			else
			{
				leefFixedWithSpriteList = leef as TLeefFixedWithSpriteList;
			}
			leefFixedWithSpriteList.AddSprite(matrix, horizontalSymetry, verticalSymetry);
		}

		#endregion


		public override void Render()
		{
		}
	}
}
