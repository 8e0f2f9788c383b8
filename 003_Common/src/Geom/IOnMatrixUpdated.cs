/*
 * Callback that receives the new position, orientation, scale and symmetry flags after a matrix
 * update.
 */
namespace Common.Geom
{
    public interface IOnMatrixUpdated
    {
        void OnMatrixUpdated(TVector2D position, TVector2D orientation, double scale, bool horizontalSymetry, bool verticalSymetry);
    }
}
