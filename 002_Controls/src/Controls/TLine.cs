/*
 * Draws a dotted line between two points by spreading the current campaign's Foot image along the
 * segment at about 15-unit spacing. The control's rectangle is the bounding box of the two points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common.Helper;
using Common.Geom;
using Message.Ressource;
using InGameGUI;
using Player;

namespace Controls
{
    public class TLine : TControl
    {
        private TVector2D_F m_Point1;
        private TVector2D_F m_Point2;

        public TLine(Vector2 point1, Vector2 point2)
            : base(THelperRect.CreateBoundingRect(new TVector2D_F(point1.x, point1.y), new TVector2D_F(point2.x, point2.y)))
        {
            this.m_Point1 = new TVector2D_F(point1.x, point1.y);
            this.m_Point2 = new TVector2D_F(point2.x, point2.y);
        }

        protected override void OnGUI()
        {
            Single interval = 15;
            Single distance = THelperGeom_F.Distance2D(m_Point1, m_Point2);
            // One mark per full interval, plus one. At distance 40 the count is 3, with marks at
            // 6.7, 20 and 33.3, the centres of three equal parts. At distance 0 a single mark sits
            // on Point1.
            Int32 count = (Int32)(distance / interval) + 1;
            for (Int32 i = 0; i < count; ++i)
            {
                TVector2D_F diff = m_Point2.Remove(m_Point1).NormalizeOrSetToDefault();
                TVector2D_F point = m_Point1.Add(diff.Multiply(distance * (i + 0.5f) / count));
                // Each mark is a square of proportion 0.02 centred on the point, hence the 0.01
                // offsets after converting to screen proportions.
                THelperGUI.Image(THelperRect.CreateSquare(THelperRect.ToWidthProportion(point.X) - 0.01f, THelperRect.ToHeightProportion(point.Y) - 0.01f, 0.02f, 1f), TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Foot);
            }
        }
    }
}
