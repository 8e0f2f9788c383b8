using System; 
using System.Globalization;

namespace Common.Geom
{
	/// <summary>
	/// 2x3 affine matrix with an implied last row of 0 0 1; columns 1 and 2 are the linear part and
	/// column 3 is the translation.
	/// </summary>
	public struct TMatrix2D
	{
		//l r c
		//l
		//c   1  2  3
		//l   4  5  6
		public readonly double L1C1;
		public readonly double L1C2;
		public readonly double L1C3;
		public readonly double L2C1;
		public readonly double L2C2;
		public readonly double L2C3;

		/// <summary>
		/// Lazy caches for ExtractScale and ExtractScaleVector; being a struct, a cached value is
		/// kept only in the copy that computed it.
		/// </summary>
		bool m_ScaleCalcDone;
		bool m_ScaleVectorCalcDone;
		double m_Scale;
		TVector2D m_ScaleVector;

		/// <summary>
		/// Every construction clears the caches, so a factory that knows the scale must set it
		/// after calling this.
		/// </summary>
		TMatrix2D(double l1C1, double l1C2, double l1C3, double l2C1, double l2C2, double l2C3)
			: this()
		{
			this.L1C1 = l1C1;
			this.L1C2 = l1C2;
			this.L1C3 = l1C3;
			this.L2C1 = l2C1;
			this.L2C2 = l2C2;
			this.L2C3 = l2C3;
			m_ScaleCalcDone = false;
			m_ScaleVectorCalcDone = false;
			m_Scale = 0;
			m_ScaleVector = TVector2D.Zero;
		}

		//Member structure
		public static TMatrix2D CreateIdentity()
		{
			TMatrix2D ret = new TMatrix2D(1, 0, 0, 0, 1, 0);
			ret._SetScale(1);
			return ret;
		}
		private void _SetScale(double scale)
		{
			// A uniform scale also fixes the per-axis scale vector, so both caches are marked
			// valid.
			m_ScaleCalcDone = true; //alway calculated
			m_ScaleVectorCalcDone = true; //alway calculated
			m_Scale = scale;
			m_ScaleVector = new TVector2D(scale, scale);
		}
		private void _SetScaleVector(TVector2D vectorScale)
		{
			// A non-uniform scale has no single scalar value, so ExtractScale still has to compute
			// its own result.
			m_ScaleCalcDone = false; //not always calculated
			m_ScaleVectorCalcDone = true; //alway calculated
			m_ScaleVector = vectorScale;
		}
		public static TMatrix2D CreateFree(
			double l1c1,
			double l1c2,
			double l1c3,
			double l2c1,
			double l2c2,
			double l2c3)
		{
			TMatrix2D ret = new TMatrix2D(l1c1, l1c2, l1c3, l2c1, l2c2, l2c3);
			return ret;
		}

