/*
 * The vertical twin of CrossHairsH: the same always-on-top window, 1 by 1000.
 */
using System.Drawing;

namespace OSKA
{
	public class CrosshairsV : CrossHairsH
	{
		public CrosshairsV()
		{
			ClientSize = new Size(1, 1000);
			Name = "CrosshairsV";
		}
	}
}
