/*
 * Grid subclass with an empty constructor, adding nothing beyond Grid itself.
 */
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
	public class TransparentGrid : Grid
	{
		public TransparentGrid()
		{

		}
	}
}