		//Fill the static structure
		public static TMatrix2D CreateScale(TVector2D vectorScale)
		{
			TMatrix2D ret = new TMatrix2D(vectorScale.X, 0, 0, 0, vectorScale.Y, 0);
			ret._SetScaleVector(vectorScale);
			return ret;
		}
		public static TMatrix2D CreateScale(double scale)
		{
			TMatrix2D ret = new TMatrix2D(scale, 0, 0, 0, scale, 0);
			ret._SetScale(scale);
			return ret;
		}
		public static TMatrix2D CreateTranslate(TVector2D translate)
		{
			TMatrix2D ret = new TMatrix2D(1, 0, translate.X, 0, 1, translate.Y);
			ret._SetScale(1);
			return ret;
		}
		public static TMatrix2D CreateTranslateScale(TVector2D translate, double scale)
		{
			TMatrix2D ret = new TMatrix2D(scale, 0, translate.X, 0, scale, translate.Y);
			ret._SetScale(scale);
			return ret;
		}
		public static TMatrix2D CreateTranslateScale(TVector2D translate, TVector2D scale)
		{
			TMatrix2D ret = new TMatrix2D(scale.X, 0, translate.X, 0, scale.Y, translate.Y);
			ret._SetScaleVector(scale);
			return ret;
		}
		public static TMatrix2D CreateRotate(TVector2D orientation)
		{
			TMatrix2D ret = new TMatrix2D(
				orientation.X,
				-orientation.Y,
				0,
				orientation.Y,
				orientation.X,
				0);
			ret._SetScale(1);
			return ret;
		}
		public static TMatrix2D CreateRotate(double angle)
		{
			TVector2D orientation = new TVector2D(Math.Cos(angle), Math.Sin(angle));
			return TMatrix2D.CreateRotate(orientation);
		}
		public static TMatrix2D CreateRotateScale(TVector2D center, double angle, double scale)
		{
			TMatrix2D scaleMat = TMatrix2D.CreateScale(scale);
			TMatrix2D rotateMat = TMatrix2D.CreateRotate(angle);
			TMatrix2D translateMat = TMatrix2D.CreateTranslate(center);
			TMatrix2D leftTranslateMat = TMatrix2D.CreateTranslate(center.Inverse());
			// Read right to left: move center to origin, scale, rotate, then move back, so center
			// stays fixed. With center (1,0), scale 2 and angle 0, point (2,0) maps to (3,0).
			TMatrix2D ret = translateMat.Multiply(rotateMat.Multiply(scaleMat.Multiply(leftTranslateMat)));
			// Rotation and translation do not change scale, so the known uniform scale is cached
			// directly.
			ret._SetScale(scale);
			return ret;
		}

		public static TMatrix2D CreateSymetry(bool horizontalSymetry, bool verticalSymetry)
		{
			// Scale cache left unset: sqrt of the determinant for a single mirror (-1) gives NaN.
			TMatrix2D ret = new TMatrix2D(horizontalSymetry ? -1 : 1, 0, 0, 0, verticalSymetry ? -1 : 1, 0);
			return ret;
		}

		public static explicit operator TMatrix2D(TMatrix2D_F m)
		{
			TMatrix2D ret = new TMatrix2D(
				m.L1C1,
				m.L1C2,
				m.L1C3,
				m.L2C1,
				m.L2C2,
				m.L2C3);
			return ret;
		}

		/// <summary>
		/// Create a new matrix that goes from a local space to a world space.
		/// </summary>
		public static TMatrix2D CreateLocalToWorld(TVector2D positionCenterLocalInWorld, double angleInWorld, double scaleLocalComparedToWorld)
		{
			return TMatrix2D.CreateLocalToWorld(positionCenterLocalInWorld, new TVector2D(angleInWorld), scaleLocalComparedToWorld);
		}

		public static TMatrix2D CreateLocalToWorld(TVector2D positionCenterLocalInWorld, TVector2D orientationInWorld, double scaleLocalComparedToWorld)
		{
			TMatrix2D scaleMat = TMatrix2D.CreateScale(scaleLocalComparedToWorld);
			TMatrix2D rotateMat = TMatrix2D.CreateRotate(orientationInWorld);
			TMatrix2D translateMat = TMatrix2D.CreateTranslate(positionCenterLocalInWorld);

			// Scale first, then rotate, then translate, so local (1,0) with scale 2 and position
			// (5,0) lands at (7,0) for a zero angle.
			TMatrix2D ret = translateMat.Multiply(rotateMat.Multiply(scaleMat));
			return ret;
		}

		public static TMatrix2D CreateLocalToWorld(TVector2D positionCenterLocalInWorld, TVector2D orientationInWorld, TVector2D scaleVector)
		{
			TMatrix2D scaleMat = TMatrix2D.CreateScale(scaleVector);
			TMatrix2D rotateMat = TMatrix2D.CreateRotate(orientationInWorld);
			TMatrix2D translateMat = TMatrix2D.CreateTranslate(positionCenterLocalInWorld);

			TMatrix2D ret = translateMat.Multiply(rotateMat.Multiply(scaleMat));
			return ret;
		}

