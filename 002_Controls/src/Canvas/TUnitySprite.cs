/*
 * Wraps one hidden Unity GameObject that holds a unit quad mesh and a material, and exposes 2D
 * canvas properties. Stored positions are raised by the top bar height, Screen.height times
 * TCanvasUnity.ProportionTopBar, and ZIndex becomes a tiny z depth. Width and height are the
 * transform's scale, because the mesh spans -0.5 to 0.5. Mirroring swaps in one of four cached
 * shared meshes. Opacity and Material rebuild the renderer's material, and Destroy frees the
 * object and its material.
 */
using Client.View;
using Common.Geom;
using Common.Unit;
using Loader;
using System;
using UnityEngine;
using Common.Generic;
using Common;

namespace Canvas
{
    public class TUnitySprite : TSuper, IUnitySprite
    {
        /// <summary>
        /// The angle is kept in degrees for the transform's euler angles, while the Angle property
        /// works in radians.
        /// </summary>
        private static float RADIAN_TO_DEGREES = (float)(180.0 / Math.PI);
        private static float DEGREES_TO_RADIAN = (float)(Math.PI / 180.0);

        /// <summary>
        /// Must be set before the first sprite is built, because the constructor assigns it to the
        /// renderer and reads its main texture.
        /// </summary>
        public static Material DEFAULT_MATERIAL;
        float m_Angle;
        int m_ZIndex;
        MeshFilter m_MeshFilter;
        GameObject m_GameObject;
        bool m_HorizontalSymetry;
        bool m_VerticalSymetry;
        double m_Opacity;

        Material m_Material;
        Texture m_Texture;

        /// <summary>
        /// When set, Destroy decrements its sprite count once and clears the link.
        /// </summary>
        public TCacheImageElementUnity CacheImageElementUnity;

        bool m_HasAnim;

        public TUnitySprite()
        {
            m_Angle = 0;
            m_Opacity = 1;
            m_GameObject = new GameObject("TUnitySpriteMesh");
            TSuper.IncHeapCounter(m_GameObject);
            m_GameObject.AddComponent<MeshRenderer>();
            // Sprites start hidden until a caller sets IsVisible.
            m_GameObject.renderer.enabled = false;
            m_GameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.DontSave | HideFlags.NotEditable;

            m_MeshFilter = m_GameObject.AddComponent<MeshFilter>();
            m_MeshFilter.mesh = GetOrCreateMesh(false, false);

            // Reading renderer.material returns Unity's per-renderer instance, which this sprite
            // keeps as m_Material and destroys in Destroy.
            m_GameObject.renderer.material = DEFAULT_MATERIAL;
            m_Texture = m_GameObject.renderer.material.mainTexture;
            m_Material = m_GameObject.renderer.material;

            // Places the sprite at the canvas origin, which sits one top-bar height above Unity's
            // y = 0.
            m_GameObject.transform.position = new Vector3(0, Screen.height * TCanvasUnity.ProportionTopBar, 0);
            m_GameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        }

		/// <summary>
		/// Shared by all sprites and keyed 0 to 3 by the mirroring flags; these meshes are never
		/// destroyed.
		/// </summary>
		static TDictionary<int,UnityEngine.Mesh> m_DicoMesh=new TDictionary<int,UnityEngine.Mesh>();

