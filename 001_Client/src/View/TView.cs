/*
 * Maintains the client's 2D scene view: it keeps drawable leefs in a bounding-box tree, projects
 * their world coordinates to screen through a camera position and scale, and places them on a
 * background canvas, a moving canvas or tiled cache canvases. Callers register leefs with AddLeef,
 * report moves with SetDirty and unregister them with RemoveLeef; these calls only update sets,
 * and the canvas work happens in the next Render. Render first refreshes the tile grid and the
 * view rectangle, then drains the to-project set in sorted batches, moving each leef between the
 * rendered and not-rendered sets. Changing Scale or Position2D rebuilds the projection matrix and
 * queues every projected leef again; picking, FX spawning and camera clamping all work from this
 * same state.
 */
using System;
using System.Collections.Generic;
using Client.Loader;
using Common;
using Common.Base;
using Common.Generic;
using Common.Geom;
using Common.RealTime;
using Common.Unit;
using Common.World;
using Client.CommandRendering;
using Common.Helper;
using Common.CommandBase;

namespace Client.View
{
    /// <summary>
    /// Implements IComparer so Render can sort each projection batch with this instance: cache-tile
    /// leefs go after all others, and within each group a higher Max.Y comes first.
    /// </summary>
    public class TView : TSuper , IComparer<TLeefCommon>
    {//class for tranform python Leef cooord->ScreenCoord WITHOUT RECALCULATE ALL BOUNDINGBOX

        /// <summary>
        /// Factory for cache tiles; when it is null no tile grid is ever built and every leef takes
        /// the direct canvas path in Render.
        /// </summary>
        Func<TBoundingBox2D, TMobile, int, bool, ILeefCanvasCache> m_FuncCreateLeefCanvasCacheOrNull;
        TCanvas m_CanvasBackground;
        TCanvas m_CanvasMove;
        ICameraCenterAtPosition m_CameraCenterAtPositionOrNull;
        TBoundingBox2D m_BoundingBoxView;
        /// <summary>
        /// Target edge length, in world units, of one cache tile; ResetAllCache_IFN divides the
        /// covered width and height by it and rounds to get the tile counts.
        /// </summary>
        public static double SQUARE_SIZE = 10;

        #region private members
        //First set of collection merge together...
        TSet<TLeefCommon> m_SetLeefVolatileRendered;
        /// <summary>
        /// Works with m_SetLeefVolatileRendered, which holds the volatile leefs currently on a
        /// canvas that are rendered every frame; this set holds leefs that were in view but hidden,
        /// and Render moves them back to m_SetLeefToProject at the start of each call so they are
        /// tested again.
        /// </summary>
        TSet<TLeefCommon> m_SetLeefInScreenButInvisible;
        /// <summary>
        /// Leefs waiting for projection; AddLeef, SetDirty, camera changes and cache resets fill
        /// it, and Render empties it batch by batch.
        /// </summary>
        TSet<TLeefCommon> m_SetLeefToProject;
        /// <summary>
        /// Leefs already handled with the current matrix and view box; any change to either moves
        /// them all back to m_SetLeefToProject.
        /// </summary>
        TSet<TLeefCommon> m_SetLeefProjected;
        /// <summary>
        /// m_SetLeefRendered and m_SetLeefNotRendered split the known leefs by whether they are on
        /// a canvas or in a tile, and the transitions below move a leef from one set to the other.
        /// </summary>
        TSet<TLeefCommon> m_SetLeefRendered;
        TSet<TLeefCommon> m_SetLeefNotRendered;
        /// <summary>
        /// Leefs unregistered by RemoveLeef whose canvas or tile removal waits for the start of the
        /// next Render.
        /// </summary>
        TSet<TLeefCommon> m_SetLeefToRemove;
        /// <summary>
        /// Spatial tree of all registered leefs, used for picking and for the overall extent that
        /// decides when the tiles are rebuilt.
        /// </summary>
        IGIS<TLeefCommon> m_LeefGIS;
        #endregion

        public readonly ISoundEngine SoundEngine;

        public readonly TLeefFactory LeefFactory;

        /// <summary>
        /// World area covered by the current tile grid; once the leef tree's extent no longer fits
        /// inside it, ResetAllCache_IFN rebuilds the grid.
        /// </summary>
        TBoundingBox2D m_FattenedBoundingBoxWorld;

        /// <summary>
        /// Float copy of the covered box's Max.Y, refreshed whenever the box is replaced.
        /// </summary>
        float m_FattenedBoundingBoxWorldMaxY;

        /// <summary>
        /// Spatial tree of the cache tiles, queried with a leef's bounding box to find the tiles
        /// that leef is drawn into.
        /// </summary>
        IGIS<ILeefCanvasCache> m_CacheGIS;

        /// <summary>
        /// For each cached leef, the tiles it was drawn into; whether a key exists is how the class
        /// tells a cached leef from one on a plain canvas.
        /// </summary>
        TDictionary<TLeefCommon, TList<ILeefCanvasCache>> m_LeefToCache;

        /// <summary>
        /// Particle leefs that are winding down, each paired with the vector passed to its particle
        /// system's Run every frame until the system is empty.
        /// </summary>
        public readonly TList<TPair<TLeefCommon, TVector2D>> LeefParticleListToTerminate;

        /// <summary>
        /// Per-type profiling keys for the volatile render loop, so each key string is built once
        /// per leef type and not on every frame.
        /// </summary>
        TDictionary<Type, TString> m_DicoLeefTypeToPerfKey;

        /// <summary>
        /// World given to the mobile of every tile that ResetAllCache_IFN creates; set through
        /// SetWorldSlave.
        /// </summary>
        TWorld m_WorldSlave;


