namespace JalveVio.Core.Events
{
	/// <summary>
	/// Anything that EventsManager sends events to once it is registered.
	/// </summary>
	public interface IEventResponder
	{
		void HandleEvent(BaseEvent baseEvent);
	}
}
