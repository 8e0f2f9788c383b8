/*
 * Result of a Delaunay locate query: nothing found, or a face, edge or vertex.
 */
using Common.Generic;

namespace Common.Delaunay
{
    public enum EDelaunayLocateResult
    {
        NotFound,
        FaceFound,
        EdgeFound,
        VertexFound
    }   
}
