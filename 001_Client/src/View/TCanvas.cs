/*
 * Abstract drawing surface that leaves and nested canvases are added to. Remove reports whether
 * the leaf was present, which TLeefCommon uses to decide whether to run its removal callback.
 */
using System.Collections;
using Common.Geom;

namespace Client.View
{
    public abstract class TCanvas:TSuper
    {
        public abstract double ActualWidth { get; }
        public abstract double ActualHeight { get; }
        public abstract double Width { get; set; }
        public abstract double Height { get; set; }

        public abstract bool IsCached { get; set; }


        public abstract bool Remove(TLeefCommon leefCommon);

        public abstract void Add(TLeefCommon leef);

        public abstract void Add(TCanvas canvas);

        public abstract void AddDirect(object obj);

        public abstract bool RemoveDirect(object obj);

        public abstract ICollection Children { get; }

        public abstract int GetZIndex();

        public abstract void SetScale(TVector2D scale);
    }
}