        private static Mesh GetOrCreateMesh(bool horizontalSymetry, bool verticalSymetry)
        {
            // Horizontal adds 1 and vertical adds 2, so both flags give 3, horizontal only gives
            // 1, vertical only gives 2 and neither gives 0.
            int key = 0;
            if (horizontalSymetry)
            {
                if (verticalSymetry)
                {
                    key = 3;
                }
                else
                {
                    key = 1;
                }
            }
            else
            {
                if (verticalSymetry)
                {
                    key = 2;
                }
                else
                {
                    key = 0;
                }
            }

            if (!m_DicoMesh.ContainsKey(key))
            {
                Mesh mesh = new Mesh();
                Vector3[] vertices = new Vector3[4];

                vertices[0] = new Vector3(-0.5f, -0.5f, 0);
                vertices[1] = new Vector3(0.5f, -0.5f, 0);
                vertices[2] = new Vector3(0.5f, 0.5f, 0);
                vertices[3] = new Vector3(-0.5f, 0.5f, 0);

                mesh.vertices = vertices;

                // Without mirroring, the top-left vertex (index 3) gets UV (0,0) and the
                // bottom-left vertex gets (0,1). The horizontal cases swap the U values of left
                // and right, and the vertical cases swap the V values of top and bottom.
                Vector2[] uv = new Vector2[4];
                if (horizontalSymetry)
                {
                    if (verticalSymetry)
                    {
                        uv[1] = new Vector2(0f, 0f);
                        uv[2] = new Vector2(0f, 1f);
                        uv[3] = new Vector2(1f, 1f);
                        uv[0] = new Vector2(1f, 0f);
                    }
                    else
                    {
                        uv[2] = new Vector2(0f, 0f);
                        uv[1] = new Vector2(0f, 1f);
                        uv[0] = new Vector2(1f, 1f);
                        uv[3] = new Vector2(1f, 0f);
                    }
                }
                else
                {
                    if (verticalSymetry)
                    {
                        uv[0] = new Vector2(0f, 0f);
                        uv[3] = new Vector2(0f, 1f);
                        uv[2] = new Vector2(1f, 1f);
                        uv[1] = new Vector2(1f, 0f);
                    }
                    else
                    {
                        uv[3] = new Vector2(0f, 0f);
                        uv[0] = new Vector2(0f, 1f);
                        uv[1] = new Vector2(1f, 1f);
                        uv[2] = new Vector2(1f, 0f);
                    }
                }

                mesh.uv = uv;

                // The two triangles 0-1-2 and 0-2-3 together cover the quad.
                int[] triangles = new int[6];
                triangles[0] = 0;
                triangles[1] = 1;
                triangles[2] = 2;
                triangles[3] = 0;
                triangles[4] = 2;
                triangles[5] = 3;
                mesh.triangles = triangles;
                mesh.RecalculateNormals();

                m_DicoMesh[key] = mesh;
            }
            return m_DicoMesh[key];
        }

        public void ShowInEditor(string name)
        {
            m_GameObject.hideFlags = HideFlags.DontSave;
            m_GameObject.name = name;
        }
        public void Destroy()
        {
            // Destroys the material instance this sprite owns as well as the GameObject.
            GameObject.Destroy(m_Material);
            GameObject.Destroy(m_GameObject);
            TSuper.DecHeapCounter(typeof(GameObject));

            if (CacheImageElementUnity != null)
            {
                CacheImageElementUnity.NbSprite--;
                CacheImageElementUnity = null;
            }
        }

        public bool IsVisible
        {
            get
            {
                return m_GameObject.renderer.enabled;
            }
            set
            {
            	if(m_GameObject.renderer.enabled!=value)
				{
                    m_GameObject.renderer.enabled = value;
				}
            }
        }
        public TVector2D_F Position2D
        {
            get
            {
                // Subtracts the top-bar offset added by the setter, so the getter returns the
                // value that was set.
                return new TVector2D_F(m_GameObject.transform.position.x, m_GameObject.transform.position.y - Screen.height * TCanvasUnity.ProportionTopBar);
            }
            set
            {
                // The z depth is 0.00001 per ZIndex step, so ZIndex 200 gives z 0.002, and zero or
                // negative ZIndex gives z 0.
                float v = 0;
                if (ZIndex > 0)
                {
                    v = 0.00001f * ZIndex;
                }

                Vector3 vector3 = new Vector3(value.X, value.Y + Screen.height * TCanvasUnity.ProportionTopBar, v);
                if (vector3 != m_GameObject.transform.position)
                {
                    m_GameObject.transform.position = vector3;
                }
            }
        }

