/*
 * Common base type for every event sent through EventsManager.
 */
namespace JalveVio.Core.Events
{
	public class BaseEvent { }
}