        public TCanvas CanvasBackground
        {
            get { return m_CanvasBackground; }
        }

        public TCanvas CanvasMove
        {
            get { return m_CanvasMove; }
        }

        public ICameraCenterAtPosition CameraCenterAtPositionOrNull
        {
            get { return m_CameraCenterAtPositionOrNull; }
        }

        public int PixelWidth
        {
            get { return Convert.ToInt32(m_CanvasBackground.ActualWidth); }
        }

        public int PixelHeight
        {
            get { return Convert.ToInt32(m_CanvasBackground.ActualHeight); }
        }

        public TBoundingBox2D BoundingBoxView
        {
            get { return m_BoundingBoxView; }
        }

        public TBoundingBox2D FattenedBoundingBoxWorld
        {
            get { return m_FattenedBoundingBoxWorld; }
        }

        public float FattenedBoundingBoxWorldMaxY
        {
            get { return m_FattenedBoundingBoxWorldMaxY; }
        }


        /// <summary>
        /// Position2D is the world point at the canvas's top-left, so the centre is that point plus
        /// half the canvas size in world units; an 800 by 600 canvas at scale 2 adds (200, 150).
        /// </summary>
        public TVector2D GetCurrentCameraCenter()
        {
            TVector2D ScreenSize2D_2 = new TVector2D(0.5 * m_CanvasMove.ActualWidth / Scale, 0.5 * m_CanvasMove.ActualHeight / Scale);
            return Position2D.Add(ScreenSize2D_2);
        }

        public bool DebugCache
        {
            get { return m_DebugCache; }
            // Only a real change is applied, and it goes to every tile in the cache tree at once;
            // tiles created later get the flag from ResetAllCache_IFN.
            set
            {
                if (m_DebugCache != value)
                {
                    m_DebugCache = value;

                    foreach (ILeefCanvasCache cache in m_CacheGIS.AllElementSnapshot())
                    {
                        cache.DebugCache = m_DebugCache;
                    }
                }
            }
        }

        #region TLeefComparer Members

        /// <summary>
        /// Returns -1 when x is drawn first. A plain leef with Max.Y 5 sorts before one with Max.Y
        /// 3, and any non-tile leef sorts before any tile.
        /// </summary>
        public int Compare(TLeefCommon x, TLeefCommon y)
        {
            if (x == y)
            {
                return 0;
            }

            //if x leaf is background
            if (x is ILeefCanvasCache)
            {
                //if y leef is background too
                if (y is ILeefCanvasCache)
                {
                    // Two tiles are ordered the same way as plain leefs, by the descending Max.Y
                    // of their boxes.
                    double l_I = x.BoundingBox.Max.Y;
                    double l_J = y.BoundingBox.Max.Y;

                    if (l_I > l_J) return -1;
                    if (l_I < l_J) return 1;
                    return 0;
                }
                //else y was front ground, so background should be at the end
                else
                {
                    return 1;
                }
            }
            //if y leef is background but x leef no 
            if (y is ILeefCanvasCache)
            {
                return -1;
            }
            double l_I2 = x.BoundingBox.Max.Y;
            double l_J2 = y.BoundingBox.Max.Y;

            if (l_I2 > l_J2) return -1;
            if (l_I2 < l_J2) return 1;
            return 0;
        }

        #endregion


        /// <summary>
        /// Drops every leef, tile, cache mapping and pending particle from the view's own
        /// bookkeeping, then resets the covered world box to a zero box.
        /// </summary>
        public virtual void Clear()
        {
            m_CacheGIS.Clear();
            m_LeefGIS.Clear();
            m_LeefToCache.Clear();
            m_SetLeefInScreenButInvisible.Clear();
            m_SetLeefNotRendered.Clear();
            m_SetLeefProjected.Clear();
            m_SetLeefRendered.Clear();
            m_SetLeefToProject.Clear();
            m_SetLeefToRemove.Clear();
            m_SetLeefVolatileRendered.Clear();
            LeefParticleListToTerminate.Clear();


            // The sound engine is put on the background canvas again, as in the constructor.
            m_CanvasBackground.AddDirect(SoundEngine);

            m_FattenedBoundingBoxWorld = new TBoundingBox2D(TVector2D.Zero, TVector2D.Zero);

            m_FattenedBoundingBoxWorldMaxY = (float)m_FattenedBoundingBoxWorld.Max.Y;
        }


