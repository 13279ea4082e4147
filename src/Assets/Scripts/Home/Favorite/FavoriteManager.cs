/*
 * Static helpers that send the add-to-bookshelf and remove-from-bookshelf requests for a book id;
 * the private constructor keeps the class from being instantiated.
 */
using UnityEngine;

namespace Home.Favorite {
	public class Manager {
		private Manager() {}

		public static void RequestSetBookshelf(int book_id, System.Action on_finished = null) {
			// While a request of the same type is queued, the call returns at once: nothing is
			// sent and on_finished is never called.
			if(Network.Manager.ExistQueue<Network.Api.BookSetBookshelf>()) {
				return;
			}

			var req = new Network.Api.BookSetBookshelf();
			req.post_data.book_id = book_id;
			req.Send();
			// The response is ignored; on_finished only signals completion.
			req.OnRequestFinish = (res) => {
				if(on_finished != null) {
					on_finished();
				}
			};
		}

		public static void RequestDeleteBookshelf(int book_id, System.Action on_finished = null) {
			if(Network.Manager.ExistQueue<Network.Api.BookDeleteBookshelf>()) {
				return;
			}

			var req = new Network.Api.BookDeleteBookshelf();
			req.post_data.book_id = book_id;
			req.Send();
      req.OnRequestFinish = (res) => {
        if (on_finished != null) {
          on_finished();
        }
      };
    }

	}
}
