/*
 * Generic image loader that returns a value of type T for an image version. The overloads differ
 * by pixel limit, color transform and people color, and each one sets isAlreadyLoaded. GetMinimap
 * takes a map version id instead of an image id.
 */
using System;

namespace Client.View {

  public interface IImageLoader<T> {

    T GetOrCreateBitmapSourceGetter(int idImageVer, int limitPixelSize, Particle.TColorTransform colorTransform, Common.Geom.TColor peopleColor, out bool isAlreadyLoaded);

    T GetMinimap(int idMapVer);

    T GetOrCreateBitmapSourceGetter(Int32 idImageVer, Particle.TColorTransform colorTransform, Common.Geom.TColor peopleColor, out bool isAlreadyLoaded);

    T GetOrCreateBitmapSourceGetter(Int32 idImageVer, out bool isAlreadyLoaded);

    T GetOrCreateBitmapSourceGetterWithLimitPixel(int idImageVer, int limitPixelSize, out bool isAlreadyLoaded);

  }
}
