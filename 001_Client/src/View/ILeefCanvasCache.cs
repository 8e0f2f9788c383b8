/*
 * Cache of leaves for a canvas: leaves are added, removed, or projected and rendered in it, and it
 * links to a TView.
 */
using System;
using Common.Geom;

namespace Client.View {

  public interface ILeefCanvasCache {
    void RemoveFromCache(TLeefCommon leef);

    TMobile Mobile { get; }

    void Link(TView tView);

    void AddToCache(TLeefCommon leef);

    void ProjectAndRenderLeefInCache(TLeefCommon leef);

    Boolean DebugCache { get; set; }

    Boolean OnlyOnce();

  }
}
