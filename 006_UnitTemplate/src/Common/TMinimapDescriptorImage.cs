/*
 * Minimap descriptor that pairs an image id with a color transformation, which may be left null,
 * and names its concrete descriptor class by string.
 */
using Common.Lib;
using Common.ODX;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "Image with color transformation", Tip = "Image with color transformation.")]
    public class TMinimapDescriptorImage : TMinimapDescriptor
    {
        [ODXConstraintIsImage(Tip = "Image to display on Minimap")]
        [ODX]
        public int Image;

        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "Transformation of Image")]
        [ODX]
        public TAbstractColorTransform ColorTransform;

        public TMinimapDescriptorImage()
            : base()
        { }

        /// <summary>
        /// Returns a constant class name, identical for every instance.
        /// </summary>
        public override string ConcreteMinimapDescriptorClassName
        {
            get { return "TConcreteMinimapDescriptorImage"; }
        }
    }
}
