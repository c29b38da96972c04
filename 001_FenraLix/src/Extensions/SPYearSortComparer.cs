using System.Collections.Generic;

using Syncfusion.DataSource.Extensions;
namespace FenraLix.Extensions
{
    /// <summary>
    /// Comparer uses to sort the Year of the recordings in descending order
    /// </summary>
	public class SPYearSortComparer : IComparer<GroupResult>
	{
        /// <summary>
        /// This function sorts the Year of the recordings in descending order.
        /// Keys are expected as "name, year"; keys with the same year are sorted by name in descending order.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
		public int Compare(GroupResult x, GroupResult y)
		{
			// Stays 0 when either key is not a string containing a comma, so such groups count as
			// equal to everything.
			int intResult = 0;

			var xstrings = x.Key as string;
			//if the key contains ','
			if (xstrings != null && xstrings.Contains(","))
			{
				var ystrings = y.Key as string;

				if (ystrings != null && ystrings.Contains(","))
				{
					// Spaces are stripped first, so "Autumn, 2019" splits into "Autumn" and
					// "2019".
					var xSplit = xstrings.Replace(" ", "").Split(',');
					var ySplit = ystrings.Replace(" ", "").Split(',');
					var str1 = xSplit[0];
					var str2 = ySplit[0];
					var yearStr1 = xSplit[1];
					var yearStr2 = ySplit[1];

					// Years compare as strings in reverse order; "2020" comes before "2019", which
					// holds while years have the same digit count.
					intResult = yearStr2.CompareTo(yearStr1);
					
					if (intResult == 0)
						intResult =   str2.CompareTo(str1);
				}

			}
			return intResult;
		}
	}
}
