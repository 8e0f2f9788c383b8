/*
 * Base class for the view's drawable leaves. Each leaf pairs a TMobile with a base z-index and,
 * once Link is called, with a TView that it reports bounding-box changes and removal to. Leaves
 * enter and leave a TCanvas through AddToCanvas and RemoveFromCanvas, which trigger the
 * visual-tree callbacks. Commands registered with RegisterWakeUp_IFN are woken each time the leaf
 * is added. The empty virtual setters let callers drive any leaf kind through one interface, with
 * subclasses overriding only what they draw.
 */
using System;
using System.Collections.Generic;
using Client.CommandRendering;
using Common.CommandBase;
using Common.Geom;

namespace Client.View
{
    public abstract class TLeefCommon : Common.Geom.TLeef
    {
        TView m_View;

        public TView View
        {
            get
            {
                return m_View;
            }
        }

        public TLeefCommon(Common.Geom.TMobile mobile, int zIndex)
            : base(mobile)
        {
            BasicZIndex = zIndex;
        }

        public readonly int BasicZIndex;

        TKillableList<TRuntimeCmd> m_WakeUpList;

        /// <summary>
        /// The list is created on the first registration, so leaves that never register a command
        /// carry no list. Entries are added through Add_IFN.
        /// </summary>
        public void RegisterWakeUp_IFN(TRuntimeCmd runtimeCmd)
        {
            if (m_WakeUpList == null)
            {
                m_WakeUpList = new TKillableList<TRuntimeCmd>();
            }

            m_WakeUpList.Add_IFN(runtimeCmd);
        }

        public virtual bool IsBackground
        {
            get
            {
                // Background means a base z-index under the THelperLeef threshold on a leaf that
                // is not volatile.
                return THelperLeef.IsBackGround(this.BasicZIndex) && !this.IsVolatile;
            }
        }

        /// <summary>
        /// The view is set first so that Remove and RecalcBoundingBox, which do nothing while View
        /// is null, start reporting to it. The mobile is also made to point back at this leaf.
        /// </summary>
        public void Link(TView view)
        {
            m_View = view;
            this.Mobile.LeefOrNull = this;
            m_View.AddLeef(this);
        }

        public override TSuper ViewAsSuper()
        {
            return m_View;
        }

        public override void Remove()
        {
            if (this.View != null)
            {
                this.View.RemoveLeef(this);
            }
        }

        public override void RecalcBoundingBox()
        {
            // The view is told about the new box only after the base class has recomputed it.
            base.RecalcBoundingBox();

            if (this.View != null)
            {
                this.View.SetDirty(this);
            }
        }


        public virtual void OnAddToVisualTree()
        {
            // Every registered command is woken on each addition to a canvas, not only on the
            // first one.
            if (m_WakeUpList != null)
            {
                foreach (TRuntimeCmd cmd in m_WakeUpList)
                {
                    cmd.WakeUp();
                }
            }
        }

        public virtual void OnRemoveFromVisualTree()
        {

        }


        public void AddToCanvas(TCanvas canvas)
        {
            // Any exception from Add or from the wake-up callback is swallowed and the method
            // simply returns. If Add throws, OnAddToVisualTree is not called.
            try
            {
                canvas.Add(this);
                this.OnAddToVisualTree();
            }
            catch (Exception) // Dirty... However most common reason : Can't add a UIElement when it already belongs to another tree
            {
                return;
            }
        }

        public void RemoveFromCanvas(TCanvas canvas)
        {
            bool result = canvas.Remove(this);
            // The removal callback runs only when the canvas reports that it actually held the
            // leaf.
            if (result == true)
            {
                this.OnRemoveFromVisualTree();
            }
        }

        /// <summary>
        /// When the mobile has a unit, the unit decides visibility. Otherwise a leaf with no
        /// people, a neutral people, or a people teamed with the world's own people counts as
        /// visible. Another people's leaf is visible only if the world's position check accepts its
        /// bounding box, and is invisible when no such check exists. A visible result must then
        /// also pass the on-screen check, unless the mobile has no world.
        /// </summary>
        protected bool CommonIsVisibleForPlayer()
        {
            bool isVisible;
            if (this.Mobile.Unit != null)
            {
                isVisible = this.Mobile.Unit.UnitClientData.IsVisibleForPlayer(true);
            }
            else
            {
                if (this.Mobile.People == null || this.Mobile.People.IsNeutral() == true || this.Mobile.People.IsTeamWith(this.Mobile.People.World.WorldClientData.People) == true)
                {
                    isVisible = true;
                }
                else if (this.Mobile.World.WorldClientData.IsPositionVisible != null)
                {
                    isVisible = this.Mobile.World.WorldClientData.IsPositionVisible.IsPositionVisible(m_BoundingBox);
                }
                else
                {
                    isVisible = false;
                }
                if (isVisible == true)
                {

                    isVisible = this.Mobile.World == null ||
                                this.Mobile.World.WorldClientData.IsInScreen.IsInScreen(m_BoundingBox);
                }
            }

            return isVisible;


        }



        /// <summary>
        /// Caching is off by default. A subclass that returns true here must also override
        /// CloneForCache, which otherwise returns null.
        /// </summary>
        public virtual bool CanCloneForCache()
        {
            return false;
        }

        public virtual TLeefCommon CloneForCache()
        {
            return null;
        }

        public virtual void SetImageFromAnimationKey(TSuper animationComputer, DateTime now, Particle.TColorTransform colorTransform, Common.Geom.TColor color, int granularity, double opacity, out double waitingTimeInSeconds)
        {
            // -1 is the waiting time reported by leaves that do not animate.
            waitingTimeInSeconds = -1;
        }

        public virtual void SetImageFromAnimationKey(TSuper animationComputer, DateTime now, Common.Geom.TVector2D position2D, Common.Geom.TVector2D orientation2D, Particle.TColorTransform colorTransform, Common.Geom.TColor color, int granularity, double opacity, out double waitingTimeInSeconds)
        {
            waitingTimeInSeconds = -1;
        }

        public virtual void SetAnimation3D(string unity3DAnimationKey)
        {
            
        }

        public virtual void SetOpacity(double opacity)
        {
            
        }

        public virtual void SetImage(int imageId, Particle.TColorTransform colorTransform, Common.Geom.TColor peopleColor)
        {
            
        }

        public virtual void SetText(string text, Common.Geom.TColor color)
        {
        }

        public virtual bool DoNotRotate
        {
            get
            {
                return false;
            }
        }
    }

    public abstract class TLeefCommonWithElement<T> : TLeefCommon
    {
        public readonly T FrameworkElement;

        public TLeefCommonWithElement(TMobile mobile, T frameworkElement, int zIndex)
            : base(mobile, zIndex)
        {
            FrameworkElement = frameworkElement;
        }
    }


}
