using System;

namespace Common.Geom
{
	/// <summary>
	/// Float copy of TMatrix2D. Its factories never fill the scale caches, so ExtractScale and
	/// ExtractScaleVector always compute on first use.
	/// </summary>
	public struct TMatrix2D_F
	{
		//l r c
		//l
		//c   1  2  3
		//l   4  5  6
		public readonly float L1C1;
		public readonly float L1C2;
		public readonly float L1C3;
		public readonly float L2C1;
		public readonly float L2C2;
		public readonly float L2C3;

		bool m_ScaleCalcDone;
		bool m_ScaleVectorCalcDone;
		float m_Scale;
		TVector2D_F m_ScaleVector;

		TMatrix2D_F(float l1C1, float l1C2, float l1C3, float l2C1, float l2C2, float l2C3)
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
			m_ScaleVector = TVector2D_F.Zero;
		}

		//Member structure
		public static TMatrix2D_F CreateIdentity()
		{
			TMatrix2D_F ret = new TMatrix2D_F(1, 0, 0, 0, 1, 0);
			return ret;
		}
        public static TMatrix2D_F CreateFree(
            float l1c1,
            float l1c2,
            float l1c3,
            float l2c1,
            float l2c2,
            float l2c3)
        {
            TMatrix2D_F ret = new TMatrix2D_F(l1c1, l1c2, l1c3, l2c1, l2c2, l2c3);
            return ret;
        }

        //Fill the static structure
        public static TMatrix2D_F CreateScale(TVector2D_F vectorScale)
        {
            TMatrix2D_F ret = new TMatrix2D_F(vectorScale.X, 0, 0, 0, vectorScale.Y, 0);
            return ret;
        }
		public static TMatrix2D_F CreateScale(float scale)
		{
			TMatrix2D_F ret = new TMatrix2D_F(scale, 0, 0, 0, scale, 0);
			return ret;
		}
        
		public static TMatrix2D_F CreateTranslate(TVector2D_F translate)
		{
			TMatrix2D_F ret = new TMatrix2D_F(1, 0, translate.X, 0, 1, translate.Y);
			return ret;
		}
		public static TMatrix2D_F CreateTranslateScale(TVector2D_F translate, float scale)
		{
			TMatrix2D_F ret = new TMatrix2D_F(scale, 0, translate.X, 0, scale, translate.Y);
			return ret;
		}
		public static TMatrix2D_F CreateRotate(TVector2D_F orientation)
		{
			TMatrix2D_F ret = new TMatrix2D_F(
				orientation.X,
				-orientation.Y,
				0,
				orientation.Y,
				orientation.X,
				0);
			return ret;
		}
		public static TMatrix2D_F CreateRotate(float angle)
		{
			TVector2D_F orientation = new TVector2D_F(
				Convert.ToSingle(Math.Cos(angle)),
				Convert.ToSingle(Math.Sin(angle)));
			return CreateRotate(orientation);
		}
		public static TMatrix2D_F CreateRotateScale(
			TVector2D_F center,
			float angle,
			TVector2D_F scale)
		{
			TMatrix2D_F scaleMat = CreateScale(scale);
			TMatrix2D_F rotateMat = CreateRotate(angle);
			TMatrix2D_F translateMat = CreateTranslate(center);
			TMatrix2D_F leftTranslateMat = CreateTranslate(center.Inverse());
			TMatrix2D_F ret = translateMat.Multiply(rotateMat.Multiply(scaleMat.Multiply(leftTranslateMat)));
			return ret;
		}
		public static TMatrix2D_F CreateSymetry(bool horizontalSymetry, bool verticalSymetry)
		{
			TMatrix2D_F ret = new TMatrix2D_F(horizontalSymetry ? -1 : 1, 0, 0, 0, verticalSymetry ? -1 : 1, 0);
			return ret;
		}
		/// <summary>
		/// Narrowing to float loses precision; a value outside float range becomes infinity.
		/// </summary>
		public static implicit operator TMatrix2D_F(TMatrix2D m)
		{
			TMatrix2D_F ret = new TMatrix2D_F(
				Convert.ToSingle(m.L1C1),
				Convert.ToSingle(m.L1C2),
				Convert.ToSingle(m.L1C3),
				Convert.ToSingle(m.L2C1),
				Convert.ToSingle(m.L2C2),
				Convert.ToSingle(m.L2C3));
			return ret;
		}