        /// <summary>
        /// Use the slave game time (not the master one that can pause)
        /// </summary>
        /// <param name="gameTimeInSeconds"></param>
        public void Render(double gameTimeInSeconds)
        {
            // The order matters: the tile grid and view box are refreshed first so that projection
            // below uses the current camera, and particles run before pending removals so that
            // RemoveLeef calls they trigger are handled in this same frame.
            TPerf.Start("View_ResetAllCache_IFN");
            ResetAllCache_IFN(false);
            TPerf.Stop("View_ResetAllCache_IFN");

            TPerf.Start("View_TerminateParticles_IFN");
            TerminateParticles_IFN(gameTimeInSeconds);
            TPerf.Stop("View_TerminateParticles_IFN");

            // Leefs removed since the last frame leave their canvas or tiles here, because
            // RemoveLeef only queued them.
            if (m_SetLeefToRemove.Count > 0)
            {
                foreach (TLeefCommon leef in m_SetLeefToRemove)
                {
                    RemoveFromGoodCanvas(leef);
                }
            }
            m_SetLeefToRemove.Clear();

            //Leef which wasn't important and currently not visible, but wasn't removed from
            //the quadtree will be project again
            m_SetLeefToProject.AddRange(m_SetLeefInScreenButInvisible);
            m_SetLeefInScreenButInvisible.Clear();

            //Project value to screen

            TPerf.Start("View_ProjectAndRender");
            // This is a loop and not a single pass because handling a leef can queue more work:
            // RemoveLeefFromCache_IFN puts a leef back into m_SetLeefToProject, and the next pass
            // projects it.
            while (m_SetLeefToProject.Count > 0)
            {
                TPerf.Start("View_ProjectAndRender Prepare");
                m_ListToProjectTemp.AddRange(m_SetLeefToProject);

                // Sorting each batch sets the order in which leefs are added to the canvases; see
                // Compare.
                m_ListToProjectTemp.Sort(this);

                TPerf.Stop("View_ProjectAndRender Prepare");

                // The whole batch is marked projected before processing; the cache path takes its
                // leefs back out below so that camera moves and SetDirty do not queue them again.
                m_SetLeefProjected.AddRange(m_SetLeefToProject);

                m_SetLeefToProject.Clear();

                for (int i = 0; i < m_ListToProjectTemp.Count; ++i)
                {
                    TLeefCommon leef = m_ListToProjectTemp[i];

                    //set in cache ?
                    if ((m_FuncCreateLeefCanvasCacheOrNull != null) &&
                        leef.CanCloneForCache())
                    {
                        TPerf.Start("View_ProjectAndRender Cache");

                        // A cacheable leef that sits on a plain canvas (rendered but with no tile
                        // entry) is taken off that canvas first, so it is drawn only in tiles.
                        if (m_SetLeefRendered.Contains(leef) &&
                            (!m_LeefToCache.ContainsKey(leef)))
                        {
                            //so leef was in cache before?
                            //remove it from  normal canvas!
                            RemoveFromGoodCanvas(leef);

                            m_SetLeefNotRendered.Add(leef);
                            m_SetLeefRendered.Remove(leef);
                        }

                        //now check we have cannot rendered leef
                        if (m_SetLeefNotRendered.Contains(leef))
                        {
                            // Each tile whose area meets the leef's box gets the leef; when
                            // OnlyOnce is true the search stops after the first tile, so the list
                            // holds one entry.
                            TList<ILeefCanvasCache> l_List = new TList<ILeefCanvasCache>();

                            //search in cache canvas
                            foreach (ILeefCanvasCache cache in m_CacheGIS.Select(leef.BoundingBox))
                            {
                                cache.AddToCache(leef);

                                l_List.Add(cache);
                                cache.ProjectAndRenderLeefInCache(leef);

                                if (cache.OnlyOnce())
                                {
                                    break;
                                }
                            }
                            m_LeefToCache[leef] = l_List;

                            //Now leef is stored to cache, added to all intersected cache canvas!

                            m_SetLeefNotRendered.Remove(leef);
                            m_SetLeefRendered.Add(leef);

                            // Cached leefs leave the projected set, so RecalcProjectionMatrix,
                            // view changes and SetDirty do not project them again; only a cache
                            // reset or RemoveLeefFromCache_IFN brings them back.
                            m_SetLeefProjected.Remove(leef);
                        }

                        TPerf.Stop("View_ProjectAndRender Cache");
                    }
                    else
                    {
                        TPerf.Start("View_ProjectAndRender NoCache");

                        // Non-cacheable leefs, or every leef when there is no tile factory, are
                        // projected only while their box meets the view box.
                        bool bIntersectView = leef.BoundingBox.Intersect(m_BoundingBoxView);

                        //Leef bouding box intersect camera bouding box?
                        if (bIntersectView)
                        {
                            bool b = IsLeefDisplayed(leef);

                            if (b)
                            {
                                // In case this leef was previousely in the cache, we remove it (in cannot any more)
                                RemoveLeefFromCache_IFN(leef);

                                // Project the position of the lief again 
                                ProjectAndRenderLeef(leef);
                            }
                            else
                            {
                                // A hidden volatile leef is kept in m_SetLeefInScreenButInvisible
                                // so the next frame tests it again, and it is taken off its canvas
                                // if it was drawn; a hidden non-volatile leef stays in the
                                // projected set and is left as it is.
                                if (leef.IsVolatile)
                                {
                                    //if leef is not displayed, hold it for the next project and render 
                                    m_SetLeefInScreenButInvisible.Add(leef);

                                    if (m_SetLeefRendered.Contains(leef))
                                    {
                                        //it is an leef which is not displayed anymore (for example, unit hided by a shader)
                                        //remove it from the canvas 
                                        RemoveFromGoodCanvas(leef);

                                        m_SetLeefRendered.Remove(leef);
                                        m_SetLeefNotRendered.Add(leef);
                                    }

                                }
                            }
                        }
                        else if (m_SetLeefRendered.Contains(leef) && !m_LeefToCache.ContainsKey(leef))
                        {
                            //leef bounding box not intersect camera boundingBox anymore
                            //but was previousely rendered in the canvas!
                            //remove it from the canvas 
                            RemoveFromGoodCanvas(leef);

                            // A leef that left the view goes back to not-rendered, so it is added
                            // to a canvas again if it returns.
                            m_SetLeefRendered.Remove(leef);
                            m_SetLeefNotRendered.Add(leef);

                            if (leef.IsVolatile)
                            {
                                m_SetLeefVolatileRendered.Remove(leef);
                            }
                        }
                        TPerf.Stop("View_ProjectAndRender NoCache");
                    }
                }

                m_ListToProjectTemp.Clear();
            }

            TPerf.Stop("View_ProjectAndRender");

            // Render the leefs which always need to the refreshed (example: life bar for units, because their position changes every cycle and the CSS
            // have no way of handling this
            TPerf.Start("View_RenderVolatile");
            // Volatile leefs are rendered again every frame without a new projection; those now
            // hidden are collected and taken out of the set only after the loop, because the loop
            // is enumerating that set.
            TSet<TLeefCommon> l_UnrefedLeef = null;
            foreach (TLeefCommon leef in m_SetLeefVolatileRendered)
            {
                bool bIsLeefDisplayed = IsLeefDisplayed(leef);
                if (bIsLeefDisplayed)
                {
                    TString key;
                    if (!m_DicoLeefTypeToPerfKey.TryGetValue(leef.GetType(), out key))
                    {
                        key = (TString)("View_RenderVolatile_" + leef.GetType().Name);
                        m_DicoLeefTypeToPerfKey[leef.GetType()] = key;
                    }
                    TPerf.Start(key);
                    leef.Render();
                    TPerf.Stop(key);
                }
                else
                {
                    // Hidden volatile leefs return to the invisible set, so the next Render
                    // projects them again and ProjectAndRenderLeef puts them back on a canvas once
                    // they are visible.
                    m_SetLeefInScreenButInvisible.Add(leef);
                    if (m_SetLeefRendered.Contains(leef))
                    {
                        //remove it from the canvas 
                        RemoveFromGoodCanvas(leef);

                        m_SetLeefRendered.Remove(leef);
                        m_SetLeefNotRendered.Add(leef);
                    }

                    if (l_UnrefedLeef == null)
                    {
                        l_UnrefedLeef = new TSet<TLeefCommon>();
                    }
                    l_UnrefedLeef.Add(leef);
                }
            }
            TPerf.Stop("View_RenderVolatile");
            if (l_UnrefedLeef != null)
            {
                foreach (TLeefCommon leef in l_UnrefedLeef)
                {
                    m_SetLeefVolatileRendered.Remove(leef);
                }
            }
        }

