/*
 * Standard leaf that wraps one framework element and places it from the mobile's matrices.
 * VirtualRecalcBoundingBox maps a unit square into world space. Project, which must run before
 * Render, computes the projected centre, size, angle, and a z-index that grows with projected Y.
 * Render pushes those values to the element through the abstract setters, but only when one of
 * them or a mirroring flag has changed since the previous Render.
 */
using Client.CommandRendering;
using Common.CommandBase;
using Common.Geom;

namespace Client.View
{
    public abstract class TLeefCommonWithElementStd<T> : TLeefCommonWithElement<T>
    {
        public readonly TBoundingBox2D DefaultBoundingBox;

        TVector2D_F m_PositionProjected;
        TVector2D_F m_SizeProjected;

        float m_Angle;
        int m_ZIndex;

        public TVector2D_F PositionProjected
        {
            get
            {
                return m_PositionProjected;
            }
        }
        public TVector2D_F SizeProjected
        {
            get
            {
                return m_SizeProjected;
            }
        }

        protected float Angle
        {
            get
            {
                return m_Angle;
            }
        }

        protected int ZIndex
        {
            get
            {
                return m_ZIndex;
            }
        }

        public TLeefCommonWithElementStd(TMobile mobile, T frameworkElement, int zIndex)
            : base(mobile, frameworkElement, zIndex)
        {
            // A unit square centred on the mobile's origin, so the mobile's local-to-world matrix
            // alone sets the leaf's world size.
            DefaultBoundingBox = new TBoundingBox2D(new TVector2D(-0.5, -0.5), new TVector2D(0.5, 0.5));
        }

        public override void VirtualRecalcBoundingBox()
        {
            // All four corners are transformed and merged, so a rotated square still yields an
            // enclosing axis-aligned box.
            m_BoundingBox = new TBoundingBox2D(this.Mobile.MatrixLocalToWorld.Multiply(DefaultBoundingBox.Min));
            m_BoundingBox = m_BoundingBox.Grow(this.Mobile.MatrixLocalToWorld.Multiply(DefaultBoundingBox.Max));
            m_BoundingBox = m_BoundingBox.Grow(this.Mobile.MatrixLocalToWorld.Multiply(DefaultBoundingBox.MaxXMinY));
            m_BoundingBox = m_BoundingBox.Grow(this.Mobile.MatrixLocalToWorld.Multiply(DefaultBoundingBox.MinXMaxY));
        }

        public override void Project(TMatrix2D projectionMatrix, TMatrix2D_F projectionMatrixF)
        {
            TMatrix2D_F info = (TMatrix2D_F)this.Mobile.MatrixLocalToWorld;
            TVector2D_F translateVectorProjected = info.ExtractTranslate();
            m_PositionProjected = projectionMatrixF.Multiply(translateVectorProjected);

            m_Angle = info.ExtractRotate();
            float angleProjection = projectionMatrixF.ExtractRotate();
            // With no rotation in either matrix, the size is the product of the diagonal scale
            // terms. For example, local scale 3 and projection scale 2 give 6.
            if (m_Angle == 0 && angleProjection == 0)
            {
                m_SizeProjected.X = info.L1C1 * projectionMatrixF.L1C1;
                m_SizeProjected.Y = info.L2C2 * projectionMatrixF.L2C2;
                // Mirroring gives negative scale; size takes its magnitude and mirroring is read
                // from the symmetry flags instead.
                if (m_SizeProjected.X < 0)
                {
                    m_SizeProjected.X = -m_SizeProjected.X;
                }
                if (m_SizeProjected.Y < 0)
                {
                    m_SizeProjected.Y = -m_SizeProjected.Y;
                }
            }
            else
            {
                // Otherwise the scale is extracted from the combined matrix, and negative results
                // are clamped to zero.
                TVector2D_F size = info.Multiply(projectionMatrixF).ExtractScaleVector();
                m_SizeProjected.X = size.X;
                m_SizeProjected.Y = size.Y;
                if (m_SizeProjected.X < 0)
                {
                    m_SizeProjected.X = 0;
                }
                if (m_SizeProjected.Y < 0)
                {
                    m_SizeProjected.Y = 0;
                }
            }

            m_ZIndex = this.BasicZIndex;
            // A zero base index is left unchanged. Any other index gains an offset from the
            // projected Y of the centre plus half the height, so within a layer a leaf with a
            // larger Y draws over one with a smaller Y.
            if (m_ZIndex != 0)
            {
                float realYZIndex = this.PositionProjected.Y + 0.5f * this.SizeProjected.Y;
                if (float.IsNaN(realYZIndex) == false)
                {
                    if (this.View != null && this.View.FattenedBoundingBoxWorldMaxY > 0 && this.View.ScaleF > 0)
                    {
                        // With a known view extent, the offset is scaled so that the view's
                        // fattened max Y maps to 25000. For example, max Y 100 at scale 2 with a
                        // lower edge at 100 gives 12500. Without a known extent the offset is
                        // clamped to ±5000, and a NaN position adds nothing.
                        realYZIndex = 25000 * (realYZIndex / (this.View.FattenedBoundingBoxWorldMaxY * this.View.ScaleF));
                    }
                    else
                    {
                        if (realYZIndex > 5000)
                        {
                            realYZIndex = 5000;
                        }

                        if (realYZIndex < -5000)
                        {
                            realYZIndex = -5000;
                        }
                    }

                    m_ZIndex += (int)realYZIndex;
                }
            }
        }


