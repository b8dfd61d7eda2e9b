/*
 * Shows menu tutorial popups one at a time through static state. showPopup displays at once only
 * when nothing is shown and the queue is empty; otherwise it enqueues. Each shown popup gets
 * onLastPopupHide as its hide callback, which clears the flag and shows the next entry. reset
 * clears the queue, the flag and the singleton's hide delegate.
 */
using System.Collections.Generic;

namespace PopupsHelper {
	public class MenuTutorialPopupsQueue {
		private static Queue<MenuTutorialPopup.MenuTutorialPopupType> _popupsQueue = new Queue<MenuTutorialPopup.MenuTutorialPopupType> ();
		
		private static bool _isAnyPopupShown = false;
		
		public static void showPopup(MenuTutorialPopup.MenuTutorialPopupType pPopupType)
		{
			if (_popupsQueue.Count == 0 && !_isAnyPopupShown) {
				AbstractSingletonPopup<MenuTutorialPopup>.instance.Show(pPopupType, onLastPopupHide);
				_isAnyPopupShown = true;
			}else {
				_popupsQueue.Enqueue(pPopupType);
			}
		}
		
		public static void showPopup(MenuTutorialPopup.MenuTutorialPopupType pPopupType, float pDelay)
		{
			// The show-or-enqueue decision is made when the delay ends, not at call time.
			UnityHelpers.Delayed.Call (pDelay, ()=>{ showPopup (pPopupType); });
		}
		
		private static void onLastPopupHide() {
			_isAnyPopupShown = false;
			if (_popupsQueue == null || _popupsQueue.Count == 0) {
				return;
			}
			
			// The hide callback is passed for every dequeued entry, including the last one, so the
			// shown flag clears again when that popup hides.
			if (_popupsQueue.Count > 1) {
				AbstractSingletonPopup<MenuTutorialPopup>.instance.Show( _popupsQueue.Dequeue(), onLastPopupHide);
			}else {
				AbstractSingletonPopup<MenuTutorialPopup>.instance.Show( _popupsQueue.Dequeue(), onLastPopupHide);
			}
			
			_isAnyPopupShown = true;
		}
		
		public static void reset()
		{
			_popupsQueue.Clear ();
			AbstractSingletonPopup<MenuTutorialPopup>.instance.onHideDel = null;
			_isAnyPopupShown = false;
		}
	}
	
	
}