        /// <summary>
        /// A leef without a unit only needs IsVisibleForPlayer; a unit's leef also needs its
        /// world's client data to allow rendering of that unit type's selection category.
        /// </summary>
        bool IsLeefDisplayed(TLeefCommon leef)
        {
            return ((leef.Mobile.Unit == null) || leef.Mobile.Unit.World.WorldClientData.CanBeRendered(leef.Mobile.Unit.UnitType.SelectionCategory())) && leef.IsVisibleForPlayer();
        }

        /// <summary>
        /// Every entry's leef must be an ILeefParticle. Each frame its system runs with the given
        /// game time and the stored vector, and the leef's bounding box is then recomputed.
        /// </summary>
        void TerminateParticles_IFN(double gameTimeInSeconds)
        {
            TList<TPair<TLeefCommon, TVector2D>> l_ListToRemove = null;
            if (LeefParticleListToTerminate.Count > 0)
            {
                foreach (TPair<TLeefCommon, TVector2D> pair in LeefParticleListToTerminate)
                {
                    (pair.First as ILeefParticle).IParticleSystem.Run(gameTimeInSeconds, pair.Second);
                    pair.First.RecalcBoundingBox();
                    // A particle is dropped from the terminate list once its system is empty. It
                    // is also dropped if the leef has already left the spatial tree; a dropped
                    // leef still in the tree is removed from the view as well.
                    if (((pair.First as ILeefParticle).IParticleSystem.Count == 0) ||
                        !m_LeefGIS.Contains(pair.First))
                    {
                        if (l_ListToRemove == null)
                        {
                            l_ListToRemove = new TList<TPair<TLeefCommon, TVector2D>>();
                        }
                        l_ListToRemove.Add(pair);
                    }
                }
            }
            // Removal waits for this second loop because the first loop enumerates the list.
            if (l_ListToRemove != null)
            {
                foreach (TPair<TLeefCommon, TVector2D> pair in l_ListToRemove)
                {
                    if (m_LeefGIS.Contains(pair.First))
                    {
                        RemoveLeef(pair.First);
                    }

                    LeefParticleListToTerminate.Remove(pair);
                }
            }
        }

        /// <summary>
        /// Unregisters a leef from every set and from the spatial tree; its canvas or tile removal
        /// happens in the next Render through m_SetLeefToRemove.
        /// </summary>
        internal void RemoveLeef(TLeefCommon leef)
        {
            m_SetLeefProjected.Remove(leef);
            m_SetLeefToProject.Remove(leef);
            m_SetLeefVolatileRendered.Remove(leef);
            m_SetLeefRendered.Remove(leef);
            m_SetLeefNotRendered.Remove(leef);

            m_SetLeefToRemove.Add(leef);

            m_SetLeefInScreenButInvisible.Remove(leef);

            m_LeefGIS.Remove(leef);
        }

        /// <summary>
        /// A new leef starts queued for projection and marked not rendered, so the next Render
        /// picks its canvas or tiles; it enters the tree with its current bounding box.
        /// </summary>
        internal void AddLeef(TLeefCommon leef)
        {
            m_SetLeefToProject.Add(leef);
            m_SetLeefNotRendered.Add(leef);

            m_LeefGIS.Add(leef, leef.BoundingBox);
        }

        /// <summary>
        /// For a leef whose bounding box may have changed: a projected leef is queued again, a
        /// queued one only has its tree entry moved, and a cached or unknown leef is left alone.
        /// </summary>
        internal void SetDirty(TLeefCommon leef)
        {
            if (m_SetLeefProjected.Contains(leef))
            {
                m_SetLeefToProject.Add(leef);
                m_SetLeefProjected.Remove(leef);

                m_LeefGIS.Move(leef, leef.BoundingBox);
            }
            else if(m_SetLeefToProject.Contains(leef))
            {
                m_LeefGIS.Move(leef, leef.BoundingBox);
            }
        }

