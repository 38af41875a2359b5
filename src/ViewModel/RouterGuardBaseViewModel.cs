/*
 * Holds the shared log and message hub and calls the virtual subscription hook from its
 * constructor, before any derived constructor body runs.
 */
using AbLog.Commons.Interfaces;
using AbCommons.ViewModels;
using Easy.MessageHub;

namespace RouterGuard.ViewModel {
	public class RouterGuardBaseViewModel : BaseViewModel {
		protected readonly IAbLog _log;
		protected readonly IMessageHub _messageHub;
		public RouterGuardBaseViewModel(IAbLog log, IMessageHub messageHub) {
			_log = log;
			_messageHub = messageHub;

			SubscribeToMessages();
		}

		protected virtual void SubscribeToMessages() {

		}
	}
}