        public TVector2D_F Scale
        {
            get
            {
                return new TVector2D_F(m_GameObject.transform.localScale.x, m_GameObject.transform.localScale.y);
            }
            set
            {
                // The z scale is also set from ZIndex at 0.000001 per step, whereas Width and
                // Height keep the current z scale.
                float z2 = 0;
                if (ZIndex > 0)
                {
                    z2 = 0.000001f * ZIndex;
                }
                Vector3 vector3 = new Vector3(value.X, value.Y, z2);
                if (vector3 != m_GameObject.transform.localScale)
                {
                    m_GameObject.transform.localScale = vector3;
                }
            }
        }
        /// <summary>
        /// Equals the drawn width because the mesh is exactly one unit wide.
        /// </summary>
        public float Width
        {
            get
            {
                return m_GameObject.transform.localScale.x;
            }
            set
            {
                Vector3 vector3 = new Vector3(value, m_GameObject.transform.localScale.y, m_GameObject.transform.localScale.z);
                if (vector3 != m_GameObject.transform.localScale)
                {
                    m_GameObject.transform.localScale = vector3;
                }
            }
        }
        public float Height
        {
            get
            {
                return m_GameObject.transform.localScale.y;
            }
            set
            {
                Vector3 vector3 = new Vector3(m_GameObject.transform.localScale.x, value, m_GameObject.transform.localScale.z);

                if (vector3 != m_GameObject.transform.localScale)
                {
                    m_GameObject.transform.localScale = vector3;
                }
            }
        }
        public float Angle
        {
            get
            {
                return m_Angle * DEGREES_TO_RADIAN;
            }
            set
            {
                m_Angle = value * RADIAN_TO_DEGREES;
                Vector3 vector3 = new Vector3(0, 0, m_Angle);
                if (vector3 != m_GameObject.transform.eulerAngles)
                {
                    m_GameObject.transform.eulerAngles = vector3;
                }
            }
        }

        public bool VerticalSymetry
        {
            get
            {
                return m_VerticalSymetry;
            }
            set
            {
                if (m_VerticalSymetry != value)
                {
                    m_VerticalSymetry = value;

                    // Mirroring is done by swapping meshes, so the transform's scale and rotation
                    // stay untouched.
                    var mesh = GetOrCreateMesh(m_HorizontalSymetry, m_VerticalSymetry);
                    if (m_MeshFilter.mesh != mesh)
                    {

                        m_MeshFilter.mesh = mesh;
                    }
                }
            }
        }
        public bool HorizontalSymetry
        {
            get
            {
                return m_HorizontalSymetry;
            }
            set
            {
                if (m_HorizontalSymetry != value)
                {
                    m_HorizontalSymetry = value;
                    var mesh = GetOrCreateMesh(m_HorizontalSymetry, m_VerticalSymetry);
                    if (m_MeshFilter.mesh != mesh)
                    {
                        m_MeshFilter.mesh = mesh;
                    }
                }
            }
        }

        public Material Material
        {
            set
            {
                // The old material is destroyed first. With opacity other than 1, a new material
                // with that opacity is built from the given texture; otherwise the given material
                // is assigned as it is. In both cases m_Texture and m_Material are read back from
                // the renderer, and the caller's material is never destroyed here.
                GameObject.Destroy(m_Material);
                m_Texture = value.mainTexture;

                if (Opacity != 1)
                {
                    m_Material = THelperUnity.CreateMaterial(value.mainTexture, (float)m_Opacity, EShaderType.Unit);

                    m_GameObject.renderer.material = m_Material;
                    m_Texture = m_GameObject.renderer.material.mainTexture;
                    GameObject.Destroy(m_Material);
                    m_Material = m_GameObject.renderer.material;
                }
                else
                {
                    m_GameObject.renderer.material = value;
                    m_Texture = m_GameObject.renderer.material.mainTexture;
                    m_Material = m_GameObject.renderer.material;
                }
            }
        }
        public double Opacity
        {
            get
            {
                return m_Opacity;
            }
            set
            {
                // Each change rebuilds the material from the current texture, so every opacity
                // change allocates a new material.
                if (value != m_Opacity)
                {
                    m_Opacity = value;

                    GameObject.Destroy(m_Material);
                    m_Material = THelperUnity.CreateMaterial(m_Texture, (float)m_Opacity, EShaderType.Unit);

                    m_GameObject.renderer.material = m_Material;
                    m_Texture = m_GameObject.renderer.material.mainTexture;
                    GameObject.Destroy(m_Material);
                    m_Material = m_GameObject.renderer.material;
                }
            }
        }

        public int ZIndex
        {
            get
            {
                return m_ZIndex;
            }
            set
            {
                if (value != m_ZIndex)
                {
                    m_ZIndex = value;
                    // Reassigning the position recomputes its z depth from the new ZIndex.
                    Position2D = Position2D;
                }
            }
        }

        internal void SetAnimation3D(string unity3DAnimationKey)
        {

        }

    }
}
