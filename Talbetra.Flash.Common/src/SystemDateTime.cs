/*
 * Supplies local wall-clock time through IDateTime, reading DateTime.Now afresh on each access.
 */
namespace Talbetra.Flash.Common
{
	public class SystemDateTime : IDateTime
	{
		public System.DateTime Now => System.DateTime.Now;
	}
}
