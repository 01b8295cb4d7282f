/*
 * Carries a request to show, hide or force-hide a menu, along with whether the change should be
 * animated.
 */
namespace JalveVio.Core.UI {

	public class BaseMenuStateChange {
		
		public enum DesiredStateChange {
			Show,
			Hide,
			ForceHide
		}
		
		public DesiredStateChange desiredStateChange { get; private set; }
		public bool animated;

		public BaseMenuStateChange (DesiredStateChange desiredStateChange, bool animated = true) {
			this.desiredStateChange = desiredStateChange;
			this.animated = animated;
		}
		
	}
	
}
