/*
 * Delegate given the explored zone as a compressed byte array.
 */
using System;

namespace Client.Service {

  public delegate void OnExploredZoneChanged(Byte[] exploredZoneCompressedData);

}
