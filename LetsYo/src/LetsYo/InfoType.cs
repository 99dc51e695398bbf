/*
 * Names three kinds of event: INFO, CLEAR and SCROLL.
 */
using System.Windows.Forms ;

namespace LetsYo
{
	/*	Event types.
	 */
	public enum InfoType
	{
		INFO,
		CLEAR,
		SCROLL
	}
}
