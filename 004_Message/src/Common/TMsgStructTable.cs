/*
 * Serializable table with string headers and rows of variants, plus helpers to build, sort and
 * page the rows. The table acts as its own row comparer. SortBy stores the column and direction in
 * fields that are not serialized, and Compare reads them while Rows.Sort runs.
 */
using System;
using System.Collections.Generic;
using Common.Protocol;
using Common.ODX;
using Common.Generic;

namespace Message.Common
{
	public class TMsgStructTable : TSuper, IComparer<TMsgStructVariantList>
	{
		[ODX]
		public TList<TMsgStructString> Headers;

		[ODX]
		public TList<TMsgStructVariantList> Rows;

		// ne pas serialiser ce champ
		private int m_SortingColumn;

		// ne pas serialiser ce champ
		private bool m_IsDesc;

		public TMsgStructTable ()
		{
		}

		public TMsgStructVariantList NewRow ()
		{
			// The row is added to Rows, and its cell list is created before it is returned, so
			// callers can add cells to row.List at once.
			TMsgStructVariantList row = new TMsgStructVariantList();
			if (Rows == null) {
				Rows = new TList<TMsgStructVariantList> ();
			}
			Rows.Add (row);
			row.List = new TList<TMsgStructVariant> ();
			return row;
		}

		public void AddHeader(string header, bool shouldBeTranslated)
		{
			if (Headers == null) {
				Headers = new TList<TMsgStructString> ();
			}
			Headers.Add (new TMsgStructString (header, shouldBeTranslated));
		}

		public void SortBy (int column, bool isDesc)
		{
			if (Rows != null) {
				m_SortingColumn = column;
				m_IsDesc = isDesc;
				this.Rows.Sort (this);
			}
		}

		// for pagination
		public void Limit(int startIndex, int numberOfRow)
		{
			if (Rows != null) {
				// Copying is skipped when the window already starts at 0 and covers every row.
				// Otherwise only existing indexes from startIndex up to startIndex+numberOfRow-1
				// are kept. For example, 10 rows with Limit(8, 5) keep rows 8 and 9.
				if ((startIndex > 0) || (numberOfRow < Rows.Count)) {
					TList<TMsgStructVariantList> newRows = new TList<TMsgStructVariantList> (numberOfRow);
					for (int i = startIndex; i < startIndex + numberOfRow; i++) {
						if (i < Rows.Count) {
							newRows.Add (Rows [i]);
						}
					}
					Rows = newRows;
				}
			}
		}

		public int Compare(TMsgStructVariantList x, TMsgStructVariantList y)
		{
			// Uses TMsgStructVariant.CompareTo on the chosen column, so the cell type in x decides
			// which field is compared. Descending order just negates the result.
			int res = x.List[m_SortingColumn].CompareTo (y.List [m_SortingColumn]);
			if (m_IsDesc) {
				res = -res;
			}
			return res;
		}

		public static TMsgStructTable EmptyTable ()
		{
			TMsgStructTable table = new TMsgStructTable ();
			table.AddHeader ("Message", false);
			TMsgStructVariantList row = table.NewRow ();
			row.List.Add (new TMsgStructVariant ("Empty table"));
			return table;
		}
	}
}
