/*
 * Tagged value whose integer Type picks the field in use: 0 DBNull, 1 int, 2 double, 3 DateTime, 4
 * string, 5 bool. The object constructor assigns the tag. ToString, CompareTo and CanCalculate all
 * branch on that tag.
 */
using System;
using Common.Protocol;
using Common.ODX;

namespace Message.Common
{
	// Utilise pour passer les valeurs du tableau de borne au client
	public class TMsgStructVariant : TSuper
	{
		[ODX]
		public int Type;

		[ODX]
		public int Integer;

		[ODX]
		public double Double;

		[ODX]
		public DateTime Date;

		[ODX]
		public bool Boolean;

		[ODX]
		public string String;

		public TMsgStructVariant ()
		{
		}

		public TMsgStructVariant(object o)
		{
			if (o == DBNull.Value) {
				this.Type = 0;
			} else if (o is int) {
				this.Integer = (int)o;
				this.Type = 1;
			} else if (o is Int64) {
				// A long too large for an int makes Convert.ToInt32 throw OverflowException. The
				// exception is caught, so Integer stays 0 while Type is still 1.
				try {
					this.Integer = Convert.ToInt32 (o);
				} catch (Exception) {
					// ok
				}
				this.Type = 1;
			} else if (o is double) {
				this.Double = (double)o;
				this.Type = 2;
			} else if (o is DateTime) {
				this.Date = (DateTime)o;
				this.Type = 3;
			} else if (o is string) {
				this.String = (string)o;
				this.Type = 4;
			} else if (o is bool) {
				this.Boolean = (bool)o;
				this.Type = 5;
			} else if (o is decimal) {
				this.Double = Convert.ToDouble (o);
				this.Type = 2;
			} else if (o == null) {
				this.String = "NULL";
				this.Type = 4;
			} else {
				this.String = "UNKNOWN";
				this.Type = 4;
			}
		}

		public override string ToString ()
		{
			switch (this.Type) {
			case 0:
				return "NULL";
			case 1:
				return Convert.ToString (this.Integer);
			case 2:
				return Convert.ToString (this.Double);
			case 3:
				return this.Date.ToLocalTime().ToString ();
			case 4:
				return this.String;
			case 5:
				return this.Boolean.ToString ();
			default:
				return "";
			}
		}

		public int CompareTo(TMsgStructVariant other)
		{
			// Only this.Type chooses the field, and the same field of other is read. Type 0
			// compares equal to anything.
			switch (this.Type) {
			case 0:
				// null valeur
				return 0;
			case 1:
				return this.Integer.CompareTo (other.Integer);
			case 2:
				return this.Double.CompareTo (other.Double);
			case 3:
				return this.Date.CompareTo (other.Date);
			case 4:
				return this.String.CompareTo (other.String);
			case 5:
				return this.Boolean.CompareTo (other.Boolean);
			default:
				 return 0;
			}
		}

		public bool CanCalculate(out double value)
		{
			// Only int and double variants count as numeric. An int 7 gives 7.0 and true; any
			// other type gives -1 and false.
			if (this.Type == 1) {
				value = (double)this.Integer;
				return true;
			} else if (this.Type == 2) {
				value = this.Double;
				return true;
			} else {
				value = -1;
				return false;
			}
		}
	}
}
