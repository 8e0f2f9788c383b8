using System;

namespace Common.Helper
{
    public class THelperString
    {
        /// <summary>
        /// Classic two-row edit distance. For example, "kitten" vs "sitting" gives 3. Memory is
        /// O(length of the shorter string).
        /// </summary>
        public static int LevenshteinDistance(string s1, string s2)
        {
            // Swapping puts the shorter string in s1, so the rows are sized by it.
            if (s1.Length > s2.Length)
            {
                string tmp = s1;
                s1 = s2;
                s2 = tmp;
            }

            int[] v0 = new int[s1.Length + 1];
            int[] v1 = new int[s1.Length + 1];

            //initialize v0 (the previous row of distances)
            //this row is A[0][i]: edit distance from an empty s to s1[0..i]
            for (int i = 0; i <= s1.Length; i++)
            {
                v0[i] = i;
            }

            for (int j = 1; j <= s2.Length; j++)
            {
                //first element of v1 is A[j][0]
                //edit distance from s into at most j characters
                v1[0] = j;

                char char1 = s2[j - 1];
                for (int i = 1; i <= s1.Length; i++)
                {
                    char char2 = s1[i - 1];
                    if (char1 == char2)
                    {
                        v1[i] = v0[i - 1];
                    }
                    else
                    {
                        // Takes the cheapest of insertion, deletion or substitution, each costing
                        // 1.
                        v1[i] = Math.Min(Math.Min(v1[i - 1], v0[i]), v0[i - 1]) + 1;
                    }
                }

                // Swap
                int[] vtmp = v0;
                v0 = v1;
                v1 = vtmp;
            }

            // After the final swap, v0 holds the last computed row.
            return v0[s1.Length];
        }
    }
}