		/// <summary>
		/// Create a new matrix that goes from a local space to a world space.
		/// </summary>
		public static TMatrix2D_F CreateLocalToWorld(TVector2D_F positionCenterLocalInWorld, TVector2D_F orientationInWorld, float scaleLocalComparedToWorld)
		{
			return CreateLocalToWorld(positionCenterLocalInWorld, orientationInWorld, new TVector2D_F(scaleLocalComparedToWorld, scaleLocalComparedToWorld));
		}

		public static TMatrix2D_F CreateLocalToWorld(TVector2D_F positionCenterLocalInWorld, float angleInWorld, TVector2D_F scaleLocalComparedToWorld)
		{

			return CreateLocalToWorld(positionCenterLocalInWorld, new TVector2D_F(angleInWorld), scaleLocalComparedToWorld);
		}


		public static TMatrix2D_F CreateLocalToWorld(TVector2D_F positionCenterLocalInWorld, TVector2D_F orientationInWorld, TVector2D_F scaleLocalComparedToWorld)
		{
			TMatrix2D_F scaleMat = CreateScale(scaleLocalComparedToWorld);
			TMatrix2D_F rotateMat = CreateRotate(orientationInWorld);
			TMatrix2D_F translateMat = CreateTranslate(positionCenterLocalInWorld);
			TMatrix2D_F ret = translateMat.Multiply(rotateMat.Multiply(scaleMat));
			return ret;
		}

		/// <summary>
		/// Create a new matrix that goes from a world space to a local space.
		/// </summary>
		public static TMatrix2D_F CreateWorldToLocal(TVector2D_F positionCenterLocalInWorld, float angleInWorld, float scaleLocalComparedToWorld)
		{

			return CreateWorldToLocal(positionCenterLocalInWorld, new TVector2D_F(angleInWorld), scaleLocalComparedToWorld);
		}


		public static TMatrix2D_F CreateWorldToLocal(TVector2D_F positionCenterLocalInWorld, TVector2D_F orientationInWorld, float scaleLocalComparedToWorld)
		{
			TMatrix2D_F translateMat = CreateTranslate(positionCenterLocalInWorld.Inverse());
			TMatrix2D_F rotateMat = CreateRotate(orientationInWorld.InverseAngle());      
			// Uniform reciprocal; a zero scale gives infinity entries.
			TMatrix2D_F scaleMat = CreateScale(1.0f/scaleLocalComparedToWorld);                  
			TMatrix2D_F ret = scaleMat.Multiply(rotateMat.Multiply(translateMat));
			return ret;
		}



		public static TMatrix2D_F CreateWorldToLocal(TVector2D_F positionCenterLocalInWorld, TVector2D_F orientationInWorld)
		{
			TMatrix2D_F translateMat = CreateTranslate(positionCenterLocalInWorld.Inverse());
			TMatrix2D_F rotateMat = CreateRotate(orientationInWorld.InverseAngle());     
			
			TMatrix2D_F ret = rotateMat.Multiply(translateMat);
			return ret;
		}

		//Operations
		public TMatrix2D_F Multiply(TMatrix2D_F other)
		{
			TMatrix2D_F ret = new TMatrix2D_F(
				L1C1 * other.L1C1 + L1C2 * other.L2C1,				//l1c1 =
				L1C1 * other.L1C2 + L1C2 * other.L2C2,				//l1c2
				L1C1 * other.L1C3 + L1C2 * other.L2C3 + L1C3,		//l1c3
				L2C1 * other.L1C1 + L2C2 * other.L2C1,				//l2c1
				L2C1 * other.L1C2 + L2C2 * other.L2C2,				//l2c2
				L2C1 * other.L1C3 + L2C2 * other.L2C3 + L2C3);		//l2c3
			return ret;
		}

        public TVector2D_F Multiply(float x, float y)
        {
            return new TVector2D_F(
                L1C1 * x + L1C2 * y + L1C3,
				L2C1 * x + L2C2 * y + L2C3);
        }

		public TVector2D_F Multiply(TVector2D_F v)
		{
            return new TVector2D_F(
                L1C1 * v.X + L1C2 * v.Y + L1C3,
				L2C1 * v.X + L2C2 * v.Y + L2C3);
		}

