/*
 * Assigns each unit of a group a target point around a destination for a chosen formation.
 * CalculateDestinationList lays out one point per unit, spaced by the average of 3.5 × radius ×
 * scale and oriented from the group's centre toward the destination. BuildFormation sorts those
 * points and hands them out in order. Optimize then swaps pairs of targets while doing so cuts the
 * total squared travel distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Geom;
using Common.Generic;
using Common.Unit;
using Common.Filter;

namespace Common.Helper
{
	public class THelperFormation
	{
		public static TDictionary<TUnit, TVector2D> BuildFormation(
			TList<TUnit> unitList, 
			TVector2D destination, 
			EFormationType formationType,
			Func< TUnit, bool > funcIsUnitInBack )
		{
			double step = CalculateStep( unitList );

			// First Calculate all destinations
			TList<TVector2D> destinationList = CalculateDestinationList( destination, unitList, unitList.Count, formationType );

			// sort from closest to furthest to destination
			destinationList.Sort( new TPositionComparerDistanceToPosition( destination ) );

			TList<TUnit> unitListFront = new TList<TUnit>();
			TList<TUnit> unitListBack = new TList<TUnit>();
			
			foreach( TUnit unit in unitList )
			{
				unitListFront.Add( unit );
			}

			TList<TVector2D> destinationListFront = new TList<TVector2D>();
			TList<TVector2D> destinationListBack = new TList<TVector2D>();

			// Each handled formation returns exactly one point per unit, so every point lands in
			// the front list and the back list stays empty.
			foreach( TVector2D pos in destinationList )
			{
				if ( destinationListFront.Count < unitListFront.Count )
				{
					destinationListFront.Add( pos );
				}
				else
				{
					destinationListBack.Add( pos );
				}
			}

			TDictionary<TUnit, TVector2D> resultA = new TDictionary<TUnit, TVector2D>();

			if ( unitListFront.Count > 0 )
			{
				int i = 0;
				
				foreach( TUnit unit in unitListFront )
				{
					resultA[ unit ] = destinationListFront[ i ];
					i ++;
				}

				Optimize( unitListFront, resultA );
			}
			
			TDictionary<TUnit, TVector2D> resultB = new TDictionary<TUnit, TVector2D>();

			if ( unitListBack.Count > 0 )
			{
				int i = 0;
				
				foreach( TUnit unit in unitListBack )
				{
					resultB[ unit ] = destinationListBack[ i ];
					i ++;
				}

				Optimize( unitListBack, resultB );
			}

			// Back assignments are merged in, overwriting any front entry for the same unit.
			foreach( TUnit unit in resultB.Keys )
			{
				resultA[ unit ] = resultB[ unit ];
			}

			return resultA;
		}

		private static double CalculateStep( TList<TUnit> unitList )
		{
			double result = 0;

			foreach( TUnit unit in unitList )
			{
				// Example: radii 1 and 2 at scale 1 give (3.5 + 7) / 2 = 5.25; an empty list
				// divides 0 by 0, giving NaN.
				result += 3.5 * unit.UnitType.RetrieveRadius() * unit.Scale;
			}

			result /= unitList.Count;

			return result;
		}

		/// <summary>
		/// This is a pairwise-swap search: if exchanging the targets of units i and j lowers their
		/// summed squared distances, it swaps them and restarts from i = 0. Each swap strictly
		/// lowers the total, so the loop ends once no pair improves. Example: A at (0,0) targeted
		/// at (10,0) and B at (10,0) targeted at (0,0) give 200 against 0, so they swap.
		/// </summary>
		private static void Optimize( TList<TUnit> unitList, TDictionary<TUnit, TVector2D> dico )
		{
			// optimisation 
			bool optimized = true;

			while( optimized )
			{
				optimized = false;

				for( int i = 0; i < unitList.Count; i ++  )
				{
					// After a swap this leaves the outer loop too, since the inner break only
					// exits the j loop.
					if ( optimized ) break;

					for( int j = 0; j < unitList.Count; j ++  )
					{
						if ( i != j )
						{
							double dist1 = THelperGeom.SquaredDistance2D( unitList[ i ].Position2D , dico[ unitList[ i ] ]) +
											THelperGeom.SquaredDistance2D( unitList[ j ].Position2D , dico[ unitList[ j ] ]);

							double dist2 = THelperGeom.SquaredDistance2D( unitList[ i ].Position2D , dico[ unitList[ j ] ]) +
											THelperGeom.SquaredDistance2D( unitList[ j ].Position2D , dico[ unitList[ i ] ] );

							if ( dist1 > dist2 )
							{
								TVector2D temp = dico[ unitList[ i ] ];
								dico[ unitList[ i ] ] = dico[ unitList[ j ] ];
								dico[ unitList[ j ] ] = temp;

								optimized = true;
								break;
							}
						}
					}
				}
			}
		}
		

		public static TList<TVector2D> CalculateDestinationList( TVector2D destination, TList<TUnit> unitList, int nb, EFormationType formationType )
		{
			double step = CalculateStep( unitList );

			// The axis runs from the group's centre to the destination; if the two coincide, (1,0)
			// is used so Normalize gets a non-zero vector.
			TVector2D direction = destination.Remove( THelperUnitList.GetCenter( unitList ) );

			if ( direction.IsZero() ) direction = new TVector2D( 1, 0 );

			TList<TVector2D> result = new TList<TVector2D>( nb );

			// horizontalMove spaces units across the axis, while verticalMove, the inverted
			// direction, offsets rows so that row k sits at destination + k × verticalMove.
			TVector2D horizontalMove = direction.Rotate90().Normalize() .Multiply( step );
			
			TVector2D verticalMove = (direction.Normalize() .Multiply( step )).Inverse(); 

			int currentVerticalIndex = 0;

			switch( formationType )
			{
				case EFormationType.Square:
				{
					int size = 2;

					// The width is 2 for up to 4 units, 3 for 5 to 9, and 5 for 10 or more.
					if ( nb > 4 ) // we are more than a simple 2 by 2 square
					{
						size = 3;
						
						if ( nb > 9 )
						{
							size = 5;
						}
					}

					// on fait des carres de 2 
					if ( size == 2 )
					{
						// Rows of two sit at ±0.5 step and an odd last unit is centred; for
						// example, 3 units give a pair on row 0 and one unit on row 1.
						while ( nb > 0 )
						{
							int used;

							if ( nb >= 2 )
							{
								result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Add( horizontalMove.Multiply( 0.5 ) ) );
								result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Remove( horizontalMove.Multiply( 0.5 ) ) );
								used = 2;
							}
							else 
							{
								result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ) );
								used = 1;
							}

							nb -= used;
							currentVerticalIndex ++;
						}
					}
					else
					// on fait des carres de 3 
					if ( size == 3 )
					{
						while ( nb > 0 )
						{
							int used;

							// Rows of three sit at 0 and ±1 step. A remainder of 2 becomes a pair
							// at ±0.5 and a remainder of 1 a centred unit, so 7 units give rows of
							// 3, 3 and 1, and 5 give 3 then 2.
							if ( nb >= 3 || nb == 1 )
							{
								result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ) );
								used = 1;
								
								if ( nb > 1 )
								{
									result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Add( horizontalMove ) );
									result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Remove( horizontalMove ) );
									used = 3;
								}
							}
							else 
							{
								result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Add( horizontalMove.Multiply( 0.5 ) ) );
								result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Remove( horizontalMove.Multiply( 0.5 ) ) );
								used = 2;
							}

							nb -= used;
							currentVerticalIndex ++;
						}
					}
					else
					// on fait des carres de 5
					if ( size == 5 )
					{
						while ( nb > 0 )
						{
							int used;

							// Odd counts fill 1, 3 or 5 slots at 0, ±1 and ±2, while a remainder
							// of 2 or 4 uses ±0.5 and ±1.5 instead; for example, 12 units give
							// rows of 5, 5 and 2.
							if ( nb >= 5 || nb == 3 || nb == 1 )
							{
								result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ) );
								used = 1;
								
								if ( nb > 1 )
								{
									result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Add( horizontalMove ) );
									result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Remove( horizontalMove ) );
									used = 3;
								}

								if ( nb > 3 )
								{
									result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Add( horizontalMove.Multiply( 2 ) ) );
									result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Remove( horizontalMove.Multiply( 2 ) ) );
									used = 5;
								}
							}
							else 
							{
								result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Add( horizontalMove.Multiply( 0.5 ) ) );
								result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Remove( horizontalMove.Multiply( 0.5 ) ) );
								used = 2;

								if ( nb > 2 )
								{
									result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Add( horizontalMove.Multiply( 1.5 ) ) );
									result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ).Remove( horizontalMove.Multiply( 1.5 ) ) );
									used = 4;
								}
							}

							nb -= used;
							currentVerticalIndex ++;
						}
					}
				}
				break;

				case EFormationType.Line:
				{
					// Even counts place pairs at ±(k + 0.5) step, and odd counts place a centre
					// unit then pairs at ±k step; for example, 4 units sit at ±0.5 and ±1.5, and 3
					// at 0 and ±1.
					if ( nb % 2 == 0 ) // pair
					{
						int currentHorizontalIndex = 0;
						while( nb > 0 )
						{
							result.Add( destination.Add( horizontalMove.Multiply( currentHorizontalIndex + 0.5 ) )  );
							result.Add( destination.Remove( horizontalMove.Multiply( currentHorizontalIndex + 0.5 ) )  );

							currentHorizontalIndex ++;

							nb -= 2;
						}
					}
					else // impair
					{
						result.Add( destination );
						nb --;

						int currentHorizontalIndex = 1;
						while( nb > 0 )
						{
							result.Add( destination.Add( horizontalMove.Multiply( currentHorizontalIndex ) )  );
							result.Add( destination.Remove( horizontalMove.Multiply( currentHorizontalIndex ) )  );

							currentHorizontalIndex ++;

							nb -= 2;
						}
					}
				}
				break;

				case EFormationType.Column:
				{
					while( nb > 0 )
					{
						result.Add( destination.Add( verticalMove.Multiply( currentVerticalIndex ) ) );

						currentVerticalIndex ++;

						nb --;
					}
				}
				break;

				case EFormationType.Arc120:
				{
					// The units stand one step apart on an arc of 120 degrees around the
					// destination, on the side the group comes from; the radius grows with the
					// count so that they fit.
					double arc = 2 * Math.PI / 3;
					// The arc length between neighbours is radius × arc / (nb − 1), which is never
					// below step. Example: nb = 4 and step 2 give radius max(2, 6 / 2.094) ≈
					// 2.865, with neighbours 40° apart and about 2.0 apart along the arc.
					double radius = Math.Max( step, step * (nb - 1) / arc );
					double backAngle = verticalMove.Angle();

					for ( int i = 0; i < nb; i++ )
					{
						// Angles run from −60° to +60° around backAngle, and a single unit sits at
						// backAngle, one step from the destination.
						double angle = backAngle + ( nb == 1 ? 0 : arc * i / (nb - 1) - arc / 2 );
						result.Add( destination.Add( new TVector2D( Math.Cos( angle ), Math.Sin( angle ) ).Multiply( radius ) ) );
					}
				}
				break;
			}

			// Any other formation type adds no points, so the list comes back empty.
			return result;
		}
	}
}
