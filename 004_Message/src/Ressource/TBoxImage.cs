/*
 * Wraps a single Image number, constrained to be an image reference.
 */
using Common.ODX;

namespace Message.Ressource
{
	public class TBoxImage: TSuper
	{
		[ODX]
		[ODXConstraintIsImage(Tip="_")]
		public int Image;
	} // TBoxImage
}
