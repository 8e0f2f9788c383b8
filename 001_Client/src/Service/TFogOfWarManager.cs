/*
 * Computes a fog-of-war overlay for the local player on a scheduler thread and publishes it to
 * registered pixel buffers. Each pass copies a base into a double buffer: the explored map, or a
 * fully clear map when muted. It then collects the player's team units from the world's vision
 * list and ray-traces each unit's sight polygon, three units at a time. Each unit clears the
 * pixels it sees and grays the rest of its vision disc. For the Black fog type, seen pixels are
 * then promoted to explored gray, and the explored map is sent out as a compressed
 * one-bit-per-pixel stream, the same format InitExplorerZone reads back. Per-unit caches and a
 * static table of pixel offsets let unchanged units skip the ray trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Rendering;
using Common;
using Common.Base;
using Common.Compress;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.Lib;
using Common.RayTrace;
using Common.RealTime;
using Common.Unit;
using Common.World;
using Client.Bitmap;

namespace Client.Service
{
    public class TFogOfWarManager : TSuper,IIsPositionVisible
    {
           /// <summary>
           /// IsPositionVisible treats COLOR_ZERO as visible, and the explored map uses COLOR_GRAY
           /// for explored and COLOR_BLACK for unexplored pixels.
           /// </summary>
           public static uint COLOR_ZERO = THelperColor.ColorToUInt(TColor.FromArgb(0, 0, 0,0));
        public static   uint COLOR_GRAY = THelperColor.ColorToUInt(TColor.FromArgb(140, 0, 0, 0));
        public static uint COLOR_GRAY_LIGHT = THelperColor.ColorToUInt(TColor.FromArgb(100, 0, 0, 0));
        public static uint COLOR_BLACK = THelperColor.ColorToUInt(TColor.FromArgb(255, 0, 0, 0));
        /// <summary>
        /// ThreadProc returns this value after a full pass and returns 2 instead when it skips a
        /// pass because a buffer is still dirty.
        /// </summary>
        public const int FOG_OF_WAR_GRANULARITY = 200;
        /// <summary>
        /// Mirrors IsMuted: while muted, each pass publishes the all-clear map.
        /// </summary>
        public bool IsAllVisibleForPlayer
        {
            get
            {
                return IsMuted;
            }
        }

        private EFogOfWarType m_FogOfWarType;
        private TList<byte> m_ByteList;
        private TImagePixelDoubleBuffer m_ImagePixelDoubleBuffer;
        /// <summary>
        /// One entry per fog pixel, kept across passes; in the Black type a pixel only ever moves
        /// from COLOR_BLACK to COLOR_GRAY during a pass.
        /// </summary>
        private uint[] m_ExploredMap;
        private uint[] m_NoFOWMap;
        private OnExploredZoneChanged m_OnExploredZoneChanged;
        private bool m_IsChanged;
        /// <summary>
        /// Shared by all managers and by the ray-trace futures, so GetFogOfWarItemArray locks it
        /// around lookup and insertion.
        /// </summary>
        private static TDictionary<TString, TFogOfWarItem[]> m_Dico = new TDictionary<TString, TFogOfWarItem[]>(); 

        private TThreadHandle m_ThreadHandle;
        private TWorld m_WorldSlave;
        private TList<TImagePixelBuffer> m_TargetImagePixelBufferList;

        private readonly ILog Logger;

        /// <summary>
        /// One entry per team unit currently in the vision list; entries for other units are
        /// dropped on each pass.
        /// </summary>
        private TDictionary<TUnit, TFogOfWarCache> m_Cache;

        /// <summary>
        /// There are three separate spaces so that up to three ray traces can run at once without
        /// sharing the space that PrepareRestrictedCollisionSpace fills.
        /// </summary>
        private IGIS_F<TPolygon2D_F> m_RestrictedCollisionSpace1;
        private IGIS_F<TPolygon2D_F> m_RestrictedCollisionSpace2;
        private IGIS_F<TPolygon2D_F> m_RestrictedCollisionSpace3;

        public bool IsMuted;

        /// <summary>
        /// Refilled and cleared on every non-muted pass and kept as a field, so its storage is
        /// reused.
        /// </summary>
        private TList<TUnit> m_UnitListToDo;

        public TFogOfWarManager( TWorld worldSlave, int sizeX, int sizeY,ILog log, EFogOfWarType fogOfWarType)
        {
            m_UnitListToDo = new TList<TUnit>();
            m_RestrictedCollisionSpace1 = new TBoundingBox2DTree_F<TPolygon2D_F>(0.1f);
            m_RestrictedCollisionSpace2 = new TBoundingBox2DTree_F<TPolygon2D_F>(0.1f);
            m_RestrictedCollisionSpace3 = new TBoundingBox2DTree_F<TPolygon2D_F>(0.1f);
            m_ByteList = new TList<byte>();
            m_Cache = new TDictionary<TUnit, TFogOfWarCache>();
            m_FogOfWarType = fogOfWarType;
            m_WorldSlave = worldSlave;
            m_ImagePixelDoubleBuffer = new TImagePixelDoubleBuffer(sizeX,sizeY);
            // Both maps have one entry per image pixel, so they copy straight into the double
            // buffer.
            m_NoFOWMap = new uint[sizeX * sizeY];

            for (int i = 0; i < sizeX * sizeY; i++)
            {
                m_NoFOWMap[i] = COLOR_ZERO;
            }

            m_ExploredMap = new uint[sizeX * sizeY];

            // The Grey type starts fully explored and the Black type fully hidden; any other type
            // leaves the array at default zeros.
            if (m_FogOfWarType == EFogOfWarType.Grey)
            {
                for (int i = 0; i < sizeX * sizeY; i++)
                {
                    m_ExploredMap[i] = COLOR_GRAY;
                }
            }
            else if (m_FogOfWarType == EFogOfWarType.Black)
            {
                for (int i = 0; i < sizeX * sizeY; i++)
                {
                    m_ExploredMap[i] = COLOR_BLACK;
                }
            }

         

            m_TargetImagePixelBufferList = new TList<TImagePixelBuffer>();
            Logger = log;
        }

        public void InitExplorerZone(OnExploredZoneChanged onExploredZoneChanged,byte[] exploredZoneCompressedDataOrNull)
        {
            // The callback receives each new compressed explored map; with null data the map keeps
            // its constructor fill.
            m_OnExploredZoneChanged = onExploredZoneChanged;
            TCompressor t = new TCompressor();
            if (exploredZoneCompressedDataOrNull != null)
            {
                byte[] b = t.DeCompress(exploredZoneCompressedDataOrNull);
                TBitStreamReader bitStream = new TBitStreamReader(b);
                for (int i = 0; i < m_ExploredMap.Length; i++)
                {
                    // One bit per pixel in array order: a set bit means explored (gray), while a
                    // clear bit or the end of the stream means unexplored (black). This overwrites
                    // the fill even for the Grey type.
                    bool bit = (!bitStream.EndOfStream) && (bitStream.ReadBit());
                    if (bit)
                    {
                        m_ExploredMap[i] = COLOR_GRAY;
                    }
                    else
                    {
                        m_ExploredMap[i] = COLOR_BLACK;
                    }
                }
            }
        }

        public void AddTarget(TImagePixelBuffer imagePixelBuffer)
        {
            // The target is filled black, so it shows nothing until the first pass pushes a frame;
            // the first target added is the one IsPositionVisible reads.
            for (int i = 0; i < imagePixelBuffer.PixelHeight; i++)
            {
                for (int j = 0; j < imagePixelBuffer.PixelWidth; j++)
                {
                    imagePixelBuffer.SetPixel(j, i,  COLOR_BLACK);
                }
            }
        
            m_TargetImagePixelBufferList.Add(imagePixelBuffer);
        }

        public void Start()
        {
            // ThreadProc runs on a scheduler thread named after the world.
            m_ThreadHandle = TThreadScheduler.GetSingleton().CreateThread(m_WorldSlave.Name + " FogOfWarManager", ThreadProc);
            m_ThreadHandle.Start();
        }

        public void Stop()
        {
            // Requires a prior Start; the handle is cleared afterwards, so Start must run again
            // before another Stop.
            m_ThreadHandle.AskShutdown();
            m_ThreadHandle.Join();
            m_ThreadHandle = null;
        }

        

        private void FOWCalculationNeededUnitList(TList<TUnit> unitList)
        {
            try
            {
                // The vision list is read under the world reader lock; exceptions are logged and
                // the lock is released in finally.
                m_WorldSlave.WorldReaderWriterLock.AcquireReaderLock();

                if (m_WorldSlave.WorldClientData.VisionUnitList.Count > 0)
                {
                    TPeople people = m_WorldSlave.GetPeopleFromId(m_WorldSlave.WorldClientData.PeopleId);
                    foreach (TUnit unit in m_WorldSlave.WorldClientData.VisionUnitList)
                    {
                        // Only units on the local people's team give vision, and each one gets a
                        // cache the first time it is seen.
                        if (unit.People.IsTeamWith(people))
                        {
                            unitList.Add(unit);

                            if (!m_Cache.ContainsKey(unit))
                            {
                                m_Cache[unit] = new TFogOfWarCache(unit);
                            }
                        }
                    }
                }

                // Stale cache keys are collected first and removed afterwards, because the key
                // collection is being enumerated; an empty vision list therefore drops every
                // cache.
                TListStruct10<TUnit> alien = new TListStruct10<TUnit>();

                foreach (TUnit unit in m_Cache.Keys)
                {
                    if (!unitList.Contains(unit))
                    {
                        alien.Add(unit);
                    }
                }

                for (int i = 0; i < alien.Count; i++)
                {
                    m_Cache.Remove(alien[i]);
                }
            }
            catch (Exception e)
            {
                m_WorldSlave.LogException(e, () => "TFogOfWarManager.FOWCalculationNeededUnitList");
            }
            finally
            {
                m_WorldSlave.WorldReaderWriterLock.ReleaseReaderLock();
            }
           
        }

        private void CalculateFOWForOneUnitIfNotKilled(TUnit unit1,TUnit unit2,TUnit unit3)
        {
            try
            {
                m_WorldSlave.WorldReaderWriterLock.AcquireReaderLock();
                // unit2 and unit3 run as scheduler futures while unit1 runs on this thread, each
                // with its own restricted collision space; null or killed units are skipped.
                TFuture<int> future2 = null;
                if ((unit2 != null) && !unit2.Killed)
                {
                    future2 = TThreadScheduler.GetSingleton().CreateFuture<int>("FogOfWar", () =>
                    {
                        try
                        {
                            TPerf.Start("FOWRayTrace");
                            CalculateRayTraceFogOfWar(unit2, unit2.World.WorldClientData.RayTracer, m_RestrictedCollisionSpace2);
                            TPerf.Stop("FOWRayTrace");
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e, () => "TFogOfWarManager.CalculateFOWForOneUnitIfNotKilled");
                        }
                        return 0;
                    });  
                }
                TFuture<int> future3 = null;
                if ((unit3 != null) && !unit3.Killed)
                {
                    future3 = TThreadScheduler.GetSingleton().CreateFuture<int>("FogOfWar", () =>
                    {
                        try
                        {
                            TPerf.Start("FOWRayTrace");
                            CalculateRayTraceFogOfWar(unit3, unit3.World.WorldClientData.RayTracer, m_RestrictedCollisionSpace3);
                            TPerf.Stop("FOWRayTrace");
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e, () => "TFogOfWarManager.CalculateFOWForOneUnitIfNotKilled");
                        }
                        return 0;
                    });
                }
                if (!unit1.Killed)
                {
                    TPerf.Start("FOWRayTrace");
                    CalculateRayTraceFogOfWar(unit1, unit1.World.WorldClientData.RayTracer, m_RestrictedCollisionSpace1);
                    TPerf.Stop("FOWRayTrace");
                }
                // The future values are read here, after unit1's trace and before the reader lock
                // is released in finally.
                if (future2 != null)
                {
                    int  toto = future2;
                }
                if (future3 != null)
                {
                    int toto = future3;
                }
            }
            catch (Exception e)
            {
                // Thread aborts are excluded from the world log.
                if (!(e is System.Threading.ThreadAbortException))
                {
                   m_WorldSlave.LogException(e, () => "TFogOfWarManager.CalculateFOWForOneUnitIfNotKilled");
                }
            }
            finally
            {
                m_WorldSlave.WorldReaderWriterLock.ReleaseReaderLock();
            }
            
        }

        private int ThreadProc()
        {

            // While the working buffer or any target is still marked dirty, the pass is skipped.
            if (m_ImagePixelDoubleBuffer.IsDirty(m_TargetImagePixelBufferList))
            {
                return 2;
            }

            if (m_WorldSlave.Size.X > 0 && m_WorldSlave.Size.Y > 0)
            {
                if (IsMuted)
                {
                    m_ImagePixelDoubleBuffer.SetPixelArray(m_NoFOWMap);
                    m_ImagePixelDoubleBuffer.Switch(m_TargetImagePixelBufferList);
                }
                else
                {
                    // The explored map is the base of every pass, and units only clear or gray
                    // pixels on top of it, so the earlier frame carries over only through the
                    // explored map and the caches.
                    m_ImagePixelDoubleBuffer.SetPixelArray(m_ExploredMap);
                    FOWCalculationNeededUnitList(m_UnitListToDo);
                    // Units are taken three at a time: with 7 units the batches are (0,1,2),
                    // (3,4,5) and (6,null,null).
                    for (int i = 0;i < m_UnitListToDo.Count;)
                    {
                        TUnit unitScanning = m_UnitListToDo[i];
                        TUnit unitScanning2 = null;
                        TUnit unitScanning3 = null;
                        if (i + 1 < m_UnitListToDo.Count)
                        {
                            unitScanning2 = m_UnitListToDo[i + 1];
                        }
                        if (i + 2 < m_UnitListToDo.Count)
                        {
                            unitScanning3 = m_UnitListToDo[i + 2];
                        }
                        i+=3;
                        CalculateFOWForOneUnitIfNotKilled(unitScanning, unitScanning2, unitScanning3);
                    }
                    m_UnitListToDo.Clear();

                    ///////////////////////////////////
                    /// EXPLORED MAP
                    ////////////////////////////////////
                    if (m_FogOfWarType == EFogOfWarType.Black)
                    {
                        // Any pixel that a unit left non-black in this pass becomes explored;
                        // m_IsChanged stays set until a callback exists and the map has been sent.
                        for (int i = 0; i < m_ExploredMap.Length; i++)
                        {
                            if (m_ImagePixelDoubleBuffer.Pixels[i] != COLOR_BLACK && m_ExploredMap[i] != COLOR_GRAY)
                            {
                                m_ExploredMap[i] = COLOR_GRAY;
                                m_IsChanged = true;
                            }
                        }

                        if (m_IsChanged && m_OnExploredZoneChanged != null)
                        {
                            m_IsChanged = false;
                            TBitStreamWriter bitStream = new TBitStreamWriter(m_ByteList);
                            // Uses the same bit order and meaning that InitExplorerZone reads:
                            // false for black, true for any other color.
                            for (int i = 0; i < m_ExploredMap.Length; i++)
                            {
                                uint c = m_ExploredMap[i];
                                if (c == COLOR_BLACK)
                                {
                                    bitStream.WriteBit(false);
                                }
                                else
                                {
                                    bitStream.WriteBit(true);
                                }
                            }
                            byte[] b;
                            int loc;
                            bitStream.ToArray(out b, out loc);
                            TCompressor t = new TCompressor();
                            byte[] b2 = t.Compress(b);
                            m_OnExploredZoneChanged(b2);
                            m_ByteList.Clear();
                        }

                    }

                    // Pushes the frame only when it is marked dirty; the SetPixelArray call above
                    // always marks it.
                    m_ImagePixelDoubleBuffer.Switch(m_TargetImagePixelBufferList);
                }
            }
            else
            {
                // A world with no size resets the targets instead of drawing.
                foreach (TImagePixelBuffer imagePixelBuffer in m_TargetImagePixelBufferList)
                {
                    imagePixelBuffer.Reset();
                }
            } 

            return TFogOfWarManager.FOG_OF_WAR_GRANULARITY;
        }

        private int AdjustX(int x)
        {
            // Clamps to a valid column: with a width of 256, -5 gives 0 and 300 gives 255.
            return Math.Min(m_ImagePixelDoubleBuffer.PixelWidth - 1, Math.Max(0, x));
        }

        private int AdjustY(int y)
        {
            return Math.Min(m_ImagePixelDoubleBuffer.PixelHeight - 1 , Math.Max(0, y)); 
        }

        private int GetX(double x)
        {
            // Maps a world coordinate or a world length to pixels as floor(width * x /
            // worldWidth). With a width of 256 and a 1024-wide world, x = 100 gives 25 and a
            // radius of 50 gives 12.
            double tmp = Math.Floor(((m_ImagePixelDoubleBuffer.PixelWidth * x) / m_WorldSlave.Size.X));
            return Convert.ToInt32(tmp);
        }

        private int GetY(double y)
        {
            double tmp = Math.Floor(((m_ImagePixelDoubleBuffer.PixelHeight * y) / m_WorldSlave.Size.Y));
            return Convert.ToInt32(tmp);
        }

        private void CalculateRayTraceFogOfWar(TUnit unit,TRayTracer rayTracer,IGIS_F<TPolygon2D_F> restrictedCollisionSpace)
        {
            bool isInitialized;
            // When isInitialized is false, the star is built from unobstructed rays.
            double visionRadius = unit.UnitType.RetrieveVisionRadius(unit,out isInitialized);
            int xi = GetX(unit.Position2D.X);
            int yi = GetY(unit.Position2D.Y);

            // The vision radius in pixels on each axis, which is the half-size of the area painted
            // around the unit.
            int halfX = GetX(visionRadius);
            int halfY = GetY(visionRadius);

            TFogOfWarCache cache = m_Cache[unit];

            // The cache is reused only if the unit has the same position and radius it had when
            // the cache was filled, and the ray tracer marks no vision-space change in the grown
            // box for the current second (UTC ticks divided by 10^7).
            bool needCalculation = cache.IsEmpty() || cache.IsNotValid(unit.Position2D, visionRadius);

            if (!needCalculation)
            {
                lock (rayTracer.VisionSpaceChangeGIS)
                {
                    needCalculation = rayTracer.VisionSpaceChangeGIS.IsMarked(unit.BoundingBox().Grow(visionRadius), (DateTime.UtcNow.Ticks) / 10000000);
                }
            }

            if (needCalculation)
            {
                // Keeps the array, resets the count and records the new position and radius.
                cache.Clear(unit.Position2D, visionRadius);

                ///////////////////////////////////
                /// CALCULATE CONVEX STAR
                ////////////////////////////////////
                TPerf.Start("FOW_CalculateConvexStar");
                // fixeUnit is the number of world units per pixel on the finer axis, and the angle
                // step puts neighbouring rays about two pixels apart at the vision edge. With a
                // 1024 world over 256 pixels, GetX(1000) = 250 and fixeUnit = 4; a radius of 80
                // then gives degree 0.1 and nbSteps = ceil(62.83) = 63 rays.
                double fixeUnit = 1000.0 / Math.Max(GetX(1000.0), GetY(1000.0));
                double degree = 2 * fixeUnit / visionRadius;
                double nbSteps = Math.Ceiling(2 * Math.PI / degree);
                int nbStepsINT = Convert.ToInt32(nbSteps);
                TConvexStarPolygon2D convexStar = new TConvexStarPolygon2D(unit.Position2D, nbStepsINT);
                // A rotation by one step: v starts at (radius, 0) and is turned once per ray, so
                // together the rays cover the full circle.
                TMatrix2D_F tmp =TMatrix2D_F.CreateRotate(Convert.ToSingle((2 * Math.PI / nbSteps)));
                TVector2D_F v = new TVector2D_F((float)visionRadius,0);
                TVector2D_F center = unit.Position2D;

                // Fills this call's restricted space with the obstacles inside the vision box; the
                // space is cleared after the rays, so the next use starts empty.
                rayTracer.PrepareRestrictedCollisionSpace(restrictedCollisionSpace,new TBoundingBox2D_F(center).Grow((float)visionRadius));

                float oneOverVisionRadius = 1 / (float)visionRadius;
                for (int i = 0; i < nbStepsINT; i++)
                {
                    TVector2D_F targetIdeal = center.Add(v);
                    TVector2D_F target;
                    // Without initialization each ray reaches its full length. Otherwise a true
                    // result from IsPointCanSeePoint keeps the full length, and a false one keeps
                    // the out value as the ray's end.
                    if (!isInitialized)
                    {
                        target = targetIdeal;
                    }
                    else if (rayTracer.IsPointCanSeePoint(unit, center, targetIdeal,v.Multiply(oneOverVisionRadius),restrictedCollisionSpace,out target))
                    {
                        target = targetIdeal; 
                    }
                    // A ray ending at the unit's own position adds no point.
                    if (!target.IsEqual(center))
                    {
                        convexStar.AddPoint(target);
                    }
                    v = tmp.Multiply(v);
                }

                convexStar.SortByAngle();
                restrictedCollisionSpace.Clear();

                TPerf.Stop("FOW_CalculateConvexStar");
                ///////////////////////////////////
                /// CALCULATE FOW
                ////////////////////////////////////
               
                if (convexStar.Count > 0)
                {

                    // Reached only with a non-empty star; with an empty one the cache stays empty,
                    // so nothing is painted and the next pass recalculates.
                    TPerf.Start("FOW_CalculateCache");
                   
                    AdjustX(xi - halfX);
                    AdjustY(yi - halfY);
                    AdjustX(xi + halfX);
                    AdjustY(yi + halfY);

                    // World units per pixel on each axis.
                    float unitX = Convert.ToSingle(m_WorldSlave.Size.X) / m_ImagePixelDoubleBuffer.PixelWidth;
                    float unitY = Convert.ToSingle(m_WorldSlave.Size.Y) / m_ImagePixelDoubleBuffer.PixelHeight;

                    TVector2D_F v2 = convexStar.Center;
                    TVector2D_F vCenterCalcul = v2.Inverse();

                    // The world position of the unit pixel's corner; adding an item's world offset
                    // gives the sample point for that pixel.
                    TVector2D_F vXYMinimale = new TVector2D_F(xi * unitX, yi * unitY);
                    // The offsets cover a disc of the vision radius, and those flagged from
                    // FreeRadiusSquared are visible without an angle test.
                    TFogOfWarItem[] items = GetFogOfWarItemArray(halfX, halfY,convexStar.FreeRadiusSquared);

                    foreach (TFogOfWarItem item in items)
                    {
                        int x = xi + item.X;
                        int y = yi + item.Y;
                        // Offsets that fall off the image are skipped, so a unit near the edge
                        // paints a partial disc.
                        if (IsInside(x,y))
                        {
                            if (item.IsInFreeRadius)
                            {
                                cache.AddZero(x, y);
                            }
                            else
                            {
                                TVector2D_F tmpV = vXYMinimale.Add(item.V);
                                // The unit's own pixel is always visible.
                                if (x == xi && y == yi)
                                {
                                    cache.AddZero(x, y);
                                }
                                else if (convexStar.IsInside_DoNotUseFreeRadius(tmpV, tmpV.Add(vCenterCalcul).Angle()))
                                {
                                    cache.AddZero(x, y);
                                }
                                else
                                {
                                    // Inside the disc but outside the star, so the pixel is
                                    // painted gray.
                                    cache.AddGray(x, y);
                                }
                            }
                        }
                    }

                    TPerf.Stop("FOW_CalculateCache");

                }
            }

            // The cache is replayed on every pass, recalculated or not, because the buffer was
            // reset from the explored map.
            if (!cache.IsEmpty())
            {
                TPerf.Start("FOW_SetPixelFromCache");
                for (int j = 0; j < cache.Count; j++)
                {
                    TTripletStruct<int, int, uint> item = cache.PointList[j];

                    if (item.Third == COLOR_ZERO)
                    {
                        m_ImagePixelDoubleBuffer.SetPixel(item.First, item.Second, COLOR_ZERO);
                    }
                    else
                    {
                        // Gray never overwrites COLOR_ZERO, so a pixel cleared by any unit stays
                        // clear whatever order the units are painted in.
                        m_ImagePixelDoubleBuffer.SetPixelIfPixelIsNot(item.First, item.Second, COLOR_GRAY, COLOR_ZERO);
                    }
                }
                TPerf.Stop("FOW_SetPixelFromCache");
            }
        }

        private bool IsInside(int x, int y)
        {
            return (x >= 0 && x < m_ImagePixelDoubleBuffer.PixelWidth && y >= 0 && y < m_ImagePixelDoubleBuffer.PixelHeight);
        }

        private TFogOfWarItem[] GetFogOfWarItemArray(int radiusX, int radiusY,float freeRadiusSquared)
        {
            // Returns the pixel offsets inside a disc, cached by radius, free radius and scale.
            float unitX = Convert.ToSingle(m_WorldSlave.Size.X) / m_ImagePixelDoubleBuffer.PixelWidth;
            float unitY = Convert.ToSingle(m_WorldSlave.Size.Y) / m_ImagePixelDoubleBuffer.PixelHeight;
            // The offsets are in world units, so the world-to-pixel scale is part of the key.
            string key = radiusX + "_" + radiusY + "_" + Convert.ToInt32(Math.Floor(freeRadiusSquared)) + "_" + unitX + "_" + unitY;
            TFogOfWarItem[] fogOfWarItemArray;
            lock (m_Dico)
            {
                if (!m_Dico.TryGetValue(key, out fogOfWarItemArray))
                {
                    // The disc radius in world units is the larger axis extent. With radiusX =
                    // radiusY = 2 and 4 world units per pixel, max is 8: offset (2,0), at distance
                    // squared 64, is kept, while (2,2), at 128, is dropped.
                    float max = (float)Math.Max(radiusX * unitX, radiusY * unitY);
                    float maxSquared = max * max;
                    TList<TFogOfWarItem> listFogOfWarItem = new TList<TFogOfWarItem>();
                    for (int x = -radiusX; x <= radiusX; x++)
                    {
                        for (int y = -radiusY; y <= radiusY; y++)
                        {
                            TVector2D_F v = new TVector2D_F(x * unitX, y * unitY);
                            if (maxSquared >= v.NormeSquared())
                            {
                                TFogOfWarItem fogOfWarItem = new TFogOfWarItem(x, y, v, v.NormeSquared() <= freeRadiusSquared);
                                listFogOfWarItem.Add(fogOfWarItem);
                            }
                        }
                    }
                    fogOfWarItemArray = listFogOfWarItem.ToArray();
                    m_Dico[key] = fogOfWarItemArray;
                }
            }
            return fogOfWarItemArray;
        }

        public bool IsPositionVisible(TVector2D  position)
        {
            int x = AdjustX(GetX(position.X));
            int y = AdjustY(GetY(position.Y));
            // Reads the first target, the last frame pushed, not the working buffer; AddTarget
            // must have been called first.
            return (m_ImagePixelDoubleBuffer.GetSentPixel(x, y, m_TargetImagePixelBufferList) == COLOR_ZERO);
        }

        public bool IsPositionVisible(TBoundingBox2D boundingBox)
        {
            // The box counts as visible if any corner or its centre maps to a clear pixel.
            return (IsPositionVisible(boundingBox.NorthEast) || IsPositionVisible(boundingBox.NorthWest) || IsPositionVisible(boundingBox.SouthEast) || IsPositionVisible(boundingBox.SouthWest) || IsPositionVisible(boundingBox.Center));
        }

        public void ClearCache()
        {
            // Every unit recalculates on its next pass, after FOWCalculationNeededUnitList
            // recreates its cache.
            m_Cache.Clear();
        }
    }

    /// <summary>
    /// One precomputed offset: X and Y in pixels, V the same offset in world units, SquaredRadius
    /// the pixel-space x² + y², and whether V lies inside the free radius.
    /// </summary>
    public struct TFogOfWarItem
    {
        public readonly int X;
        public readonly int Y;
        public readonly TVector2D_F V;
        public readonly float SquaredRadius;
        public readonly bool IsInFreeRadius;
        public TFogOfWarItem(int x, int y, TVector2D_F v,bool isInFreeRadius)
        {
            Y = y;
            X = x;
            V = v;
            SquaredRadius = x * x + y * y;
            IsInFreeRadius = isInFreeRadius;
        }
    }

    /// <summary>
    /// The pixels a unit last painted, stored as (x, y, color) triplets, together with the position
    /// and radius they were computed for. Only the first Count entries of PointList are valid.
    /// </summary>
    internal class TFogOfWarCache : TSuper
    {
        private TUnit m_Unit;
        private TVector2D m_Position;
        private double m_Radius;
        private TTripletStruct<int, int, uint>[] m_PointList;
        public TTripletStruct<int, int, uint>[] PointList
        {
          get
          {
              return m_PointList;
          }
        }
        private int m_Count;
        public int Count
        {
           get
            {
                return m_Count;
            }
        }
        internal TFogOfWarCache(TUnit unit)
        {
            m_Unit = unit;
            m_PointList = null;
            // A sentinel position and radius; the zero count on its own already forces the first
            // calculation.
            m_Position = new TVector2D(-1,-1);
            m_Radius = -1;
            m_Count = 0;
        }

        
        internal bool IsEmpty()
        {
            return (m_Count == 0);
        }

        internal bool IsNotValid(TVector2D position,double radius)
        {
             // An exact comparison, so any movement or radius change invalidates the cache.
             return (m_Radius != radius || !position.IsEqual(m_Position));
        }

        internal void Clear(TVector2D position,double radius)
        {
            m_Position = position;
            m_Radius = radius;
            m_Count = 0;
        }

        private void Grow_IFN()
        {
            // The array grows in steps of 1000 and copies the old entries; holding 2500 points
            // takes arrays of 1000, then 2000, then 3000.
            if (m_PointList == null)
            {
                m_PointList = new TTripletStruct<int, int,uint>[1000];
            }
            else if (m_PointList.Length == m_Count)
            {
                TTripletStruct<int, int,uint>[] newArrayX = new TTripletStruct<int, int,uint>[m_PointList.Length + 1000];
                for (int i = 0; i < m_PointList.Length; i++)
                {
                    newArrayX[i] = m_PointList[i];
                }
                m_PointList = newArrayX;
            }
        }

        internal void AddZero(int x, int y)
        {
            Grow_IFN();
            m_PointList[m_Count] = new TTripletStruct<int, int, uint>(x, y, TFogOfWarManager.COLOR_ZERO);
            m_Count++;
        }
        internal void AddGray(int x, int y)
        {
            Grow_IFN();
            m_PointList[m_Count] = new TTripletStruct<int, int,uint>(x, y,TFogOfWarManager.COLOR_GRAY);
            m_Count++;
        }
    }
}
