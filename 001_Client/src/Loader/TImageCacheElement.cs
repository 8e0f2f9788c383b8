/*
 * An image cache entry that adds four colour components, a pixel size and an integer rectangle to
 * the base identity data. All of them are read-only and set once by the constructor.
 */
using Common.ODX;
using Common.Avatar;
using Common.CommandBase;
using Common.Geom;

namespace Client.Loader {
	public class TImageCacheElement : TCacheElement {

		public readonly int A;
		public readonly int R;
		public readonly int G;
		public readonly int B;

		public readonly int SizeX;
		public readonly int SizeY;

		public readonly TRectInt RectInt;

		public TImageCacheElement (int idVer, int id, int version, string name, string keyWords, int idUser, int a, int r, int g, int b, int sizeX, int sizeY, TRectInt rectInt) : base (idVer, id, version, name, keyWords, idUser) {
			A=a;
			R=r;
			G=g;
			B=b;
			SizeX = sizeX;
			SizeY = sizeY;
			RectInt = rectInt;
			}
		}
	}