		/// <summary>
		/// Create a new matrix that goes from a world space to a local space.
		/// </summary>
		public static TMatrix2D CreateWorldToLocal(TVector2D positionCenterLocalInWorld, double angleInWorld, double scaleLocalComparedToWorld)
		{
			return TMatrix2D.CreateWorldToLocal(positionCenterLocalInWorld, new TVector2D(angleInWorld), scaleLocalComparedToWorld);
		}

		public static TMatrix2D CreateWorldToLocal(TVector2D positionCenterLocalInWorld, TVector2D orientationInWorld, TVector2D scaleLocalComparedToWorld)
		{
			TMatrix2D translateMat = TMatrix2D.CreateTranslate(positionCenterLocalInWorld.Inverse());
			TMatrix2D rotateMat = TMatrix2D.CreateRotate(orientationInWorld.InverseAngle());
			// Per-axis reciprocals; a zero scale component gives infinity.
			TMatrix2D scaleMat = TMatrix2D.CreateScale(new TVector2D(1 / scaleLocalComparedToWorld.X, 1 / scaleLocalComparedToWorld.Y));

			// Exact reverse of local-to-world order: undo translation, then rotation, then scale.
			TMatrix2D ret = scaleMat.Multiply(rotateMat.Multiply(translateMat));
			return ret;
		}
		public static TMatrix2D CreateWorldToLocal(TVector2D positionCenterLocalInWorld, TVector2D orientationInWorld, double scaleLocalComparedToWorld)
		{
			return TMatrix2D.CreateWorldToLocal(positionCenterLocalInWorld, orientationInWorld, new TVector2D(scaleLocalComparedToWorld, scaleLocalComparedToWorld));
		}

		public static TMatrix2D CreateWorldToLocal(TVector2D positionCenterLocalInWorld, TVector2D orientationInWorld)
		{
			TMatrix2D translateMat = TMatrix2D.CreateTranslate(positionCenterLocalInWorld.Inverse());
			TMatrix2D rotateMat = TMatrix2D.CreateRotate(orientationInWorld.InverseAngle());

			TMatrix2D ret = rotateMat.Multiply(translateMat);
			return ret;
		}

		//Operations
		public TMatrix2D Multiply(TMatrix2D other)
		{
			// Affine product: this applied after other. The translation column includes this
			// matrix's own translation.
			TMatrix2D ret = new TMatrix2D(
				L1C1 * other.L1C1 + L1C2 * other.L2C1, //l1c1 =
				L1C1 * other.L1C2 + L1C2 * other.L2C2, //l1c2
				L1C1 * other.L1C3 + L1C2 * other.L2C3 + L1C3, //l1c3
				L2C1 * other.L1C1 + L2C2 * other.L2C1, //l2c1
				L2C1 * other.L1C2 + L2C2 * other.L2C2, //l2c2
				L2C1 * other.L1C3 + L2C2 * other.L2C3 + L2C3); //l2c3
			return ret;
		}

		public TVector2D Multiply(TVector2D v)
		{
			TVector2D ret;
			ret.X = L1C1 * v.X + L1C2 * v.Y + L1C3;
			ret.Y = L2C1 * v.X + L2C2 * v.Y + L2C3;
			return ret;
		}

		public TPolygon2D Multiply(TPolygon2D polygon)
		{
			TPolygon2D ret = new TPolygon2D();
			ret.SetOpen(polygon.IsOpen);
			for (int i = 0; i < polygon.Count; i++)
			{
				TVector2D p = polygon.GetPoint(i);
				TVector2D p2 = this.Multiply(p);
				ret.AddPoint(p2);
			}
			return ret;
		}