        /// <summary>
        /// Convert point in canvas at point in the 2d world
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public TVector2D TransformCanvasToWorld(TVector2D p)
        {
            // Reverses the projection by dividing the canvas point by the scale and adding the
            // camera origin: p (100, 50) at scale 2 with origin (10, 20) gives (60, 45).
            TVector2D backup = m_Position2D;
            backup.X += p.X / m_Scale;
            backup.Y += p.Y / m_Scale;
            return backup;
        }

        /// <summary>
        /// Pick unit pointed by left click
        /// </summary>
        /// <param name="position">Mouse position</param>
        /// <returns></returns>
        public TList<TUnit> Pick(TVector2D position)
        {
            // The tree pick returns candidate leefs; a unit is kept only when the point lies in
            // its mobile's world box and also in the unit's own box grown by 1.
            TList<TUnit> l_List = new TList<TUnit>();

            IEnumerable<TLeefCommon> l_Leefs = m_LeefGIS.Pick(position);
            if (l_Leefs != null)
            {
                foreach (TLeefCommon leef in l_Leefs)
                {
                    if (leef.Mobile.Unit != null)
                    {
                        TBoundingBox2D l_BoxMobileFattened = leef.Mobile.BoundingBoxWorld;

                        if (l_BoxMobileFattened.Contains(position))
                        {
                            TBoundingBox2D l_BoxUnit = leef.Mobile.Unit.BoundingBox();
                            if (l_BoxUnit.Grow(1).Contains(position))
                            {
                                l_List.Add_IFN(leef.Mobile.Unit);
                            }
                        }
                    }
                }
            }
            return l_List;
        }

        public void PickRectangle(TVector2D position1, TVector2D position2, TList<TUnit> listToFill)
        {
            // Selects leefs whose tree boxes meet the rectangle, then adds through Add_IFN the
            // units whose mobile world box also meets it, appending to the caller's list.
            TBoundingBox2D box = new TBoundingBox2D(position1, position2);
            foreach (TLeefCommon l_Leef in m_LeefGIS.Select(box))
            {
                if (l_Leef.Mobile.Unit != null)
                {
                    TBoundingBox2D l_BoxMobileFattened = l_Leef.Mobile.BoundingBoxWorld;
                    if (box.Intersect(l_BoxMobileFattened))
                    {
                        listToFill.Add_IFN(l_Leef.Mobile.Unit);
                    }
                }
            }
        }


        /// <summary>
        /// Looks up the FX command for the id through the FX source; an unknown id returns null and
        /// a null mobile, and nothing is spawned.
        /// </summary>
        public TRuntimeCmd PlayFX_IFP(int idFX, TVector2D position2D, TVector2D orientation2D, double scale, TVector2D defaultSize, TPeople launcherPeople, TWorld world, bool launchEvenIfInvisible, out TMobile mobile)
        {
            TFXCacheElement fxCacheElement;
            fxCacheElement = m_GetFX_IFP.GetFX_IFP(idFX, null);

            if (fxCacheElement != null)
            {
                return PlayFX_IFP(fxCacheElement.Command, position2D, orientation2D, scale, defaultSize
                    , launcherPeople, world, launchEvenIfInvisible, out mobile);
            }

            mobile = null;
            return null;
        }


        public TRuntimeCmd PlayFX_IFP(TCommand command, TVector2D position2D, TVector2D orientation2D, double scale, TVector2D defaultSize
            , TPeople launcherPeople, TWorld world, bool launchEvenIfInvisible, out TMobile mobile)
        {
            TBoundingBox2D box = new TBoundingBox2D(position2D, scale, defaultSize);

            // The FX spawns when it has no launcher, is forced, belongs to the local player's
            // team, or its box is reported visible; otherwise both results are null.
            if (launcherPeople == null || launchEvenIfInvisible || launcherPeople.IsTeamWith(world.WorldClientData.People) ||
                    (world.WorldClientData.IsPositionVisible != null && world.WorldClientData.IsPositionVisible.IsPositionVisible(box)))
            {
                TMatrix2D matrixScale = TMatrix2D.CreateScale(defaultSize);

                // The placement combines position, orientation and scale with a scale by
                // defaultSize, and the new mobile is drawn at the FX z-index through this view.
                TMatrix2D matrix = TMatrix2D.CreateLocalToWorld(position2D, orientation2D, scale).Multiply(matrixScale);

                TMobileWorld l_MobileCursor = new TMobileWorld(matrix, world, launcherPeople, THelperLeef.ZIndex(TLeefZIndex.FX), this);
                TCommandOnSubMobile l_LeefCommandCursor = new TCommandOnSubMobile();

                l_LeefCommandCursor.Command = command;

                mobile = l_MobileCursor;
                return l_MobileCursor.LaunchCommand(l_LeefCommandCursor);
            }
            //We do not have to spawn fx
            mobile = null;
            return null;
        }

        /// <summary>
        /// Reused by every Render pass to hold the sorted batch, and cleared at the end of each
        /// pass.
        /// </summary>
        TList<TLeefCommon> m_ListToProjectTemp = new TList<TLeefCommon>();

        float m_ScaleF;
        public float ScaleF
        {
            get { return m_ScaleF; }
        }
        double m_Scale;

        /// <summary>
        /// Setting an equal value does nothing; a new scale updates the float copy and rebuilds the
        /// projection, which queues every projected leef again.
        /// </summary>
        public double Scale
        {
            get { return m_Scale; }

            set
            {
                if (m_Scale != value)
                {
                    m_Scale = value;
                    m_ScaleF = (float)value;
                    RecalcProjectionMatrix();
                }
            }
        }