        public abstract void SetElementZIndex(object frameworkElement, int zIndex);
        public abstract void SetElementSize(object frameworkElement, TVector2D_F sizeProjected);
        public abstract void SetElementCenter(object frameworkElement, TVector2D_F positionProjected, TVector2D_F sizeProjected);
        public abstract void SetElementRotate(object frameworkElement, float angle, bool horizontalSymetry, bool verticalSymetry, TVector2D_F sizeProjected);
        protected virtual bool AdjustSizeWithMatrix()
        {
            return true;
        }

        protected virtual bool RotateWithMatrix()
        {
            return true;
        }

        protected virtual bool KeepRenderTransform()
        {
            return false;
        }

        TVector2D_F m_LastSizeProjected;
        TVector2D_F m_LastPositionProjected;
        float m_LastAngleProjected;
        int m_LastZIndex;
        bool m_LastHorizontalSymetry;
        bool m_LastVerticalSymetry;

        public override void Render()
        {
            // Any change in position, z-index, size, angle or either mirroring flag re-applies
            // everything; otherwise the element is left untouched.
            if (m_LastPositionProjected.IsEqual(this.PositionProjected) == false || m_LastZIndex != m_ZIndex || m_LastSizeProjected.IsEqual(this.SizeProjected) == false || m_LastAngleProjected != this.Angle || m_LastHorizontalSymetry != this.Mobile.HorizontalSymetry || m_LastVerticalSymetry != this.Mobile.VerticalSymetry)
            {
                m_LastSizeProjected = this.SizeProjected;
                m_LastPositionProjected = this.PositionProjected;
                m_LastAngleProjected = this.Angle;
                m_LastHorizontalSymetry = this.Mobile.HorizontalSymetry;
                m_LastVerticalSymetry = this.Mobile.VerticalSymetry;
                m_LastZIndex = m_ZIndex;
                if (this.AdjustSizeWithMatrix() == true)
                {
                    this.SetElementSize(this.FrameworkElement, this.SizeProjected);
                }
                // Size is set before the centre, and SetElementCenter is also given the size.
                this.SetElementCenter(this.FrameworkElement, this.PositionProjected, this.SizeProjected);
                this.SetElementZIndex(this.FrameworkElement, m_ZIndex);

                float angle = 0;
                // A subclass can opt out of rotation. The angle then stays 0, while the mirroring
                // flags are still passed on.
                if (RotateWithMatrix() == true && Angle != 0)
                {
                    angle = this.Angle;
                }
                // When KeepRenderTransform returns true, neither rotation nor mirroring is applied
                // to the element.
                if (KeepRenderTransform() == false)
                {
                    this.SetElementRotate(this.FrameworkElement, angle, m_LastHorizontalSymetry, m_LastVerticalSymetry, this.SizeProjected);
                }
            }
        }
    }
}