		public TPolygon2D_F Multiply(TPolygon2D_F polygon)
		{
			TPolygon2D_F ret = new TPolygon2D_F();
			ret.SetOpen(polygon.IsOpen);
			for (int i = 0; i < polygon.Count; i++)
			{
				TVector2D_F p = polygon.GetPoint(i);
				TVector2D_F p2 = this.Multiply(p);
				ret.AddPoint(p2);
			}
			return ret;
		}
		public bool IsEqual(TMatrix2D_F m)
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
		public float ExtractScale()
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
				float dTemp = L1C1 * L2C2 - L1C2 * L2C1;
				// Determinant computed in float, then square-rooted in double; a mirrored matrix
				// gives NaN.
				m_Scale = Convert.ToSingle(Math.Sqrt(dTemp));
			}
			return m_Scale;
		}
		public TVector2D_F ExtractScaleVector()
		{
			if (!m_ScaleVectorCalcDone)
			{
				m_ScaleVectorCalcDone = true;
				//If you multiply a vector by this matrix, then this vector 
				//is translated, rotated, and modified by these scales
				double xScale = Math.Sqrt(L1C1 * L1C1 + L2C1 * L2C1);	//opp/hyp
				double yScale = Math.Sqrt(L1C2 * L1C2 + L2C2 * L2C2);	//adj/hyp
				m_ScaleVector = new TVector2D_F(Convert.ToSingle(xScale), Convert.ToSingle(yScale)); //not justified at all...
			}
			return m_ScaleVector;
		}
		public TVector2D_F ExtractTranslate()
		{
            return new TVector2D_F(
                L1C3,
                L2C3);
		}

		/// <summary>
		/// Returns a copy of current matrix whose translate is replaced.
		/// </summary>
		public TMatrix2D_F SetTranslate(TVector2D_F translate)
		{
			TMatrix2D_F ret = new TMatrix2D_F(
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
		public TMatrix2D_F SetRotate(float angle)
		{
			TVector2D_F orientation = new TVector2D_F(
				Convert.ToSingle(Math.Cos(angle)),
				Convert.ToSingle(Math.Sin(angle)));
			return this.SetRotate(orientation);
		}

		/// <summary>
		/// Returns a copy of current matrix whose rotate is replaced, keeping scale and translate.
		/// </summary>
		public TMatrix2D_F SetRotate(TVector2D_F orientation)
		{
			TVector2D_F scaleVector = this.ExtractScaleVector();

			TMatrix2D_F ret = new TMatrix2D_F(
				orientation.X * scaleVector.X,
				-orientation.Y * scaleVector.Y,
				L1C3,
				orientation.Y * scaleVector.X,
				orientation.X * scaleVector.Y,
				L2C3);
			// Cache not set here, unlike the double version, so the result recomputes its scale on
			// first use.
			return ret;
		}

		/// <summary>
		/// Returns a copy of current matrix whose scale is replaced, keeping rotate and translate.
		/// </summary>
		public TMatrix2D_F SetScale(float scale)
		{
			TVector2D_F scaleVector = this.ExtractScaleVector();

			TMatrix2D_F ret = new TMatrix2D_F(
				L1C1 * scale / scaleVector.X,
				L1C2 * scale / scaleVector.Y,
				L1C3,
				L2C1 * scale / scaleVector.X,
				L2C2 * scale / scaleVector.Y,
				L2C3);
			return ret;
		}

		public float ExtractRotate()
		{
			// Axis-aligned: returns 0 when L1C1 is positive, else pi, as TMatrix2D does.
			if (L1C2 == 0 && L2C1 == 0)
			{//Rare case
				return L1C1 > 0 ? 0 : (float)Math.PI;
			}

			TVector2D_F v = new TVector2D_F(L1C1, L2C1);
			return v.Angle();
		}
        public TVector2D_F ExtractRotateAsVector()
        {
            TVector2D_F v = new TVector2D_F(L1C1, L2C1);
            return v.Normalize();
        }

		public TMatrix2D_F ExtractRotateAndScale()
		{
			TMatrix2D_F ret = new TMatrix2D_F(
				L1C1,
				L1C2,
				0,
				L2C1,
				L2C2,
				0);
			return ret;
		}

		public TMatrix2D_F Inverse()
		{
			// Zero determinant yields infinity or NaN entries rather than an error.
			float down = L1C1 * L2C2 - L2C1 * L1C2;
			TMatrix2D_F ret = new TMatrix2D_F(
				L2C2 / down,
				-L1C2 / down,
				(L2C3 * L1C2 - L2C2 * L1C3) / down,
				-L2C1 / down,
				L1C1 / down,
				-(L2C3 * L1C1 - L2C1 * L1C3) / down);
			return ret;
		}
	}
}