        TVector2D m_Position2D;
        /// <summary>
        /// Top-left corner of the view in world units; a changed value rebuilds the projection the
        /// same way Scale does.
        /// </summary>
        public TVector2D Position2D
        {
            get { return m_Position2D; }
            set
            {
                if (m_Position2D.IsEqual(value) == false)
                {
                    m_Position2D = value;
                    RecalcProjectionMatrix();
                }
            }
        }

        TMatrix2D m_ProjectionMatrix;

        public TMatrix2D ProjectionMatrix
        {
            get { return m_ProjectionMatrix; }
        }

        TMatrix2D_F m_ProjectionMatrixF;

        public TMatrix2D_F ProjectionMatrixF
        {
            get { return m_ProjectionMatrixF; }
        }

        /// <summary>
        /// Builds the world-to-screen matrix from the camera origin, an unrotated x axis and the
        /// inverse scale, keeps a float copy, and moves all projected leefs back to the to-project
        /// set so the next Render applies the new matrix.
        /// </summary>
        void RecalcProjectionMatrix()
        {
            m_ProjectionMatrix = TMatrix2D.CreateWorldToLocal(m_Position2D, new TVector2D(1, 0), 1.0 / m_Scale);
            m_ProjectionMatrixF = m_ProjectionMatrix;
            m_SetLeefToProject.AddRange(m_SetLeefProjected);
            m_SetLeefProjected.Clear();
        }

        bool m_DebugCache;
        Action<string, TColor> m_ActionToDisplayDebugMessageOrNull;
        private IGetFX_IFP m_GetFX_IFP;

        /// <summary>
        /// Starts with empty sets and trees, scale 1 and the world origin as position; the code
        /// checks the debug action and the tile factory for null before using them.
        /// </summary>
        public TView(TCanvas canvasBackground, TCanvas canvasMove,
            ICameraCenterAtPosition cameraCenterAtPositionOrNull,
            Action<string, TColor> actionToDisplayDebugMessageOrNull,
            Func<TBoundingBox2D, TMobile, int, bool, ILeefCanvasCache> funcCreateLeefCanvasCacheOrNull,
            ISoundEngine soundEngine,
            IGetFX_IFP getFX_IFP,
            TLeefFactory leefFactory)
        {
            LeefFactory = leefFactory;
            // The factory gets this view before the sets below are created.
            LeefFactory.Init(this);

            m_GetFX_IFP = getFX_IFP;

            m_FuncCreateLeefCanvasCacheOrNull = funcCreateLeefCanvasCacheOrNull;
            m_ActionToDisplayDebugMessageOrNull = actionToDisplayDebugMessageOrNull;

            m_CameraCenterAtPositionOrNull = cameraCenterAtPositionOrNull;


            LeefParticleListToTerminate = new TList<TPair<TLeefCommon, TVector2D>>();

            SoundEngine = soundEngine;
            canvasBackground.AddDirect(SoundEngine);

            m_CanvasBackground = canvasBackground;
            m_CanvasMove = canvasMove;
            m_SetLeefToProject = new TSet<TLeefCommon>();
            m_SetLeefProjected = new TSet<TLeefCommon>();
            m_SetLeefVolatileRendered = new TSet<TLeefCommon>();
            m_SetLeefRendered = new TSet<TLeefCommon>();
            m_SetLeefNotRendered = new TSet<TLeefCommon>();
            m_SetLeefToRemove = new TSet<TLeefCommon>();
            m_SetLeefInScreenButInvisible = new TSet<TLeefCommon>();


            m_Scale = 1;
            m_ScaleF = 1;
            m_Position2D = TVector2D.Zero;

            m_LeefGIS = new TBoundingBox2DTree<TLeefCommon>(0.1);
            m_CacheGIS = new TBoundingBox2DTree<ILeefCanvasCache>(0.1);

            m_LeefToCache = new TDictionary<TLeefCommon, TList<ILeefCanvasCache>>();

            m_DicoLeefTypeToPerfKey = new TDictionary<Type, TString>();
        }

        /// <summary>
        /// Tiles created by ResetAllCache_IFN take their world from here, so a tile built before
        /// this call gets whatever m_WorldSlave holds at that time.
        /// </summary>
        public void SetWorldSlave(TWorld world)
        {
            m_WorldSlave = world;
        }

        /// <summary>
        /// Forces a new tile grid, then takes each rendered leef that is neither cacheable nor a
        /// tile off its canvas and marks it not rendered, so a later projection adds it again.
        /// </summary>
        public void ReRenderAll()
        {
            ResetAllCache_IFN(true);

            foreach (TLeefCommon leef in m_SetLeefRendered)
            {
                if ((leef.CanCloneForCache() == false) &&
                    !(leef is ILeefCanvasCache))
                {
                    RemoveFromGoodCanvas(leef);
                    m_SetLeefNotRendered.Add(leef);
                }
            }
            m_SetLeefRendered.Clear();
            m_SetLeefVolatileRendered.Clear();
        }
        /// <summary>
        /// Undoes whichever drawing the leef got: it removes the leef from every tile listed for it
        /// and forgets that list, or else removes it from the background or moving canvas chosen by
        /// IsBackground, as ProjectAndRenderLeef placed it.
        /// </summary>
        void RemoveFromGoodCanvas(TLeefCommon leef)
        {
            TList<ILeefCanvasCache> listRendered;

            if (m_LeefToCache.TryGetValue(leef, out listRendered))
            {
                foreach (ILeefCanvasCache canvasCache in listRendered)
                {
                    canvasCache.RemoveFromCache(leef);
                }
                m_LeefToCache.Remove(leef);
                return;
            }

            if (leef.IsBackground)
            {
                leef.RemoveFromCanvas(m_CanvasBackground);
            }
            else
            {
                leef.RemoveFromCanvas(m_CanvasMove);
            }
        }

