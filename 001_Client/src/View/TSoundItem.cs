/*
 * A base for a playing sound whose volume factor depends on how far its source unit is from the
 * centre of the sound engine's view box. The camera factor starts at 1.
 * AdjustVolumeWithCameraPosition_IFN recomputes it, stores it and calls the subclass's
 * OnVolumeUpdated, and a sound without a unit is never adjusted. Subclasses provide the volume
 * handling and Stop.
 */
using System;
using System.Linq;
using Common;
using Common.Geom;
using Common.Helper;
using Common.Unit;

namespace Client.View
{
    public abstract class TSoundItem : TSuper
    {
        public readonly ISoundEngine SoundEngine;
        public readonly double InitialVolume;
        public readonly bool IsLooping;
        private double m_CameraVolume;
        public double CameraVolume
        {
            get
            {
                return m_CameraVolume;
            }
        }
        private TKillableRef<TUnit> m_UnitRef;
        public bool HasUnit
        {
            get
            {
                return (m_UnitRef != null);
            }
        }
        public TSoundItem(ISoundEngine soundEngine, double volume, bool isLooping, TUnit unitSourceOrNull)
        {
            IsLooping = isLooping;
            SoundEngine = soundEngine;
            InitialVolume = volume;
            m_CameraVolume = 1;
            if (unitSourceOrNull != null)
            {
                // A killable reference; when Get returns null the volume is left unchanged.
                m_UnitRef = new TKillableRef<TUnit>();
                m_UnitRef.Set(unitSourceOrNull);
            }
        }


        public abstract void OnVolumeUpdated();
        
        public void AdjustVolumeWithCameraPosition_IFN()
        {
            if (HasUnit && m_UnitRef.Get() != null)
            {
                TUnit unit = m_UnitRef.Get();

                // A paused world sets the factor to 0.
                if (unit.World.Scheduler.IsPaused)
                {
                    m_CameraVolume = 0;
                    OnVolumeUpdated();
                    return;
                }

                TBoundingBox2D boundingBoxView = SoundEngine.BoundingBoxView;
                if (!boundingBoxView.IsNull())
                {
                    TBoundingBox2D boundingBoxView2 = SoundEngine.BoundingBoxView;
                    if (boundingBoxView2.Contains(unit.Position2D))
                    {
                        double distance = THelperGeom.Distance2D(unit.Position2D, SoundEngine.BoundingBoxView.Center);
                        {
                            TBoundingBox2D boundingBoxView3 = SoundEngine.BoundingBoxView;
                            double maxLength = boundingBoxView3.MaxLength();
                            double minLength = SoundEngine.BoundingBoxView.MinLength();
                            // Half the box diagonal, which is the distance from the centre to a
                            // corner, so the factor runs from 1 at the centre to 0 at a corner.
                            // For a 60x80 view, maxDistance = 0.5*sqrt(6400+3600) = 50, and a unit
                            // 20 away gets 1-20/50 = 0.6.
                            double maxDistance = 0.5 * Math.Sqrt((maxLength * maxLength) + (minLength * minLength));
                            if (maxDistance > 0)
                            {
                                m_CameraVolume = (1 - (distance / maxDistance));
                                OnVolumeUpdated();
                                return;
                            }
                            else
                            {
                                m_CameraVolume = 0;
                                OnVolumeUpdated();
                                return;
                            }
                        }
                    }
                }
                // Reached when the view box is null or the unit lies outside it, so the factor
                // becomes 0.
                m_CameraVolume = 0;
                OnVolumeUpdated();
            }
        }


        public abstract void Stop();
    
    }
}