		/// <summary>
		/// Transforms all four corners and grows the box to fit them, so a rotated box stays fully
		/// enclosed.
		/// </summary>
		public TBoundingBox2D Multiply(TBoundingBox2D boundingBox)
		{
			TBoundingBox2D ret = new TBoundingBox2D(
				Multiply(boundingBox.Min),
				Multiply(boundingBox.Max));
			ret = ret.Grow(Multiply(boundingBox.MinXMaxY));
			ret = ret.Grow(Multiply(boundingBox.MaxXMinY));
			return ret;
		}
		public bool IsEqual(TMatrix2D m)
		{
			return
				L1C1 == m.L1C1 && L1C2 == m.L1C2 && L1C3 == m.L1C3 &&
				L2C1 == m.L2C1 && L2C2 == m.L2C2 && L2C3 == m.L2C3;
		}
		public bool IsIdentity()
		{
			return
				L1C1 == 1 && L1C2 == 0 && L1C3 == 0 &&
				L2C1 == 0 && L2C2 == 1 && L2C3 == 0;
		}
		/// <summary>
		/// Square root of the determinant, i.e. the area scale; uniform scale 3 with any rotation
		/// gives sqrt(9) = 3. A mirror makes the determinant negative and the result NaN.
		/// </summary>
		public double ExtractScale()
		{
			if (!m_ScaleCalcDone)
			{
				m_ScaleCalcDone = true;
				//Warning, this algo gives a wrong result if matrix includes both scale + rotation, the scale
				//is in a valid2DSpace => then the result is the scale, but if an additionnal rotation is added
				//then the scale can still be extracted: -150: no alteration, -50, -30, 30, 50: rotation added
				//-150 = ok            , -50 = 10 , -30 = 10, 30 = -10, 50 = -10
				//discussing about this subject, here is the first element principal diagonal the scale?, yes of course, only if the matrix's line and column reference a perfect vertical/horizontal space in regards to each other
				//that is to say there is no extra scale needed...
				//...on the contrary we can also imagine that the matrix has a single horizontal space with a group of vertical lines that are selected by the parent matrix...
				//in other words this matrix is a jail and what I really want to know is the sensitive element out of it...like its scale, its size, etc...
				double dTemp = L1C1 * L2C2 - L1C2 * L2C1;
				m_Scale = Math.Sqrt(dTemp);
			}
			return m_Scale;
		}

		public TVector2D ExtractScaleVector()
		{
			if (!m_ScaleVectorCalcDone)
			{
				m_ScaleVectorCalcDone = true;
				//If you multiply a vector by this matrix, then this vector 
				//is translated, rotated, and modified by these scales
				double xScale = Math.Sqrt(L1C1 * L1C1 + L2C1 * L2C1); //opp/hyp
				double yScale = Math.Sqrt(L1C2 * L1C2 + L2C2 * L2C2); //adj/hyp
				m_ScaleVector = new TVector2D(xScale, yScale); //not justified at all...
			}
			return m_ScaleVector;
		}

		public TVector2D ExtractTranslate()
		{
			return new TVector2D(
				L1C3,
				L2C3);
		}

		/// <summary>
		/// Returns a copy of current matrix whose translate is replaced.
		/// </summary>
		public TMatrix2D SetTranslate(TVector2D translate)
		{
			TMatrix2D ret = new TMatrix2D(
				L1C1,
				L1C2,
				translate.X,
				L2C1,
				L2C2,
				translate.Y);
			return ret;
		}

		/// <summary>
		/// Returns a copy of current matrix whose rotate is replaced, keeping scale and translate.
		/// </summary>
		public TMatrix2D SetRotate(double angle)
		{
			TVector2D orientation = new TVector2D(Math.Cos(angle), Math.Sin(angle));
			return this.SetRotate(orientation);
		}

