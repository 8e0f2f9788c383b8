/*
 * Abstract ODX-exported minimap settings holding a scale multiplicator bounded from 0 to 10.
 * Subclasses supply the name of their concrete descriptor class as a string.
 */
using Common.Geom;
using Common.Unit;
using Common.World;
using Common.Generic;
using Common.ODX;

namespace Common.Lib
{
    /// <summary>
    /// Abstract descriptor of a minimap content
    /// </summary>
    public abstract class TMinimapDescriptor : TSuper
    {
        [ODX]
        [ODXConstraintIsDoubleBorne(Tip = "Scale multiplicator on minimap", Min = 0, Max = 10)]
        public double ScaleMultiplicator;

        public abstract string ConcreteMinimapDescriptorClassName { get; }

        public TMinimapDescriptor()
        {
        }
    }
}