        /// <summary>
        /// Rebuilds the tile grid when forced or when the leef tree's extent outgrows the covered
        /// area, then always refreshes the view box from the position, canvas size and scale.
        /// </summary>
        public void ResetAllCache_IFN(bool forceIt)
        {
            bool bAllCachedAreaLost = forceIt || !m_FattenedBoundingBoxWorld.Contains(m_LeefGIS.GetBoundingBox());
            if (bAllCachedAreaLost)
            {
                if (m_FuncCreateLeefCanvasCacheOrNull != null)
                {
                    if (m_ActionToDisplayDebugMessageOrNull != null)
                    {
                        m_ActionToDisplayDebugMessageOrNull("View: Reset all cache", new TColor(255, 255, 0, 0));
                    }

                    // Old tiles are killed through their mobiles before the tree is cleared; each
                    // cached leef is then taken out of its tiles and sent back to not-rendered and
                    // to-project, so the new tiles receive it.
                    foreach (ILeefCanvasCache cache in m_CacheGIS.AllElementSnapshot())
                    {
                        if (!cache.Mobile.Killed)
                        {
                            cache.Mobile.Kill();
                        }
                    }

                    //Clear old cache stuff
                    m_CacheGIS.Clear();

                    foreach (TLeefCommon l_LeefForWhichParObjectRemoved in m_LeefToCache.Keys)
                    {
                        foreach (ILeefCanvasCache l_PartitionObject2D in m_LeefToCache[l_LeefForWhichParObjectRemoved])
                        {
                            l_PartitionObject2D.RemoveFromCache(l_LeefForWhichParObjectRemoved);
                        }

                        //l_LeefForWhichParObjectRemoved doesnt have a PartitionObject request it now
                        m_SetLeefNotRendered.Add(l_LeefForWhichParObjectRemoved);
                        m_SetLeefRendered.Remove(l_LeefForWhichParObjectRemoved);
                        m_SetLeefToProject.Add(l_LeefForWhichParObjectRemoved);
                    }
                    m_LeefToCache.Clear();

                    // Every projected leef is queued again too, so the whole scene is redrawn
                    // against the new tiles.
                    m_SetLeefToProject.AddRange(m_SetLeefProjected);

                    m_SetLeefProjected.Clear();

                    #region create cache

                    // The grid covers the leef extent grown by 0.1 times the MinLength of the
                    // previous covered box.
                    m_FattenedBoundingBoxWorld = m_LeefGIS.GetBoundingBox().Fat(m_FattenedBoundingBoxWorld.MinLength() * 0.1);

                    m_FattenedBoundingBoxWorldMaxY = (float)m_FattenedBoundingBoxWorld.Max.Y;

                    // Each tile count is the extent divided by SQUARE_SIZE, rounded, and at least
                    // 1: an extent of 94 by 3 gives 9 by 1 tiles, each about 10.44 wide and 3
                    // high.
                    int nbX = Convert.ToInt32(Math.Max(1, Math.Round((m_FattenedBoundingBoxWorld.Max.X - m_FattenedBoundingBoxWorld.Min.X) / SQUARE_SIZE)));

                    int nbY = Convert.ToInt32(Math.Max(1, Math.Round((m_FattenedBoundingBoxWorld.Max.Y - m_FattenedBoundingBoxWorld.Min.Y) / SQUARE_SIZE)));

                    TVector2D square = new TVector2D((m_FattenedBoundingBoxWorld.Max.X - m_FattenedBoundingBoxWorld.Min.X) * (1.0 / nbX),
                        (m_FattenedBoundingBoxWorld.Max.Y - m_FattenedBoundingBoxWorld.Min.Y) * (1.0 / nbY));

                    for (int i = 0; i < nbX; ++i)
                    {
                        for (int j = 0; j < nbY; ++j)
                        {
                            TBoundingBox2D l_TmpBox = new TBoundingBox2D(
                                new TVector2D(i * square.X + m_FattenedBoundingBoxWorld.Min.X,
                                    j * square.Y + m_FattenedBoundingBoxWorld.Min.Y),
                                    new TVector2D((i + 1) * square.X + m_FattenedBoundingBoxWorld.Min.X,
                                    (j + 1) * square.Y + m_FattenedBoundingBoxWorld.Min.Y));

                            // Each tile gets its own world mobile over its box. It is created at
                            // the scenery-cache z-index with the current debug flag, linked to
                            // this view and added to the tile tree.
                            TMobileWorld l_Mobile = new TMobileWorld(l_TmpBox, m_WorldSlave);

                            ILeefCanvasCache cache = m_FuncCreateLeefCanvasCacheOrNull(l_TmpBox, l_Mobile, THelperLeef.ZIndex(TLeefZIndex.CacheScenery), m_DebugCache);
                            cache.Link(this);
                            m_CacheGIS.Add(cache, l_TmpBox);
                        }
                    }
                    // Once the grid is built, the stored box is replaced by the leef extent grown
                    // by 1, and the next containment test uses that box.
                    m_FattenedBoundingBoxWorld = m_LeefGIS.GetBoundingBox().Fat(1);

                    m_FattenedBoundingBoxWorldMaxY = (float)m_FattenedBoundingBoxWorld.Max.Y;

                    #endregion
                }
            }

            {
                // The view box runs from the camera origin across the moving canvas size in world
                // units: an 800 by 600 canvas at scale 2 from (10, 20) gives (10, 20) to (410,
                // 320).
                TBoundingBox2D l_BoxScreen = new TBoundingBox2D(
                    m_Position2D.X,
                    m_Position2D.Y,
                    m_Position2D.X + m_CanvasMove.ActualWidth / m_Scale,
                    m_Position2D.Y + m_CanvasMove.ActualHeight / m_Scale);

                //if new camera bounding box is not equal to precedent
                if (!l_BoxScreen.IsEqual(m_BoundingBoxView))
                {
                    // A changed view queues every projected leef again, because overlap with the
                    // view box decides which leefs are on a canvas.
                    m_BoundingBoxView = l_BoxScreen;
                    m_SetLeefToProject.AddRange(m_SetLeefProjected);
                    m_SetLeefProjected.Clear();
                }

                // The sound engine gets the view box on every call, whether it changed or not.
                SoundEngine.SetBoundingBoxView(m_BoundingBoxView);
            }
        }

