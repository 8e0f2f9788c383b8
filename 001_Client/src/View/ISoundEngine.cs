/*
 * LaunchSound returns a TSoundItem tied to a unit, and looping items can be passed to
 * RemoveLoopingSound. The view bounding box, global volume and mute state are exposed.
 */
using System;
using Common.Geom;
using Common.Unit;

namespace Client.View {

  public interface ISoundEngine {
    TSoundItem LaunchSound(int sound, double volume, TUnit unit, bool isLooping);

    TBoundingBox2D BoundingBoxView { get; }

    Double GlobalVolume { get; }

    void SetBoundingBoxView(TBoundingBox2D boundingBoxView);

    bool IsMuted { get; set; }

    void RemoveLoopingSound(TSoundItem soundItem);

  }

}
