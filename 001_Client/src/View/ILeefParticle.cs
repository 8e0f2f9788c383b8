/*
 * Exposes a leaf's particle system as IParticleSystem and as TParticleSystem, plus a pixel
 * granularity.
 */
using System;
using Client.Particle;


namespace Client.View {
  public interface ILeefParticle {
    IParticleSystem IParticleSystem { get; }
    TParticleSystem ParticleSystem { get; }

    Int32 PixelGranularity { get; }
  }
}