        /// <summary>
        /// Used when a leef reaches the plain-canvas path: it takes the leef out of its tiles and
        /// queues it for projection so it is drawn on a canvas instead; a leef with no tile entry
        /// is ignored.
        /// </summary>
        void RemoveLeefFromCache_IFN(TLeefCommon leef)
        {
            TList<ILeefCanvasCache> l_ListRender;

            if (m_LeefToCache.TryGetValue(leef, out l_ListRender))
            {
                foreach (ILeefCanvasCache canvasCache in l_ListRender)
                {
                    canvasCache.RemoveFromCache(leef);
                }
                m_SetLeefNotRendered.Add(leef);
                m_SetLeefRendered.Remove(leef);

                // Either way the leef ends up queued, and a projected leef also leaves the
                // projected set.
                if (m_SetLeefProjected.Contains(leef))
                {
                    m_SetLeefProjected.Remove(leef);
                    m_SetLeefToProject.Add(leef);
                }
                else
                {
                    m_SetLeefToProject.Add(leef);
                }
                m_LeefToCache.Remove(leef);
            }
        }

        /// <summary>
        /// Always projects and renders; only the first call after the leef was not rendered adds it
        /// to a canvas and, if it is volatile, to the per-frame set.
        /// </summary>
        void ProjectAndRenderLeef(TLeefCommon leef)
        {
            leef.Project(m_ProjectionMatrix, m_ProjectionMatrixF);
            if (m_SetLeefNotRendered.Contains(leef))
            {
                if (leef.IsBackground)
                {
                    leef.AddToCanvas(m_CanvasBackground);
                }
                else
                {
                    leef.AddToCanvas(m_CanvasMove);
                }
                m_SetLeefNotRendered.Remove(leef);
                m_SetLeefRendered.Add(leef);

                if (leef.IsVolatile)
                {
                    m_SetLeefVolatileRendered.Add(leef);
                }
            }
            leef.Render();
        }

        /// <summary>
        /// Raises Scale so the world covers the canvas in both directions, clamps the requested
        /// position to the world and flags the borders hit, then moves the camera there, or at most
        /// maxDistance toward it. Returns true only when the target was reached in this call.
        /// </summary>
        public bool AdjustPositionAndScale_IFN(TVector2D worldSize, TVector2D positionToSet, double maxDistance,
            out bool isLeftBorder, out bool isRightBorder, out bool isTopBorder, out bool isBottomBorder)
        {
            double canvasHeight = m_CanvasBackground.ActualHeight;
            double canvasWidth = m_CanvasBackground.ActualWidth;

            // With a 600-pixel canvas, a world height of 200 and scale 2, 400 < 600, so the scale
            // becomes 3; the width test that follows uses the updated scale.
            if (canvasHeight > Scale * worldSize.Y && canvasHeight > 0)
            {
                Scale = canvasHeight / worldSize.Y;
            }
            if (canvasWidth > Scale * worldSize.X && canvasWidth > 0)
            {
                Scale = canvasWidth / worldSize.X;
            }

            TVector2D position = positionToSet;
            // Largest top-left position that keeps the canvas inside the world. The border flags
            // come from separate tests, so left and right can both be true when the world exactly
            // fits the canvas.
            TVector2D maxPosition = new TVector2D(worldSize.X - canvasWidth / Scale, worldSize.Y - canvasHeight / Scale);

            if (position.X <= 0)
            {
                position.X = 0;
                isLeftBorder = true;
            }
            else
            {
                isLeftBorder = false;
            }

            if (position.Y <= 0)
            {
                position.Y = 0;
                isTopBorder = true;
            }
            else
            {
                isTopBorder = false;
            }

            if (position.X >= maxPosition.X)
            {
                position.X = maxPosition.X;
                isRightBorder = true;
            }
            else
            {
                isRightBorder = false;
            }

            if (position.Y >= maxPosition.Y)
            {
                position.Y = maxPosition.Y;
                isBottomBorder = true;
            }
            else
            {
                isBottomBorder = false;
            }

            // If the target is farther than maxDistance, the camera moves exactly maxDistance
            // toward it: from (0, 0) toward (30, 40) with maxDistance 10 it moves to (6, 8).
            if (THelperGeom.Distance2D(Position2D, position) > maxDistance)
            {
                TVector2D delta = position.Remove(Position2D);
                TVector2D direction = delta.Normalize();
                delta = direction.Multiply(maxDistance);
                Position2D = Position2D.Add(delta);
                return false;
            }

            Position2D = position;
            return true;
        }
    }
}
