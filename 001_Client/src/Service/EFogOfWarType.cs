/*
 * Three fog-of-war modes: none, grey or black.
 */
namespace Client.Service {
  public enum EFogOfWarType {
    None,
    Grey,
    Black
  }
}