		/// <summary>
		/// Returns a copy of current matrix whose rotate is replaced, keeping scale and translate.
		/// </summary>
		public TMatrix2D SetRotate(TVector2D orientation)
		{
			// Rebuilds the linear part from the new orientation times the current axis lengths;
			// any skew in the old matrix is lost.
			TVector2D scaleVector = this.ExtractScaleVector();

			TMatrix2D ret = new TMatrix2D(
				orientation.X * scaleVector.X,
				-orientation.Y * scaleVector.Y,
				L1C3,
				orientation.Y * scaleVector.X,
				orientation.X * scaleVector.Y,
				L2C3);
			// The axis lengths are known, so they go straight into the cache.
			ret._SetScaleVector(scaleVector); //it's okw to do that, because rotate does not alter matrix scale
			return ret;
		}

		/// <summary>
		/// Returns a copy of current matrix whose scale is replaced, keeping rotate and translate.
		/// </summary>
		public TMatrix2D SetScale(double scale)
		{
			TVector2D scaleVector = this.ExtractScaleVector();

			// Dividing each column by its current length and multiplying by the new one keeps the
			// direction; a zero-length column gives NaN or infinity.
			TMatrix2D ret = new TMatrix2D(
				L1C1 * scale / scaleVector.X,
				L1C2 * scale / scaleVector.Y,
				L1C3,
				L2C1 * scale / scaleVector.X,
				L2C2 * scale / scaleVector.Y,
				L2C3);
			ret._SetScale(scale);
			return ret;
		}

		/// <summary>
		/// Returns a copy of current matrix whose scale is replaced, keeping rotate and translate.
		/// </summary>
		public TMatrix2D SetScale(TVector2D scale)
		{
			TVector2D scaleVector = this.ExtractScaleVector();

			TMatrix2D ret = new TMatrix2D(
				L1C1 * scale.X / scaleVector.X,
				L1C2 * scale.Y / scaleVector.Y,
				L1C3,
				L2C1 * scale.X / scaleVector.X,
				L2C2 * scale.Y / scaleVector.Y,
				L2C3);
			ret._SetScaleVector(scale);
			return ret;
		}

		public double ExtractRotate()
		{
			// Axis-aligned matrix: a negative L1C1 is read as a half turn. This assumes no mirror
			// on X alone.
			if (L1C2 == 0 && L2C1 == 0)
			{//Rare case
				if (L1C1 > 0)
					return 0;
				else
					return Math.PI;
			}

			TVector2D v = new TVector2D(L1C1, L2C1);
			return v.Angle();
		}

		public TVector2D ExtractRotateAsVector()
		{
			TVector2D v = new TVector2D(L1C1, L2C1);
			return v.Normalize();
		}

		public TMatrix2D ExtractRotateAndScale()
		{
			TMatrix2D ret = new TMatrix2D(
				L1C1,
				L1C2,
				0,
				L2C1,
				L2C2,
				0);
			return ret;
		}

		public TMatrix2D Inverse()
		{
			// Determinant; zero for a singular matrix, and then every entry becomes infinity or
			// NaN with no exception.
			double down = L1C1 * L2C2 - L2C1 * L1C2;
			TMatrix2D ret = new TMatrix2D(
				L2C2 / down,
				-L1C2 / down,
				(L2C3 * L1C2 - L2C2 * L1C3) / down,
				-L2C1 / down,
				L1C1 / down,
				-(L2C3 * L1C1 - L2C1 * L1C3) / down);
			return ret;
		}

		public string ToDisplayableString()
		{
			return "(" + L1C1.ToString("F2", CultureInfo.InvariantCulture) + ":" + L1C2.ToString("F2", CultureInfo.InvariantCulture) + ":" + L1C3.ToString("F2", CultureInfo.InvariantCulture) + ")" +
				"(" + L2C1.ToString("F2", CultureInfo.InvariantCulture) + ":" + L2C2.ToString("F2", CultureInfo.InvariantCulture) + ":" + L2C3.ToString("F2", CultureInfo.InvariantCulture) + ")";
		}
	}
}
