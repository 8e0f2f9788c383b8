using System.Collections;
using System.Collections.Generic;
using Client.View;
using Common.Geom;
using UnityEngine;

namespace Canvas
{
    /// <summary>
    /// The map's drawing surface: the screen between the in-game top and bottom bars. Leeves draw
    /// themselves through their own game objects; the canvas only keeps what was added to it.
    /// </summary>
    public class TCanvasUnity : TCanvas
    {
        /// <summary>
        /// Heights of the in-game top and bottom bars, as proportions of the screen height.
        /// </summary>
        public const float ProportionTopBar = 0.06f;
        public const float ProportionBottomBar = 0.14f;

        private readonly List<object> m_Children = new List<object>();

        public override double ActualWidth
        {
            get { return Screen.width; }
        }

        public override double ActualHeight
        {
            get { return Screen.height * (1 - ProportionTopBar - ProportionBottomBar); }
        }

        public override double Width { get; set; }

        public override double Height { get; set; }

        public override bool IsCached { get; set; }

        public override bool Remove(TLeefCommon leefCommon)
        {
            return m_Children.Remove(leefCommon);
        }

        public override void Add(TLeefCommon leef)
        {
            m_Children.Add(leef);
        }

        public override void Add(TCanvas canvas)
        {
            m_Children.Add(canvas);
        }

        public override void AddDirect(object obj)
        {
            m_Children.Add(obj);
        }

        public override bool RemoveDirect(object obj)
        {
            return m_Children.Remove(obj);
        }

        public override ICollection Children
        {
            get { return m_Children; }
        }

        public override int GetZIndex()
        {
            return 0;
        }

        /// <summary>
        /// The leeves place and scale their own game objects, so the canvas has nothing to scale.
        /// </summary>
        public override void SetScale(TVector2D scale)
        {
        }
    }
}
