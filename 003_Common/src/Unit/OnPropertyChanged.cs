/*
 * Handler signature called with the unit whose property changed.
 */
using Common.Interface;
using Common.World;

namespace Common.Unit
{
    public delegate void OnPropertyChanged(TUnit unit);
}
