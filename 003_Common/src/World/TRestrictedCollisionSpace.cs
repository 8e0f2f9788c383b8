/*
 * Groups three spatial indexes, for boxed segments, Delaunay polygons and units, with one bounding
 * box that marks a restricted area. The parameterless constructor builds all three grids as
 * TBoundingBox2DTree with the same 0.1 argument. The box is set separately through Init, so a
 * space built without it keeps the default bounding box until Init runs.
 */
using System;
using Common.Geom;
using Common.Generic;
using Common.Protocol;
using Common.Base;
using Common.CommandBase;
using Common.RealTime;
using Common.Helper;
using Common.Unit;
using Common.Delaunay;
using Math = System.Math;
using Common.ODX;



namespace Common.World
{
    public class TRestrictedCollisionSpace : TSuper
    {
        public readonly IGIS<TBox<TSegment2D>> RestrictedSegmentGrid;
        public readonly IGIS<TDelaunayPolygon> RestrictedPolygonGrid;
        public readonly IGIS<TUnit> RestrictedGrid;

        /// <summary>
        /// Allow to verify a bounding box restriction.
        /// </summary>
        public TBoundingBox2D RestrictedBoundingBox
        {
            get { return m_RestrictedBoundingBox; }
        }

        /// <summary>
        /// Stored bounding box restriction.
        /// </summary>
        private TBoundingBox2D m_RestrictedBoundingBox;


        public TRestrictedCollisionSpace()
            : base()
        {
            RestrictedSegmentGrid = new TBoundingBox2DTree<TBox<TSegment2D>>(0.1);
            RestrictedPolygonGrid = new TBoundingBox2DTree<TDelaunayPolygon>(0.1);
            RestrictedGrid = new TBoundingBox2DTree<TUnit>(0.1);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the three grids already exist when the
        /// box is stored.
        /// </summary>
        public TRestrictedCollisionSpace(TBoundingBox2D restrictedBoundingBox)
            : this()
        {
            Init(restrictedBoundingBox);
        }

        /// <summary>
        /// Overwrites the box only and leaves whatever the grids hold untouched.
        /// </summary>
        public void Init(TBoundingBox2D restrictedBoundingBox)
        {
            m_RestrictedBoundingBox = restrictedBoundingBox;
        }

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            // Empties the three grids only; the stored bounding box keeps its value until Init is
            // called again.
            RestrictedSegmentGrid.Clear();
            RestrictedPolygonGrid.Clear();
            RestrictedGrid.Clear();
        }



    }
}
