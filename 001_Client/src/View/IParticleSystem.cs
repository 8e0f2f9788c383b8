/*
 * Particle system that reports its count and runs for a given time under a gravity vector.
 */
using System;
using Common.Geom;

namespace Client.View {
  public interface IParticleSystem {
    Int32 Count { get; }
    void Run(double time, TVector2D_F gravity);
  }
}
